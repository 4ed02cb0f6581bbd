/*
 * Runs the transition into a match and back, persisting across scenes. It fades to black, loads
 * the loading screen and then adds the Game scene. It fades back out when the versus animation
 * starts or the search is cancelled, and a cancel also loads Home and can show an error overlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadingManager : MonoBehaviour {

	public FadeSprite m_blackness;
	/// <summary>
	/// Blocks a second LoadGameSceneAsync until the current load finishes.
	/// </summary>
	private bool isLoadingInProgress = false;
	private float m_minDuration = 1f;

	private void OnEnable() {
		GameEventManager.VersusAnimStarted += OnVersusAnimStarted;
		GameEventManager.CancelLookingForOpponent += OnCancelLookingForOpponent;
	}

	private void OnDisable() {
		GameEventManager.VersusAnimStarted -= OnVersusAnimStarted;
		GameEventManager.CancelLookingForOpponent -= OnCancelLookingForOpponent;
	}

	private void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void LoadGameSceneAsync () {
		if (!isLoadingInProgress) {
			isLoadingInProgress = true;
			StartCoroutine (LoadGameScene("Game", string.Empty));
		}
	}

	private IEnumerator LoadGameScene(string sceneName, string music) {
		yield return StartCoroutine (m_blackness.FadeIn ());
		// Loading LoadingScreen in single mode replaces the current scene. This object survives
		// through DontDestroyOnLoad in Awake.
		yield return SceneManager.LoadSceneAsync ("LoadingScreen");
		// The minimum duration counts from here, so the loading screen shows for at least 1 s.
		// Example: if Game loads in 0.4 s, the wait below adds 0.6 s.
		float endTime = Time.time + m_minDuration;
		yield return SceneManager.LoadSceneAsync (sceneName, LoadSceneMode.Additive);
		// Find returns null and this line throws if no LookingForOpponentCamera object exists
		// after the additive load.
		GameObject.Find ("LookingForOpponentCamera").GetComponent<AudioListener>().enabled = false;
		if (Time.time < endTime) {
			yield return new WaitForSeconds (endTime - Time.time);
		}
		isLoadingInProgress = false;
	}

	private void OnVersusAnimStarted() {
		LoadingScreenSingleton loadingScreenSingleton = FindObjectOfType<LoadingScreenSingleton> ();
		// Acts only while a loading screen exists, so a versus start outside the search flow
		// leaves the screen alone.
		if (loadingScreenSingleton != null) {
			Destroy (FindObjectOfType<LoadingScreenSingleton> ().gameObject);
			StartCoroutine (m_blackness.FadeOut ());
		}
    }

	private void OnCancelLookingForOpponent(bool error) {
		LoadingScreenSingleton loadingScreenSingleton = FindObjectOfType<LoadingScreenSingleton> ();
		if (loadingScreenSingleton != null) {
			StartCoroutine (m_blackness.FadeOut ());
			StartCoroutine (GoHome());
			// error is true only for failed searches; the cancel button passes false.
			if (error) {
				UIOverlayManager.CreateDisconnectedOverlay(I18NDictionary.Get("error", "find_opponent", "Something went wrong while trying to find an opponent. Please try again."), null);
			}
		}
	}

	private IEnumerator GoHome() {
		// Starts the Home load without waiting for it to finish.
		SceneManager.LoadSceneAsync("Home");
		yield return null;
	}

	public static void ExitApp () {
		Application.Quit();
	}
}

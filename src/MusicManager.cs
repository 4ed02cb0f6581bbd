/*
 * Fades one music source between full, half and zero volume in response to game events. A Home
 * section load opens it, opponent search halves it, and the versus animation closes it. Each
 * change stops the running fade and starts myUpdate with the new state, so only one fade runs at a
 * time.
 */
using System.Collections;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	private enum SoundState { Open = 1, HalfOpen = 2, Close = 3 }
	/// <summary>
	/// Starts at the enum default 0, which is none of the named states, so the first Home load
	/// always opens the music.
	/// </summary>
	private SoundState mysoundState;
	private Coroutine myCoroutine;

	public AudioSource mySource;

	private void OnEnable() {
		EventManager.SectionLoaded += OnSectionLoaded;
		GameEventManager.VersusAnimStarted += OnVersusAnimStarted;

		GameEventManager.SearchOppenent += OnSearchOppenent;
	}

	private void OnDisable() {
		EventManager.SectionLoaded -= OnSectionLoaded;
		GameEventManager.VersusAnimStarted -= OnVersusAnimStarted;

		GameEventManager.SearchOppenent -= OnSearchOppenent;
	}

	private void OnSearchOppenent() {
		soundHalfOpen ();
	}

	private void OnSectionLoaded(MenuSection ms) {
		if (ms.name == "Home" && mysoundState != SoundState.Open)
		{
			soundOpen();
		}
	}

	private void OnVersusAnimStarted() {
		soundClose();
	}

	private IEnumerator myUpdate(SoundState soundState) {
		mysoundState = soundState;

		// With sound disabled the source stops at once, whatever state was requested.
		if (!Config.soundEnabled) {
			mySource.Stop ();
		} else if (soundState == SoundState.Open) {
			while (mySource.volume != 1) {
				// MoveTowards with Time.deltaTime changes the volume by 1 per second and lands
				// exactly on the target, which lets the != loop end. Going from 0 to 1 takes about
				// 1 s.
				mySource.volume = Mathf.MoveTowards (mySource.volume, 1, Time.deltaTime);
				yield return new WaitForEndOfFrame ();
			}
		} else if (soundState == SoundState.HalfOpen) {
			while (mySource.volume != 0.5f) {
				mySource.volume = Mathf.MoveTowards (mySource.volume, .5f, Time.deltaTime);
				yield return new WaitForEndOfFrame ();
			}
		} else if (soundState == SoundState.Close) {
			while (mySource.volume != 0) {
				// A third of the rate, so a fade from 1 to 0 takes about 3 s before playback
				// stops.
				mySource.volume = Mathf.MoveTowards (mySource.volume, 0, Time.deltaTime / 3);
				yield return new WaitForEndOfFrame ();
			}
			mySource.Stop ();
		}
		yield return null;
	}

	public void soundOpen() {
		if (Config.soundEnabled) {
			// Playback must be running before fading up, since a close stops the source.
			if (!mySource.isPlaying) {
				mySource.Play ();
			}
			if (myCoroutine != null) {
				StopCoroutine (myCoroutine);
			}

			myCoroutine = StartCoroutine (myUpdate (SoundState.Open));
		}
	}
	/// <summary>
	/// Unlike the other two, closing runs even with sound disabled; myUpdate then only stops the
	/// source.
	/// </summary>
	public void soundClose() {
		if (myCoroutine != null) {
			StopCoroutine (myCoroutine);
		}

		myCoroutine = StartCoroutine (myUpdate (SoundState.Close));
	}
	public void soundHalfOpen() {
		if (Config.soundEnabled) {
			if (myCoroutine != null) {
				StopCoroutine (myCoroutine);
			}
			myCoroutine = StartCoroutine (myUpdate (SoundState.HalfOpen));
		}
	}
}

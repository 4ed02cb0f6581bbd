using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimeAnimation : MonoBehaviour {
	
	
	public Image countDown;
	
	private Animator anim;
	private float progress = 0;
	
	private void OnEnable()
	{
			GameEventManager.FinalSeconds += OnFinalSeconds;
	}
	
	private void OnDisable()
	{
			GameEventManager.FinalSeconds -= OnFinalSeconds;
	}
	
	void Awake () {
		
		anim = GetComponent<Animator>();

	}
	
	public void OnFinalSeconds () {
		anim.enabled = true;
		StartCoroutine (timeCountDown());
	}
	
	/// <summary>
	/// progress is never reset, so a second trigger in the same enable skips the loop once it has
	/// reached 10.
	/// </summary>
	private IEnumerator timeCountDown(){
		yield return new WaitForSeconds(2);
		countDown.enabled = true;
		while(progress < 10.0f){
			// Lerp clamps its third argument to 1, so the bar is empty after one second of the
			// turn while the loop keeps running until ten seconds.
			countDown.fillAmount = Mathf.Lerp(1f,0f,progress);
			yield return new WaitForEndOfFrame();
			// Real time is used so the bar ignores Time.timeScale, measured from the turn start
			// recorded in GameManager.
			progress = Time.realtimeSinceStartup - GameManager.turnTimeStartedAt;
		}
		countDown.enabled = false;
	}
}

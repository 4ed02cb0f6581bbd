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
	/// progress is reset at the start of each countdown, so a second trigger in the same enable
	/// runs the loop again.
	/// </summary>
	private IEnumerator timeCountDown(){
		yield return new WaitForSeconds(2);
		countDown.enabled = true;
		progress = 0;
		while(progress < 10.0f){
			// Lerp clamps its third argument to 1, so progress is scaled over the ten second
			// countdown to drain the bar while the loop runs.
			countDown.fillAmount = Mathf.Lerp(1f,0f,progress / 10.0f);
			yield return new WaitForEndOfFrame();
			// Real time is used so the bar ignores Time.timeScale, measured from the turn start
			// recorded in GameManager.
			progress = Time.realtimeSinceStartup - GameManager.turnTimeStartedAt;
		}
		countDown.enabled = false;
	}
}

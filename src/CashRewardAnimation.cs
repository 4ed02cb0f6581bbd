/*
 * Shows a cash reward as a counter that climbs from the balance before the reward to User.cash,
 * which is treated as already including it. The count runs for 1.5 s after a 0.5 s delay.
 * ProgressRoutine fires finish_progress at 2 s, when the count ends.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class CashRewardAnimation : MonoBehaviour
{
	public CanvasGroup cardGroup;
	public CanvasGroup infoGroup;
	public TextMeshProUGUI levelBarText;
	public TextMeshProUGUI amountText;

	private CashReward rewardData;
	private Animator anim;

	public void Init(CashReward data){
		this.rewardData = data;
		this.UpdateIntarface ();
	}

	void Start()
	{
		anim = GetComponent<Animator> ();
	}

	public void UpdateIntarface()
	{
		// With User.cash at 1200 and a reward of 200, the label starts at 1000.
		this.levelBarText.text = (User.cash - this.rewardData.GetAmount()).ToString() ;

		this.amountText.text = "x" + this.rewardData.GetAmount().ToString();

		StartCoroutine(ProgressRoutine());
		StartCoroutine (AnimateProgressBar (1.5f));
	}

	private IEnumerator ProgressRoutine(){
		yield return new WaitForSeconds (2f);
		this.anim.SetTrigger ("finish_progress");

		this.cardGroup.alpha = 1f;
		this.infoGroup.alpha = 1f;
	}

	public void RewardDidFinish()
	{		
		FindObjectOfType<BoxOpenAnimation> ().StartOpenNextReward ();
		this.gameObject.SetActive (false);		
	}

	public void RewardFadeout(){
		if(this.anim != null && this.anim.isInitialized)
		{	
			this.anim.SetTrigger("finish_progress");
			this.anim.SetTrigger("out");
		}
	}

	private IEnumerator AnimateProgressBar(float timeDuration)
	{
		yield return new WaitForSeconds (0.5f);

		float initTime = Time.time;
		float completed = 0;
		float percentCompleted = 0;

		int amountCompleted = User.cash - this.rewardData.GetAmount();

		while (Time.time < initTime + timeDuration){
			completed = initTime + timeDuration - Time.time;
			percentCompleted = 1 - (completed / timeDuration);

			// Linear in time and truncated: halfway through, the example above shows 1100.
			amountCompleted = (int) (User.cash - this.rewardData.GetAmount() + (percentCompleted * this.rewardData.GetAmount()));
			this.levelBarText.text = amountCompleted.ToString();
			yield return new WaitForEndOfFrame();	
		}

		// Sets the exact final balance, which the loop's last frame stops short of.
		this.levelBarText.text = (User.cash - this.rewardData.GetAmount() + this.rewardData.GetAmount()).ToString();
	}
}

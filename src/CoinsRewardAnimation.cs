/*
 * Plays one coins reward. Init stores it and starts two coroutines. After 0.5 s both wait
 * GetAnimationTime seconds: one counts the text up from the balance before the reward to
 * User.coins, the other then fires "finish_progress" and makes both groups opaque. User.coins is
 * read as already including the reward. RewardDidFinish asks BoxOpenAnimation to open the next
 * reward and hides this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CoinsRewardAnimation : MonoBehaviour
{
	// PUBLIC
	public CanvasGroup cardGroup;
	public CanvasGroup infoGroup;
	public TextMeshProUGUI levelBarText;
	public TextMeshProUGUI amountText;

	// PRIVATE
	private CoinsReward rewardData;
	private Animator anim;

	public void Init(CoinsReward data) 
	{
		rewardData = data;
		UpdateIntarface();
	}

	void Start() 
	{
		anim = GetComponent<Animator>();
	}

	public void UpdateIntarface()
	{
		levelBarText.text = (User.coins - rewardData.GetAmount()).ToString();
		amountText.text = "x" + rewardData.GetAmount().ToString();

		StartCoroutine(ProgressRoutine());
		StartCoroutine(AnimateProgressBar(GetAnimationTime()));
	}

	/// <summary>
	/// Allows 0.25 s per coin, capped at 4 coins, e.g. 10 coins gives 1.0 s and 2 coins gives 0.5
	/// s; 0 coins gives 0 s, so the count-up loop is skipped and the text jumps to User.coins.
	/// </summary>
	private float GetAnimationTime()
	{
		int value = rewardData.GetAmount();
		if (value > 4 )
		{
			value = 4; // max!
		}
			
		return value * 0.25f;
	}

	IEnumerator ProgressRoutine()
	{
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForSeconds( GetAnimationTime() );
		anim.SetTrigger("finish_progress");
		cardGroup.alpha = 1.0f;
		infoGroup.alpha = 1.0f;
	}

	public void RewardDidFinish() 
	{
		FindObjectOfType<BoxOpenAnimation>().StartOpenNextReward();
		gameObject.SetActive(false);
	}

	public void RewardFadeout() 
	{
		// anim is set in Start, so this skips the triggers if Start has not run yet or the
		// animator is not initialised.
		if (anim != null && anim.isInitialized == true)
		{
			anim.SetTrigger("finish_progress");
			anim.SetTrigger("out");
		}
	}

	IEnumerator AnimateProgressBar(float timeDuration)
	{
		yield return new WaitForSeconds(0.5f);

		float initTime = Time.time;
		float completed = 0.0f;
		float percentCompleted = 0.0f;
		int amountCompleted = User.cash;

		while (Time.time < initTime + timeDuration) 
		{	
			completed = (initTime + timeDuration) - Time.time;
			percentCompleted = 1.0f - (completed / timeDuration);

			// Linear count-up, e.g. User.coins 120 and amount 20 at halfway gives 100 + 10 = 110.
			amountCompleted = (int)((User.coins - rewardData.GetAmount()) + (percentCompleted * rewardData.GetAmount()));
			levelBarText.text = amountCompleted.ToString();

			yield return new WaitForEndOfFrame();
		}

		// Ends exactly on the current balance, since the loop's last frame may fall short of it.
		levelBarText.text = User.coins.ToString();
	}
}

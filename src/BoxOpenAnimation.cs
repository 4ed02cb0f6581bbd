/*
 * Runs the box-opening sequence one reward at a time. Init stores the reward list, resets the
 * index, shows the count, loads the box sprites for the box type and blocks section swiping until
 * OnDisable. OpenFirstReward and StartOpenNextReward run a coroutine that clears the rarity
 * particles, fires "next_reward" on every reward after the first, hides the upgrade text and calls
 * OpenNextReward. OpenNextReward activates the animation component that matches the reward's
 * runtime type, advances the index and tints or stops the particles. After the last reward it
 * fires "fadeout", and CloseAnimation raises OpenBoxDidFinishEvent and deactivates the object.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BoxOpenAnimation : MonoBehaviour {

	// PUBLIC
	public CardMagicRewardAnimation magicAnim;
	public CardPlayerRewardAnimation playerAnim;
	public CashRewardAnimation cashAnim;
	public CoinsRewardAnimation coinsAnim;
	public ParticleSystem part;

	public GameObject blueParticles;
	public GameObject greenParticles;
	public GameObject yellowParticles;

	public TextMeshProUGUI itemsLeftText;
	public GameObject upgradeText;
	public float upgradeInitialY;
	public float upgradeFinalY;

	public Image box1;
	public Image box2;
	public Image box3_1;
	public Image box3_2;

	// PRIVATE
	private List<RewardBase> rewards;
	/// <summary>
	/// Index of the next reward to show, which is also the number already shown, so Count minus it
	/// is the number still to open.
	/// </summary>
	private int rewardIndex = 0;

	public void Init(List<RewardBase> rewards, BoxType boxRarity) 
	{
		// Swiping stays off for the whole sequence and comes back only in OnDisable, so
		// deactivating the object (as CloseAnimation does) is what restores it.
		SectionManager.canSwipeSection = false; // disable swipe to navigate
		Debug.Log("Disabled swipe");

        this.rewards = rewards;
        rewardIndex = 0;
        // Starts at the full count; OpenNextReward lowers it as each reward is opened.
        itemsLeftText.text = rewards.Count.ToString();
		UpdateBoxWIthRarity(boxRarity);
	}

	public void OnDisable()
	{
		SectionManager.canSwipeSection = true; // enable swipe to navigate
		Debug.Log("Enabled swipe");
	}

	public void OpenFirstReward()
	{
		StartCoroutine(OpenRewardsRoutine());
	}

	/// <summary>
	/// Common turns nothing on and values outside the four cases do nothing; groups already active
	/// stay on until DisableRarityParticles runs.
	/// </summary>
	public void ActivateRarityParticles(CardRarity rarity)
	{
		switch(rarity)
		{
			case CardRarity.Common: // common
				break;

			case CardRarity.Rare: // rare
				blueParticles.SetActive(true);				
				break;

			case CardRarity.Epic: // epic
				greenParticles.SetActive(true);
				break;

			case CardRarity.Legendary: // legendary
				yellowParticles.SetActive(true);
				break;
			}
	}

	public void DisableRarityParticles()
	{
		blueParticles.SetActive(false);
		greenParticles.SetActive(false);
		yellowParticles.SetActive(false);
	}

	private void UpdateBoxWIthRarity(BoxType boxRarity)
	{
		// Paths use the enum's integer value, e.g. a type with value 2 loads
		// "Boxes/open_anim/box_2_1", "_2", "_3_1" and "_3_2".
		box1.sprite = Resources.Load<Sprite>("Boxes/open_anim/box_" + (int)boxRarity + "_1");
		box2.sprite = Resources.Load<Sprite>("Boxes/open_anim/box_" + (int)boxRarity + "_2");
		box3_1.sprite = Resources.Load<Sprite>("Boxes/open_anim/box_" + (int)boxRarity + "_3_1");
		box3_2.sprite = Resources.Load<Sprite>("Boxes/open_anim/box_" + (int)boxRarity + "_3_2");
	}

	public void UpgradeAvailable()
	{
		upgradeText.GetComponent<TextMeshProUGUI>().text = I18NDictionary.Get("box_open","upgrade_available", "Upgrade available!");
		StartCoroutine(UpgradeAvailableRoutine(0.3f));
	}

	protected bool IsNewCard(CardReward rewardData)
	{ 
		return rewardData.cd.isNew;
	}

	protected bool IsNewCard(MagicCardReward rewardData)
	{
		return rewardData.cd.isNew;
	}

	/// <summary>
	/// Coins and cash rewards are never reported as new, unlike the card overloads, which read
	/// cd.isNew.
	/// </summary>
	protected bool IsNewCard(CoinsReward rewardData)
	{
		return false;
	}

	protected bool IsNewCard(CashReward rewardData)
	{
		return false;
	}

	public void NewCardAnim(RewardBase reward)
	{
		// The explicit casts pick the card overloads; passing the RewardBase itself would match
		// none of them.
		if (reward is CardReward && IsNewCard((CardReward)reward))
		{
			upgradeText.GetComponent<TextMeshProUGUI>().text = I18NDictionary.Get("box_open","new_card", "New!");
			StartCoroutine(UpgradeAvailableRoutine(0.3f));
		}
		else if (reward is MagicCardReward && IsNewCard((MagicCardReward)reward))
		{
			upgradeText.GetComponent<TextMeshProUGUI>().text = I18NDictionary.Get("box_open","new_card", "New!");
			StartCoroutine(UpgradeAvailableRoutine(0.3f));
		}
	}

	/// <summary>
	/// Moves upgradeText linearly from upgradeInitialY to upgradeFinalY and fades its alpha from 0
	/// toward 1 over duration, e.g. 0.15 s into 0.3 s: completed 0.15, percentCompleted 0.5,
	/// halfway and alpha 0.5.
	/// </summary>
	private IEnumerator UpgradeAvailableRoutine(float duration)
	{
		float initTime = Time.time;
		float completed = 0.0f;
		float percentCompleted = 0.0f;

		float distance = upgradeFinalY - upgradeInitialY;

		// Keeps the current x and z and resets only y to the start height before the slide begins.
		Vector3 newPos = new Vector3(upgradeText.gameObject.transform.localPosition.x,
										upgradeInitialY,
										upgradeText.gameObject.transform.localPosition.z);
		
		upgradeText.transform.localPosition = newPos;

		while (Time.time < initTime + duration) 
		{	
			completed = (initTime + duration) - Time.time;
			percentCompleted = 1.0f - (completed / duration);

			newPos.y = upgradeInitialY + (distance * percentCompleted);
			upgradeText.transform.localPosition = newPos;

			upgradeText.GetComponent<CanvasGroup>().alpha = percentCompleted;
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator OpenRewardsRoutine()
	{
		DisableRarityParticles();
		yield return new WaitForSeconds(0.01f);

		// The first reward (index 0) opens without "next_reward", and the trigger is also skipped
		// once all are shown, so OpenNextReward fires "fadeout" instead.
		if (rewardIndex != 0 && rewardIndex < rewards.Count)
		{
			GetComponent<Animator>().SetTrigger("next_reward");
			yield return new WaitForSeconds(0.01f);
		}
		
		// Alpha 0 keeps the text invisible until UpgradeAvailable or NewCardAnim fades it in.
		upgradeText.GetComponent<CanvasGroup>().alpha = 0;
		upgradeText.SetActive(true);
		OpenNextReward();
	}

	public void HideAllRewards()
	{
		// Fades out all four reward animations whichever one is active; each guards itself against
		// an uninitialised animator.
		DisableRarityParticles();
		magicAnim.RewardFadeout();
		playerAnim.RewardFadeout();
		cashAnim.RewardFadeout();
		coinsAnim.RewardFadeout();
		upgradeText.SetActive(false);
	}

	public void CloseAnimation()
	{
		EventManager.OpenBoxDidFinishEvent();
		gameObject.SetActive(false);
	}

	public void StartOpenNextReward()
	{
		StartCoroutine(OpenRewardsRoutine());
	}

	public void OpenNextReward()
	{
		// Once every reward has been opened, the next call ends the sequence instead of indexing
		// past the list.
		if (rewardIndex >= rewards.Count)
		{
			GetComponent<Animator>().SetTrigger("fadeout");
			return;
		}

		RewardBase reward = rewards[rewardIndex];
		
		// A reward of any other type shows nothing but is still counted off below.
		if (reward is CardReward)
		{
			playerAnim.gameObject.SetActive(true);
			playerAnim.Init((CardReward)reward);
		}
		else if (reward is MagicCardReward)
		{
			magicAnim.gameObject.SetActive(true);
			magicAnim.Init((MagicCardReward)reward);
		}
		else if (reward is CoinsReward)
		{
			coinsAnim.gameObject.SetActive(true);
			coinsAnim.Init((CoinsReward)reward);
		}
		else if (reward is CashReward)
		{
			cashAnim.gameObject.SetActive(true);
			cashAnim.Init((CashReward)reward);
		}

        rewardIndex++;
        itemsLeftText.text = (rewards.Count - rewardIndex).ToString();

		// particulas!
		if (rewardIndex >= rewards.Count)
        {
			part.Stop();			
        }
		else 
		{
			SetParticleColorByReward(rewards[rewardIndex]);
		}
	}

	public void SetParticleColorByReward(RewardBase reward)
	{
		// Coins and cash rewards keep the Common tint.
		CardRarity rarity = CardRarity.Common; 
		if (reward is CardReward)
		{
			rarity = ((CardReward)reward).cd.rarity;
		}		
		else if (reward is MagicCardReward)
		{
			rarity = ((MagicCardReward)reward).cd.rarity;
		}

		part.startColor = CardImageHelper.GetRarityTintColor((int)rarity);
	}
}

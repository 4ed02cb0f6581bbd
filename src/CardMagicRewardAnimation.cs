/*
 * Shows one magic card won from a box and animates its level progress. Init stores the reward,
 * draws the card and starts three coroutines. The bar and counter fill from the count before this
 * reward to the count after it. Rarity particles are requested from BoxOpenAnimation.
 * ProgressRoutine fires the finish_progress trigger once the fill time has passed. The card's
 * repeatedCount is treated as already including this reward, and RewardDidFinish hands control
 * back to BoxOpenAnimation for the next reward.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class CardMagicRewardAnimation : MonoBehaviour
{
	public CanvasGroup cardGroup;
	public CanvasGroup infoGroup;
	public TextMeshProUGUI mana;
	public TextMeshProUGUI description;
	public TextMeshProUGUI nameCard;
	public Image face;
	public Image rarityBorder;
	public TextMeshProUGUI nameTitle;	
	public TextMeshProUGUI rarity;
	public TextMeshProUGUI levelText;
	public TextMeshProUGUI levelBarText;
	public TextMeshProUGUI amountText;
	public Image levelBar;

	private MagicCardReward rewardData;
	private Animator anim;

	public void Init(MagicCardReward data){
		this.rewardData = data;
		this.UpdateIntarface ();
	}

	void Start()
	{
		anim = GetComponent<Animator> ();
	}

	public void UpdateIntarface()
	{
		this.face.sprite = CardImageHelper.GetMagicImage(this.rewardData.cd.id);
		this.rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)this.rewardData.cd.rarity);

        // Compared after the reward is counted, so the upgrade sprite shows at once when this
        // reward reaches the needed count.
        if (this.rewardData.cd.repeatedCount < this.rewardData.cd.repeatedNeededNextLevel)
        {
            this.levelBar.sprite = CardImageHelper.GetRarityBar((int)this.rewardData.cd.rarity);
        }
        else
        {
            this.levelBar.sprite = CardImageHelper.GetRarityBarUpgradeAvailable();
        }
        
		this.mana.text = this.rewardData.cd.mana.ToString();
		this.description.text = this.rewardData.cd.description;
		this.nameCard.text = this.rewardData.cd.name;
		this.nameTitle.text = this.rewardData.cd.name;
		this.rarity.text = I18NDictionary.Get ("rarity", ((int)this.rewardData.cd.rarity).ToString (), null);
		this.rarity.color = CardImageHelper.GetRarityTintColor ((int)this.rewardData.cd.rarity);
		this.levelText.text = I18NDictionary.Get ("info", "user_level", "Level") + " " + this.rewardData.cd.lvl.ToString();
        string needed = this.rewardData.cd.repeatedNeededNextLevel.ToString();
        // A needed count of zero or less is shown as MAX.
        if (this.rewardData.cd.repeatedNeededNextLevel <= 0)
            needed = "MAX";

        // Starts from the count before this reward: repeatedCount 7, amount 3 and needed 10 give
        // "4 / 10" and a fill of 0.4.
        this.levelBarText.text = (this.rewardData.cd.repeatedCount - this.rewardData.GetAmount()) + " / " + needed;
		this.amountText.text = "x" + this.rewardData.GetAmount().ToString();

		this.levelBar.fillAmount = ((float)this.rewardData.cd.repeatedCount - (float)this.rewardData.GetAmount()) / this.rewardData.cd.repeatedNeededNextLevel;

		StartCoroutine(AnimateProgressBar(GetAnimationTime()));
		StartCoroutine(RarityParticlesRoutine());
		StartCoroutine(ProgressRoutine());

	}

	/// <summary>
	/// 0.25 s per card, capped at four cards: 2 cards take 0.5 s, 10 cards take 1 s, and 0 cards
	/// take 0 s, so the fill loop is skipped.
	/// </summary>
	private float GetAnimationTime(){
		int amount = this.rewardData.GetAmount();
		if (amount > 4)
			amount = 4;
		return amount * 0.25f;
	}

	private IEnumerator ProgressRoutine(){
		// This 0.5 s matches the delay in AnimateProgressBar, so the trigger fires when the fill
		// ends; the wait also lets Start assign anim first.
		yield return new WaitForSeconds (0.5f);
		yield return new WaitForSeconds (this.GetAnimationTime());
		this.anim.SetTrigger ("finish_progress");

		this.cardGroup.alpha = 1f;
		this.infoGroup.alpha = 1f;
	}

	private IEnumerator RarityParticlesRoutine(){
		yield return new WaitForSeconds (0.8f);
		FindObjectOfType<BoxOpenAnimation> ().ActivateRarityParticles (this.rewardData.cd.rarity);
	}

	private IEnumerator AnimateProgressBar(float timeDuration)
	{
		yield return new WaitForSeconds (0.5f);

	    float initTime = Time.time;
	    float completed = 0;
	    float percentCompleted = 0;

		float initFillAmount = ((float)this.rewardData.cd.repeatedCount - (float)this.rewardData.GetAmount()) / (float)this.rewardData.cd.repeatedNeededNextLevel;
		float finalFillAmount = ((float)this.rewardData.cd.repeatedCount - (float)this.rewardData.GetAmount() + (float)this.rewardData.GetAmount()) / this.rewardData.cd.repeatedNeededNextLevel;
		float fillDistance = finalFillAmount - initFillAmount;
		int amountCompleted = this.rewardData.cd.repeatedCount - this.rewardData.GetAmount();

		bool upgraded = false;

		FindObjectOfType<BoxOpenAnimation> ().NewCardAnim (this.rewardData);

		string neededText = this.rewardData.cd.repeatedNeededNextLevel.ToString();
		if (this.rewardData.cd.repeatedNeededNextLevel <= 0)
			neededText = "MAX";
	    // Progress is elapsed time over duration, and the counter is truncated: with the numbers
	    // above, halfway gives 4 + 1.5 = 5.5, shown as 5.
	    while (Time.time < initTime + timeDuration){
		    completed = initTime + timeDuration - Time.time;
		    percentCompleted = 1 - (completed / timeDuration);
		    this.levelBar.fillAmount = initFillAmount + (percentCompleted * fillDistance);
		    amountCompleted = (int) (this.rewardData.cd.repeatedCount - this.rewardData.GetAmount() + (percentCompleted * this.rewardData.GetAmount()));
			this.levelBarText.text = amountCompleted + " / " + neededText;

		    // The upgraded flag makes UpgradeAvailable fire at most once, when the counter first
		    // reaches a positive needed count.
		    if (!upgraded && amountCompleted >= this.rewardData.cd.repeatedNeededNextLevel && this.rewardData.cd.repeatedNeededNextLevel > 0)
		    {

			    upgraded = true;
			    FindObjectOfType<BoxOpenAnimation> ().UpgradeAvailable ();
			    SetBarToUpgradable();
		    }

		    yield return new WaitForEndOfFrame();	
	    }

		// Snaps to the exact final fill and count, because the loop's last frame stops short of
		// 100%.
		this.levelBar.fillAmount = finalFillAmount;
		this.levelBarText.text = (this.rewardData.cd.repeatedCount - this.rewardData.GetAmount() + this.rewardData.GetAmount()) + " / " + neededText;

		// Covers runs where the loop never reached the needed count, such as a zero duration.
		if (!upgraded && this.rewardData.cd.repeatedCount >= this.rewardData.cd.repeatedNeededNextLevel && this.rewardData.cd.repeatedNeededNextLevel > 0)
		{

			upgraded = true;
			FindObjectOfType<BoxOpenAnimation> ().UpgradeAvailable ();
			SetBarToUpgradable();
		}
	}

	/// <summary>
	/// Asks BoxOpenAnimation to start the next reward before deactivating, which also stops any
	/// coroutine still running here.
	/// </summary>
	public void RewardDidFinish()
	{		
		FindObjectOfType<BoxOpenAnimation> ().StartOpenNextReward ();
		this.gameObject.SetActive (false);		
	}

	private void SetBarToUpgradable()
	{
		this.levelBar.sprite = CardImageHelper.GetRarityBarUpgradeAvailable();
	}

	public void RewardFadeout(){
		// Skipped until Start has fetched an initialized Animator.
		if(this.anim != null && this.anim.isInitialized)
		{	
			this.anim.SetTrigger("finish_progress");
			this.anim.SetTrigger("out");
		}
	}
}

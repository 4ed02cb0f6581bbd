/*
 * Shows one player card won from a box and animates its level progress, with the same timing and
 * fill as the magic card reward. Init draws the card and starts the coroutines, then records
 * whether the count before this reward already met the needed count. The fill coroutine reads that
 * flag only after its 0.5 s wait, so the flag is set in time. It raises the bar-complete event
 * only when this reward is what filled the bar. The rarity tints both the level and rarity labels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class CardPlayerRewardAnimation : MonoBehaviour {
	public CanvasGroup cardGroup;
	public CanvasGroup infoGroup;
	public TextMeshProUGUI cardName;
	public TextMeshProUGUI attack;
	public TextMeshProUGUI defense;
	public TextMeshProUGUI mana;
	public TextMeshProUGUI team;
	public Image face;
	public Image rarityBorder;
	public Image rarityBg;
	public TextMeshProUGUI nameTitle;	
	public TextMeshProUGUI rarity;
	public TextMeshProUGUI levelText;
	public TextMeshProUGUI levelBarText;
	public TextMeshProUGUI amountText;
	public Image levelBar;

	private CardReward rewardData;
	private Animator anim;
    /// <summary>
    /// True when the bar was already full before this reward, so no bar-complete event is raised
    /// for it.
    /// </summary>
    private bool alreadyFull;

	public void Init(CardReward data){
        this.rewardData = data;
		this.UpdateIntarface ();
        // Compares the count before the reward. With needed 5 and amount 2, repeatedCount 6 gives
        // 4, so the bar is not full; repeatedCount 8 gives 6, so it is already full. A needed
        // count of zero or less also counts as full.
        if (rewardData.cd.repeatedCount - rewardData.GetAmount() >= this.rewardData.cd.repeatedNeededNextLevel)
        {
            alreadyFull = true;
        }
        else
        {
            alreadyFull = false;
        }
	}

	void Start()
	{
		this.anim = GetComponent<Animator> ();
	}

	public void UpdateIntarface()
	{
		this.face.sprite = CardImageHelper.GetPlayerSprite(this.rewardData.cd.id);
		this.rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)this.rewardData.cd.rarity);
		this.rarityBg.sprite = CardImageHelper.GetRarityBgColors((int)this.rewardData.cd.rarity);

	    // repeatedCount already includes this reward, so the upgrade sprite shows from the start
	    // when the reward reached the needed count.
	    if (this.rewardData.cd.repeatedCount < this.rewardData.cd.repeatedNeededNextLevel)
	    {
		    this.levelBar.sprite = CardImageHelper.GetRarityBar((int) this.rewardData.cd.rarity);
	    }
	    else
	    {
		    this.levelBar.sprite = CardImageHelper.GetRarityBarUpgradeAvailable ();
	    }
			
		this.attack.text = this.rewardData.cd.attack.ToString ();
		this.defense.text = this.rewardData.cd.defense.ToString ();
		this.mana.text = this.rewardData.cd.mana.ToString ();	
		this.cardName.text = string.Empty;
		this.team.text = string.Empty;

		// Self-targeted skills show their text in the card name slot; all other skills show it
		// in the team slot.
		if (this.rewardData.cd.skill != null && this.rewardData.cd.skill.target == TargetType.Self) {
			this.cardName.text = this.rewardData.cd.skillDesc;
			this.team.text = string.Empty;
		} else {
			this.cardName.text = string.Empty;
			this.team.text = this.rewardData.cd.skillDesc;
		}

		this.nameTitle.text = this.rewardData.cd.name;
		this.rarity.text = I18NDictionary.Get ("rarity", ((int)this.rewardData.cd.rarity).ToString (), null);
		this.rarity.color = CardImageHelper.GetRarityTintColor ((int)this.rewardData.cd.rarity);

		this.levelText.text = I18NDictionary.Get ("info", "user_level", "Level") + " " + this.rewardData.cd.lvl.ToString();
		this.levelText.color = CardImageHelper.GetRarityTintColor ((int)this.rewardData.cd.rarity);

		string needed = this.rewardData.cd.repeatedNeededNextLevel.ToString();
		if (this.rewardData.cd.repeatedNeededNextLevel <= 0)
			needed = "MAX";

		// Shows the count before the reward, with MAX when no further level is needed.
		this.levelBarText.text = (this.rewardData.cd.repeatedCount - this.rewardData.GetAmount()) + " / " + needed;
		this.amountText.text = "x" + this.rewardData.GetAmount().ToString();

		this.levelBar.fillAmount = ((float)this.rewardData.cd.repeatedCount - (float)this.rewardData.GetAmount()) / this.rewardData.cd.repeatedNeededNextLevel;

		StartCoroutine(AnimateProgressBar(GetAnimationTime()));
		StartCoroutine(RarityParticlesRoutine());
		StartCoroutine(ProgressRoutine());

	}

	/// <summary>
	/// 0.25 s per card, capped at 1 s; zero cards give zero time and leave the upgrade to the check
	/// after the loop.
	/// </summary>
	private float GetAnimationTime(){
		int amount = this.rewardData.GetAmount();
		if (amount > 4)
			amount = 4;
		return amount * 0.25f;
	}

	private IEnumerator ProgressRoutine(){
		yield return new WaitForSeconds (0.5f);
		// Fires once the 0.5 s delay and the fill time in AnimateProgressBar have both passed.
		yield return new WaitForSeconds (this.GetAnimationTime());
		this.anim.SetTrigger ("finish_progress");

		this.cardGroup.alpha = 1f;
		this.infoGroup.alpha = 1f;
	}

	/// <summary>
	/// Waits 0.8 s, so the fill has already begun, before asking BoxOpenAnimation for rarity
	/// particles.
	/// </summary>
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
		// Announces the new card to BoxOpenAnimation as the fill starts.
		FindObjectOfType<BoxOpenAnimation> ().NewCardAnim (this.rewardData);

		string neededText = this.rewardData.cd.repeatedNeededNextLevel.ToString();
		if (this.rewardData.cd.repeatedNeededNextLevel <= 0)
			neededText = "MAX";

		while (Time.time < initTime + timeDuration)
		{
			completed = initTime + timeDuration - Time.time;
			// Progress runs linearly from 0 to 1, and the counter is truncated. With needed 5, a
			// start of 4 and amount 2, 40% gives 4.8, shown as 4; 50% reaches 5, which triggers
			// the upgrade.
			percentCompleted = 1 - (completed / timeDuration);
			this.levelBar.fillAmount = initFillAmount + (percentCompleted * fillDistance);
			amountCompleted = (int) (this.rewardData.cd.repeatedCount - this.rewardData.GetAmount() + (percentCompleted * this.rewardData.GetAmount()));
			this.levelBarText.text = amountCompleted + " / " + neededText;

			if (!upgraded && amountCompleted >= this.rewardData.cd.repeatedNeededNextLevel && this.rewardData.cd.repeatedNeededNextLevel > 0)
			{
				upgraded = true;
				FindObjectOfType<BoxOpenAnimation> ().UpgradeAvailable ();
				SetBarToUpgradable();
                // Only fires when this reward is what filled the bar. The fallback after the loop
                // fires it too.
                if (!alreadyFull)
                {
                    HomeEventManager.BarCompleteEvent();
                }
			}
			yield return new WaitForEndOfFrame();   
		}

		// Snaps the bar and label to the final values that the loop's last frame stops short of.
		this.levelBar.fillAmount = finalFillAmount;
		this.levelBarText.text = (this.rewardData.cd.repeatedCount - this.rewardData.GetAmount() + this.rewardData.GetAmount()) + " / " + neededText;
		// Fallback for a loop that did not reach the needed count (zero duration or truncation).
		if (!upgraded && this.rewardData.cd.repeatedCount >= this.rewardData.cd.repeatedNeededNextLevel && this.rewardData.cd.repeatedNeededNextLevel > 0)
		{

			upgraded = true;
			FindObjectOfType<BoxOpenAnimation> ().UpgradeAvailable ();
			SetBarToUpgradable();
			if (!alreadyFull)
			{
				HomeEventManager.BarCompleteEvent();
			}
		}
	}

	private void SetBarToUpgradable()
	{
		this.levelBar.sprite = CardImageHelper.GetRarityBarUpgradeAvailable();
	}

	/// <summary>
	/// Starts the next reward before this object is deactivated, which stops its remaining
	/// coroutines.
	/// </summary>
	public void RewardDidFinish()
	{		
		FindObjectOfType<BoxOpenAnimation> ().StartOpenNextReward ();
		this.gameObject.SetActive (false);		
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

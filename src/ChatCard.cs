/*
 * Fills a card widget with a player or magic card's mana, level, copy progress and rarity art from
 * a CardData, and raises chat events when its buttons are pressed. InitCard and InitMagicCard each
 * store the CardData in cd and then call checkRarity, which reads cd for the rarity colours and
 * the level bar. Last, they collapse the bar to a max label when IsMaxLevel holds. The ChatManager
 * lookup in Awake must run before InitMagicCard, which indexes that manager's colour table.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SocialPlatforms;

public class ChatCard : MonoBehaviour {
	private string Type;

    /// <summary>
    /// Bar sprite index passed to GetRarityBar in place of the rarity once the card has enough
    /// copies to level up.
    /// </summary>
    private const int ShineBar = 5;
    protected ChatManager cm;

    private const float speed = 5f;

    public GameObject wantButton;
    public GameObject panelButtons;
    public GameObject[] levels;
    public Text manaCost;
    public Text level;
    public Text repeated;
    public Text attack;
    public Text defense;
    public Image shirt;
    public Image bg;
    public Image bgRarity;
    public Image levelBar;
    public Image face;
    public Image magicImage;
    public Image skillIcon;
    public Image levelFrame;

    public Image borderRarityMagic;

    public CardData cd;
    /// <summary>
    /// Scale that InitMagicCard gives to the face image.
    /// </summary>
    private Vector3 MagicSize = new Vector3 (1.1f, 1.15f, 1f);

    private void Awake () {
        cm = FindObjectOfType<ChatManager> ();
    }

    void OnEnable () {
        // The removal in OnDisable works with a fresh delegate instance because C# delegates
        // compare equal by target and method, so each enable/disable pair leaves no handler
        // behind.
        ChatEventManager.ClickCard += new ChatEventManager.ClickCardeventHandler (OnClickCard);
    }

    void OnDisable () {
        ChatEventManager.ClickCard -= new ChatEventManager.ClickCardeventHandler (OnClickCard);
    }

    private void OnClickCard (GameObject card, int position) {
        
    }

    public void InitCard (CardData cd) {
        manaCost.text = cd.mana.ToString();

        Sprite s = CardImageHelper.GetPlayerSprite (cd.id);
        face.sprite = s;
        face.enabled = true;
        magicImage.enabled = false;
        attack.text = cd.attack.ToString ();
        defense.text = cd.defense.ToString ();
        level.GetComponent<I18N> ().setKey ("user_level", cd.lvl.ToString ());
        repeated.text = cd.repeatedCount + " / " + cd.repeatedNeededNextLevel;
        if(borderRarityMagic != null)
            borderRarityMagic.gameObject.SetActive(false);
        if(cd.skill!=null && cd.skill.effectList.Count>0){
            skillIcon.enabled = true;
            skillIcon.sprite = CardImageHelper.GetSkillIcon(cd.skill);
        }else{
            skillIcon.enabled = false;
        }
        this.cd = cd;
        this.cd.linedUp = cd.linedUp;
        // checkRarity must follow the assignment to this.cd, since it reads the rarity and copy
        // counts from the field and not from the parameter.
        checkRarity ();

        if (IsMaxLevel()) {
            levelBar.enabled = false;
            repeated.text = I18NDictionary.Get("lineups", "lineup_max", "Max"); 
        }
	}

    public bool IsMaxLevel () {
        // Any one of the three values being -1 marks max level; for example improveCost 500,
        // improveExp 20 and repeatedNeededNextLevel -1 returns true.
        if (cd.improveCost != -1 && cd.improveExp != -1 && cd.repeatedNeededNextLevel != -1){
            return false;
        }

        return true;
    }

    public void InitMagicCard (CardData cd) {
        
        manaCost.text = cd.mana.ToString ();

        if(cd.skill!=null && cd.skill.effectList.Count>0){
            skillIcon.enabled = true;
            skillIcon.sprite = CardImageHelper.GetSkillIcon(cd.skill);
        }else{
            skillIcon.enabled = false;
        }
        level.GetComponent<I18N> ().setKey ("user_level", cd.lvl.ToString ());
		// The offset of 3 means the colours table needs at least rarity + 4 entries; checkRarity
		// then sets this outline colour again from LineUpManager's table.
		level.GetComponent<Outline> ().effectColor = cm.colors [(int)cd.rarity + 3];
		repeated.text = cd.repeatedCount + " / " + cd.repeatedNeededNextLevel;
        Sprite s = CardImageHelper.GetMagicImage (cd.id);
        face.enabled = false;
        magicImage.enabled = true;
		magicImage.sprite = s;

        face.transform.localScale = MagicSize;
        // These player-only parts are hidden here, and InitCard never reactivates them.
        shirt.gameObject.SetActive(false);
        attack.transform.parent.gameObject.SetActive(false);
        defense.transform.parent.gameObject.SetActive(false);
        bg.transform.gameObject.SetActive(false);
        bgRarity.transform.gameObject.SetActive(false);
        if(borderRarityMagic != null){
            borderRarityMagic.gameObject.SetActive(true);
            borderRarityMagic.sprite = CardImageHelper.GetRarityMagicBorderImage((int)cd.rarity);
        }
        this.cd = cd;
        checkRarity ();

        if (IsMaxLevel()) {
            levelBar.enabled = false;
            repeated.text = I18NDictionary.Get("lineups", "lineup_max", "Max");
        }
	}

    private void checkRarity () {
        level.GetComponent<Outline> ().effectColor = LineUpManager.instance.colors [(int)cd.rarity + 3];
        bgRarity.sprite = CardImageHelper.GetRarityBg ((int)cd.rarity);

        // Having enough copies to level switches the bar to the ShineBar sprite; for example 10 of
        // 10 uses it, while 9 of 10 uses the rarity bar.
        if (cd.repeatedCount >= cd.repeatedNeededNextLevel){
            levelBar.sprite = CardImageHelper.GetRarityBar (ShineBar);

        }else {
            levelBar.sprite = CardImageHelper.GetRarityBar ((int)cd.rarity);

        }
        // Float division gives the fraction, for example 3 / 10 = 0.3; at max level the divisor is
        // -1, but both callers then disable the bar.
        levelBar.fillAmount = ((float)cd.repeatedCount / (float)cd.repeatedNeededNextLevel);
        if(levelFrame != null){
            levelFrame.sprite = CardImageHelper.GetRarityLevelFrameImages((int)cd.rarity);
        }
    } 

    public void wantButtonEvent () {
        ChatEventManager.WantCardEvent(cd);
    }

    public void ClickCardEvent () {
        // The sibling index is sent as the position, so it reflects the card's current order under
        // its parent.
        ChatEventManager.ClickCardEvent (gameObject, transform.GetSiblingIndex ());
    }

    public void ShowInfo () {
        ChatEventManager.ShowInfoEvent(gameObject, cd);
    }
}

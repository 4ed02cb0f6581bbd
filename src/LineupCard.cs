/*
 * Drives one card tile on the lineup screen. It fills labels and images from card data for a
 * player or magic card, shows whether the card can level up, and relays button taps as lineup
 * events. Every enabled tile subscribes to the same static click, stop-shake and panel events, so
 * each ClickCard event reaches all of them. A shaking tile wobbles in Update until a stop event
 * resets its rotation, and an info tap points the lineup manager at this tile before opening the
 * shared popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LineupCard : MonoBehaviour {

    private string Type;

    /// <summary>
    /// Index passed to the rarity bar lookup, in place of the card's own rarity, once the card has
    /// enough repeats to level up.
    /// </summary>
    private const int ShineBar = 5;
    public bool shake = false;
    private const float speed = 5.0f;



    public GameObject improveButton, useButton, arrows, panelButtons, infoButton;

    public TextMeshProUGUI manaCost;
    public TextMeshProUGUI level, repeated, attack, defense;
    public Image shirt, bg, bgRarity, levelBar, face, magicImage, skillIcon, borderRarityMagic, levelFrame;  //the level frame is the one that circles the level value (in magic cards and SP)

    public CardData cd;
    private Vector3 MagicSize = new Vector3(1.1f,1.15f,1);

    public bool blocked = false;
    public GameObject newOutline;
    public GameObject newImage;

    void Awake() {
    }

    private void OnEnable() {
        LineUpEventManager.ClickCard += OnClickCard;
        LineUpEventManager.StopShaking += OnStopShaking;
        LineUpEventManager.DeactivatePanel += OnStopShaking;
    }

    private void OnDisable() {
        LineUpEventManager.ClickCard -= OnClickCard;
        LineUpEventManager.StopShaking -= OnStopShaking;
        LineUpEventManager.DeactivatePanel -= OnStopShaking;
    }

    /// <summary>
    /// Runs on every enabled tile for any card click, and the card and position arguments are not
    /// read. A shaking tile straightens itself and calls StopShakingEvent. Tiles reset rotation and
    /// shake when StopShaking or DeactivatePanel fires. An open info popup is hidden together with
    /// its dark backdrop.
    /// </summary>
    private void OnClickCard(GameObject card, int position) {
        if (blocked) return;    //This if() is for the tutorial, to avoid being able to choose lineup cards

        if (shake) {
            transform.eulerAngles = new Vector3(0, 0, 0);
            LineUpEventManager.StopShakingEvent();
        }

        if (LineUpManager.instance.playerInfoPopUp.gameObject.GetActive()) {
            LineUpManager.instance.playerInfoPopUp.gameObject.SetActive(false);
            LineUpManager.instance.popUpBlackBg.SetActive(false);
        }
    }
    
    private void OnStopShaking() {
        transform.eulerAngles = new Vector3(0, 0, 0);
        shake = false;
    }

    private void ShakeCard() {
        // The angle swings between -5 and 5 degrees. With speed 5 the sine advances 15 radians per
        // second, about one full cycle every 0.42 seconds. Euler angles are set absolutely, so the
        // wobble never accumulates.
        float rotateAmt = (Mathf.Sin(Time.time * 3* speed)) * 5;
        Vector3 vectorRotate = new Vector3(0,0,rotateAmt);

        transform.eulerAngles = vectorRotate;
    }

    /// <summary>
    /// Tests the mouse against the tile's world rectangle: corners 0 and 2 are bottom-left and
    /// top-right, and the mouse is projected at the canvas plane distance.
    /// </summary>
    bool IsOver() {
        Vector3[] corners = new Vector3[4];
        GetComponent<RectTransform>().GetWorldCorners(corners);
        
        Vector2 mousePosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, GetComponentInParent<Canvas>().planeDistance));

        if ((mousePosition.x >= corners[0].x & mousePosition.y >= corners[0].y) & (mousePosition.x <= corners[2].x & mousePosition.y <= corners[2].y))
        {
            return true;
        }   
        return false;
    }


    void Update() {
        if (shake) {
            ShakeCard();
        }
    }

    /// <summary>
    /// Fills the tile as a player card. Arrows show when repeats reach the needed count, and a
    /// max-level card then hides the bar and arrows and reads Max. Example: 10 of 10 shows arrows.
    /// With -1 needed, 10 &gt;= -1 turns the arrows on, but the max-level block turns them off
    /// again.
    /// </summary>
    public void InitCard(CardData cd) {
        manaCost.text = cd.mana.ToString();
		if(cd.skill != null && cd.skill.effectList.Count > 0) {
            skillIcon.enabled = true;
            skillIcon.sprite = CardImageHelper.GetSkillIcon(cd.skill);
        } else {
            skillIcon.enabled = false;
        }

        Sprite sprite = CardImageHelper.GetPlayerSprite(cd.id);
        face.sprite = sprite;

        face.enabled = true;
        magicImage.enabled = false;
        attack.text = cd.attack.ToString();
        defense.text = cd.defense.ToString();
        if(level != null)
            level.GetComponent<I18N>().setKey("user_level", cd.lvl.ToString()); 
        if (repeated)
            repeated.text = cd.repeatedCount + " / " + cd.repeatedNeededNextLevel;

        if(borderRarityMagic != null)
            borderRarityMagic.gameObject.SetActive(false);

        if (cd.repeatedCount >= cd.repeatedNeededNextLevel) {
            arrows.SetActive(true);
        } else {
            arrows.SetActive(false);
        }
        // Stored before checkRarity and IsMaxLevel run, because both read this field rather than
        // the parameter.
        this.cd = cd;
        this.cd.linedUp = cd.linedUp;

        checkRarity();
        if (IsMaxLevel()) {
            levelBar.enabled = false;
            arrows.SetActive(false);
            if (repeated) {
                repeated.text = I18NDictionary.Get("lineups", "lineup_max", "Max");
            }
                
        }

        if(newImage != null) {
            newImage.SetActive(this.cd.isNew); 
            newOutline.SetActive(this.cd.isNew);
        }
    }
    
    /// <summary>
    /// Any of these three values at -1 marks the card as max level.
    /// </summary>
    public bool IsMaxLevel() {
        return (cd.improveCost == -1 || cd.improveExp == -1 || cd.repeatedNeededNextLevel == -1);
    }

    /// <summary>
    /// Fills the tile as a magic card. The face gives way to the magic image, the shirt, stat boxes
    /// and backgrounds are hidden, and the magic rarity border is shown. Readiness and max-level
    /// handling then follow InitCard.
    /// </summary>
    public void InitMagicCard(CardData cd) {
        manaCost.text = cd.mana.ToString();
        if (level != null) { 
            level.GetComponent<I18N>().setKey("user_level", cd.lvl.ToString()); 
            // The outline color index is the rarity's integer value plus 3; checkRarity applies
            // the same color again.
            if (LineUpManager.instance != null && level.GetComponent<Outline>() != null)
                level.GetComponent<Outline>().effectColor = LineUpManager.instance.colors[(int)cd.rarity+3];
        }
        if(repeated != null)
            repeated.text = cd.repeatedCount + " / " + cd.repeatedNeededNextLevel;
        
        Sprite magicImageSprite = CardImageHelper.GetMagicImage(cd.id);

        face.enabled = false;
        magicImage.enabled = true;
        magicImage.sprite = magicImageSprite;
        face.transform.localScale = MagicSize;
		if(cd.skill != null && cd.skill.effectList.Count > 0) {
            skillIcon.enabled = true;
            skillIcon.sprite = CardImageHelper.GetSkillIcon(cd.skill);
        } else {
            skillIcon.enabled = false;
        }
        shirt.gameObject.SetActive(false);
        attack.transform.parent.gameObject.SetActive(false);
        defense.transform.parent.gameObject.SetActive(false);
        bg.transform.gameObject.SetActive(false);
        bgRarity.transform.gameObject.SetActive(false);
        if(borderRarityMagic != null) {
            borderRarityMagic.gameObject.SetActive(true);
            borderRarityMagic.sprite = CardImageHelper.GetRarityMagicBorderImage((int)cd.rarity);
        }

        if (cd.repeatedCount >= cd.repeatedNeededNextLevel) {
            arrows.SetActive(true);
        } else {
            arrows.SetActive(false);
        }
        this.cd = cd;

        checkRarity();
        if (IsMaxLevel()) {
            levelBar.enabled = false;
            arrows.SetActive(false);
            if (repeated) {
                repeated.text = I18NDictionary.Get("lineups", "lineup_max", "Max");
            }
        }

        if (newImage != null) {
            newImage.SetActive(this.cd.isNew);
            newOutline.SetActive(this.cd.isNew);
        }
    }

    /// <summary>
    /// Shared by both init paths. The fill is the share of repeats collected, so 3 of 10 gives 0.3.
    /// At or above the needed count, the shine bar sprite replaces the rarity sprite.
    /// </summary>
    private void checkRarity() {
        if(level!=null && LineUpManager.instance != null && level.GetComponent<Outline>() != null)
            level.GetComponent<Outline>().effectColor = LineUpManager.instance.colors[(int)cd.rarity+3];
        
        bgRarity.sprite = CardImageHelper.GetRarityBg((int)cd.rarity);
        if (cd.repeatedCount >= cd.repeatedNeededNextLevel) {
            levelBar.sprite = CardImageHelper.GetRarityBar(ShineBar);
        } else {
            levelBar.sprite = CardImageHelper.GetRarityBar((int)cd.rarity);
        }
        levelBar.fillAmount = (float)cd.repeatedCount / (float)cd.repeatedNeededNextLevel;
        if (levelFrame != null) levelFrame.sprite = CardImageHelper.GetRarityLevelFrameImages((int)cd.rarity); //get circle frame for level stars

    }
    
    public void useButtonEvent() {
        // The tile's sibling index under its parent serves as the card position in the event.
        LineUpEventManager.ChangeCardEvent(this.gameObject, this.transform.GetSiblingIndex());
    }

    public void improveButtonEvent() {
        LineUpEventManager.ImproveCardEvent(this);
    }

    public void ClickCardEvent() {
        // isNew is cleared on the card data before the event is raised, so the badge hides now and
        // stays hidden on later inits from the same data.
        cd.isNew = false;
        if (newImage != null) {
            newImage.SetActive(cd.isNew);
            newOutline.SetActive(cd.isNew);
        }
        LineUpEventManager.ClickCardEvent(this.gameObject, this.transform.GetSiblingIndex());
    }

    public void ShowInfo() {
        if(LineupTutorialManager.isTutorialInProgress)
            return;

        HomeEventManager.PopupEvent();
        LineUpManager lm = LineUpManager.instance;
        // CardPressed tells the popup which tile its improve and use buttons act on, so it is set
        // before the popup is initialized.
        lm.CardPressed = this.gameObject;
        lm.playerInfoPopUp.gameObject.SetActive(true);
        lm.popUpBlackBg.SetActive(true);
        lm.playerInfoPopUp.Init(cd);
    }

    public void ShowInfoDivision() {
        HomeEventManager.PopupEvent();
        DivisionSectionManager dsm = GameObject.FindObjectOfType<DivisionSectionManager>();
        // On the division screen, card details open through that screen's manager instead of the
        // lineup popup.
        dsm.openPlayerInfo(cd);
    }

}

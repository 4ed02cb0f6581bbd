/*
 * Fills and runs the shared card detail popup for one card. Init stores the card data and locks
 * section swiping. It then redraws either the player or the magic layout, swaps the panel border
 * and passes the data to the progression manager. Both layouts end in setRightLeveling and
 * checkRarity, which set the improve button, arrows, bar sprite and rarity label. The buttons
 * raise lineup events for the tile stored as CardPressed, and closing restores swiping and hides
 * the dark backdrop.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LineupPlayerPopUp : MonoBehaviour {

    private int ID;
    private string Type;
    private int Lvl, Mana, Rarity;

    private const int ShineBar = 5;
    private int repeatedNeededNextLevel;

    protected CollectionManager cm;

    public GameObject buttonImprove;
    public TextMeshProUGUI manaCost;
    public TextMeshProUGUI repeated, rarity, type, titlePanel, improveCost, improveExp;
    public TextMeshProUGUI playerName, playerTeam, description;
    public TextMeshProUGUI attack, defense;
    public Image shirt, levelBar, face, MagicCardBG;
    public TextMeshProUGUI attackProgressCurrent, attackProgressNext;
    public TextMeshProUGUI healthProgressCurrent, healthProgressNext;
    public TextMeshProUGUI magicHealCurrent, magicHealNext;
    public TextMeshProUGUI magicDamageCurrent, magicDamageNext;
    public TextMeshProUGUI magicBoostCurrent, magicBoostNext;


    public GameObject reward, arrows;
    public CardData cd;

    public Sprite magicBorder;
    public Sprite playerBorder;
    public Image playerBorderCard;
    public Image magicBorderCard;
    public Image rarityBg;
    public GameObject playerCardObject;
    public GameObject magicCardObject;
    public GameObject playerSkillHolder;

    public GameObject shiningArrowsPlayer;
    public GameObject offArrowsPlayer;

    public GameObject shiningArrowsMagic;
    public GameObject offArrowsMagic;

    public GameObject arrowsProgress;

    public GameObject damagePanel, healPanel, boostPanel, killPanel;

    public TextMeshProUGUI magicDescription, magicMana;

    public Color whiteCostColor, redCostColor;

    void Awake() {
        cm = FindObjectOfType<CollectionManager>();
    }

    public ProgressionElementsManager progressManager;

    public void Init(CardData cd) {
        this.cd = cd;
        // Swiping stays off until CloseBtn or useCard turns it back on.
        SectionManager.canSwipeSection = false;
        UpdateInterfaceData();
        UpdatePanelBorder();
        InitProgress();
    }

    public void InitProgress() {
        progressManager.Init(cd, cd.nextData);
    }

    private void UpdateInterfaceData() {
        // The player and magic layouts are separate objects, and only one of them stays active.
        if (cd.isPlayer) {
            playerCardObject.SetActive(true);
            magicCardObject.SetActive(false);

            UpdatePlayerInfo();

        }else {
            playerCardObject.SetActive(false);
            magicCardObject.SetActive(true);

            UpdateMagicInfo();
        }
    }

    private void UpdatePlayerInfo() {
        manaCost.text = cd.mana.ToString();

        repeated.text = cd.repeatedCount.ToString() + "/" + cd.repeatedNeededNextLevel.ToString();

        type.GetComponent<I18N>().setKey("type_player");
        titlePanel.GetComponent<I18N>().setKey(cd.name + " - ", "user_level", cd.lvl.ToString());
        

        playerName.text = System.String.Empty;
        playerTeam.text = System.String.Empty;

        // Both labels are cleared first. The skill text goes in the name label for Self
        // skills and in the team label otherwise.
        if(cd.skill != null && cd.skill.target == TargetType.Self) {
            playerName.text = cd.skillDesc;
            playerTeam.text = System.String.Empty;
        } else {
            playerName.text = System.String.Empty;
            playerTeam.text = cd.skillDesc;
        }

        improveExp.text = " + "+cd.improveExp.ToString() + " EXP.";

        attack.text = cd.attack.ToString();
        defense.text = cd.defense.ToString();

        // The next-level preview adds 1 to each stat, so attack 4 and defense 6 read 4 to 5 and 6
        // to 7.
        attackProgressCurrent.text = cd.attack.ToString();
        attackProgressNext.text = (cd.attack + 1).ToString();

        healthProgressCurrent.text = cd.defense.ToString();
        healthProgressNext.text = (cd.defense + 1).ToString();

        Sprite sprite = CardImageHelper.GetPlayerSprite(cd.id);
        face.sprite = sprite;

        rarityBg.sprite = CardImageHelper.GetRarityBgColors((int)cd.rarity);

        repeated.text = cd.repeatedCount + "/" + cd.repeatedNeededNextLevel;

        // The cost is white when the user can pay it and red otherwise: a cost of 1500 is white
        // with 2000 cash and red with 1000.
        if(cd.improveCost <= User.cash) {
            improveCost.color = whiteCostColor;
        }else {
            improveCost.color = redCostColor;
        }

        // The custom format puts a space before the last three digits, so 1500 reads 1 500 and
        // 12345 reads 12 345.
        improveCost.text = cd.improveCost.ToString("# ##0");

        description.text = cd.description;

        playerBorderCard.sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);

        setRightLeveling();
        checkRarity();


        // The fill is the share of repeats collected: 3 of 10 gives 0.3.
        levelBar.fillAmount = (float)cd.repeatedCount / (float)cd.repeatedNeededNextLevel;
    }

    /// <summary>
    /// Any of the three values at -1 marks max level, which keeps the improve button hidden even
    /// when repeats are full.
    /// </summary>
    public bool IsMaxLevel() {
        return (cd.improveCost == -1 || cd.improveExp == -1 || cd.repeatedNeededNextLevel == -1);
    }

    /// <summary>
    /// Decides level-up readiness. Only when repeats reach the needed count and the card is not max
    /// level do the arrows, improve button, reward and shining arrows show, with the shine bar
    /// sprite. Otherwise the dim arrows show with the rarity bar, and at max level those arrows
    /// hide too and the count reads Max. Magic cards first set their effect panel and numbers.
    /// </summary>
    private void setRightLeveling() {
        if(cd.isPlayer) {
            if (cd.repeatedCount >= cd.repeatedNeededNextLevel && !IsMaxLevel()) {
                arrows.SetActive(true);
                buttonImprove.SetActive(true);

                shiningArrowsPlayer.SetActive(true);
                reward.SetActive(true);
                offArrowsPlayer.SetActive(false);

                levelBar.sprite = CardImageHelper.GetRarityBar(ShineBar);
            } else {
                arrows.SetActive(false);
                buttonImprove.SetActive(false);

                shiningArrowsPlayer.SetActive(false);
                reward.SetActive(false);


                levelBar.sprite = CardImageHelper.GetRarityBar((int)cd.rarity);
                offArrowsPlayer.SetActive(true);
                if (IsMaxLevel()) {
                    offArrowsPlayer.SetActive(false);
                    repeated.text = I18NDictionary.Get("lineups", "lineup_max", "Max");
                }
            }
        }else {
            activeMagicTypePanel();
            SetSkillText();
            
            if (cd.repeatedCount >= cd.repeatedNeededNextLevel && !IsMaxLevel()) {
                arrows.SetActive(true);
                buttonImprove.SetActive(true);

                shiningArrowsMagic.SetActive(true);
                reward.SetActive(true);
                offArrowsMagic.SetActive(false);

                // Same index as ShineBar.
                levelBar.sprite = CardImageHelper.GetRarityBar(5);
            } else {
                arrows.SetActive(false);
                buttonImprove.SetActive(false);

                shiningArrowsMagic.SetActive(false);
                reward.SetActive(false);

                offArrowsMagic.SetActive(true);
                levelBar.sprite = CardImageHelper.GetRarityBar((int)cd.rarity);
                if (IsMaxLevel()) {
                    offArrowsMagic.SetActive(false);
                    repeated.text = I18NDictionary.Get("lineups", "lineup_max", "Max");

                }
            }
        }
    }

    /// <summary>
    /// Hides all four effect panels, then shows the one that matches the magic type. Types not
    /// listed leave all four hidden, and no listed type shows the kill panel. This method always
    /// turns on the progress arrows.
    /// </summary>
    private void activeMagicTypePanel() {
        arrowsProgress.SetActive(true);
        boostPanel.SetActive(false);
        healPanel.SetActive(false);
        damagePanel.SetActive(false);
        killPanel.SetActive(false);


        switch (cd.typeMagic) {
            case MagicType.MagicBoost:
                boostPanel.SetActive(true);
                break;
            case MagicType.ShockMagic:  //Do damage to the enemy player    
                damagePanel.SetActive(true);
                break;                           
            case MagicType.AreaShockMagic:  // Damage to all the enemy player    
                damagePanel.SetActive(true);
                break;            
            case MagicType.HealMagic:  //heals the allied player by X  
                healPanel.SetActive(true);
                break;
            case MagicType.AreaHealMagic:  //heals all allied players by X  
                healPanel.SetActive(true);
                break;
            // BoostKeeperMagic uses the heal panel, not the boost panel.
            case MagicType.BoostKeeperMagic:    //keeper magic boost
                healPanel.SetActive(true);
                break;
            case MagicType.KeeperShockMagic:    //keeper magic shock
                damagePanel.SetActive(true);
                break;  
            case MagicType.KeeperHealMagic:     //keeper heals X
                healPanel.SetActive(true);
                break; 
            case MagicType.DefenseBoostMagic:
                boostPanel.SetActive(true);
                break; 
            case MagicType.AttackBoostMagic:
                boostPanel.SetActive(true);
                break; 
        }
    }

    /// <summary>
    /// Writes the current power, and the next level's power one higher, into the panel chosen
    /// above. Boost texts read attack/defense, as the single-stat cases show. With power 3,
    /// MagicBoost gives +3/+3 to +4/+4 and DefenseBoostMagic gives +0/+3 to +0/+4. BoostKeeperMagic
    /// has no case here, so its texts keep whatever they held.
    /// </summary>
    public void SetSkillText() {
        int skillAmount = cd.GetPower();
             
        switch (cd.typeMagic) {
            case MagicType.AreaHealMagic:    
                magicHealCurrent.text = skillAmount.ToString();               
                magicHealNext.text = (skillAmount + 1).ToString();
                break;
            case MagicType.HealMagic:
                magicHealCurrent.text = skillAmount.ToString();
                magicHealNext.text = (skillAmount + 1).ToString();
                break;
            case MagicType.KeeperHealMagic:
                magicHealCurrent.text = skillAmount.ToString();
                magicHealNext.text = (skillAmount + 1).ToString();
                break;
            case MagicType.MagicBoost:
                magicBoostCurrent.text = "+" + skillAmount + "/+" + skillAmount;
                magicBoostNext.text = "+" + (skillAmount + 1) + "/+" + (skillAmount + 1);
                break;
            case MagicType.DefenseBoostMagic:
                magicBoostCurrent.text = "+0/+" + skillAmount;
                magicBoostNext.text = "+0/+" + (skillAmount + 1);
                break;
            case MagicType.AttackBoostMagic:
                magicBoostCurrent.text = "+" + skillAmount + "/+0";
                magicBoostNext.text = "+" + (skillAmount + 1) + "/+0";
                break;
            case MagicType.ShockMagic:
                magicDamageCurrent.text = skillAmount.ToString();
                magicDamageNext.text = (skillAmount + 1).ToString();
                break;
            case MagicType.KeeperShockMagic:
                magicDamageCurrent.text = skillAmount.ToString();
                magicDamageNext.text = (skillAmount + 1).ToString();
                break;
            case MagicType.AreaShockMagic:
                magicDamageCurrent.text = skillAmount.ToString();
                magicDamageNext.text = (skillAmount + 1).ToString();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fills the magic layout. It shares the repeats, cost, title and description fields with the
    /// player layout but sets its own mana text, description and background image.
    /// </summary>
    private void UpdateMagicInfo() {
        magicMana.text = cd.mana.ToString();

        magicDescription.text = cd.description;

        repeated.text = cd.repeatedCount.ToString() + "/" + cd.repeatedNeededNextLevel.ToString();

        type.GetComponent<I18N>().setKey("type_skill");
        titlePanel.GetComponent<I18N>().setKey(cd.name + " - ", "user_level", cd.lvl.ToString());

        improveExp.text = " + " + cd.improveExp.ToString() + " EXP.";

        // The magic image fills the card background in place of a face sprite.
        MagicCardBG.sprite = CardImageHelper.GetMagicImage(cd.id);

        repeated.text = cd.repeatedCount + "/" + cd.repeatedNeededNextLevel;

        improveCost.text = cd.improveCost.ToString("# ##0");

        description.text = cd.description;

        if(cd.improveCost <= User.cash) {
            improveCost.color = whiteCostColor;
        }else {
            improveCost.color = redCostColor;
        }

        // The border tint comes from the manager's colors at the rarity's integer value minus 1,
        // and keeps the border image's own alpha.
        Color magicBorderColor = LineUpManager.instance.colors[(int)cd.rarity - 1];
        magicBorderColor.a = magicBorderCard.color.a;
        magicBorderCard.color = magicBorderColor;

       setRightLeveling();
       checkRarity();


        levelBar.fillAmount =(float)cd.repeatedCount / (float)cd.repeatedNeededNextLevel;
    }

    /// <summary>
    /// Rarities without their own case fall through to the common label through default.
    /// </summary>
    private void checkRarity() {
        switch (cd.rarity) {
            case (CardRarity.Common):
            default:
                rarity.GetComponent<I18N>().setKey("rarity_common");
                break;

            case (CardRarity.Rare):
                rarity.GetComponent<I18N>().setKey("rarity_rare");
                break;

            case (CardRarity.Epic):
                rarity.GetComponent<I18N>().setKey("rarity_epic");
                break;

            case (CardRarity.Legendary):
                rarity.GetComponent<I18N>().setKey("rarity_legendary");                
                break;
        }
    }

    private void UpdatePanelBorder() {
        // The popup's own Image is the frame, swapped between the player and magic border sprites.
        Image border = this.GetComponent<Image>();
        if(cd.isPlayer) {           
            border.sprite = playerBorder;
        }else {
            border.sprite = magicBorder;
        }
    }

    /// <summary>
    /// Undoes what Init and ShowInfo set up: swiping back on, and the backdrop and popup hidden.
    /// </summary>
    public void CloseBtn() {
        SectionManager.canSwipeSection = true;
        LineUpManager.instance.popUpBlackBg.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void ImproveCard() {
        // Raises improve for the tile the popup was opened from, then re-runs Init on the same
        // card data object so the popup redraws from its current fields.
        LineUpEventManager.ImproveCardEvent(LineUpManager.instance.CardPressed.GetComponent<LineupCard>());
        Init(cd);
    }

    public void useCard() {  
        // Only a card that is not already lined up raises the change event. Either way the popup
        // then closes the same way CloseBtn does.
        if(!cd.linedUp) {
            LineUpEventManager.ChangeCardEvent(LineUpManager.instance.CardPressed, LineUpManager.instance.CardPressed.transform.GetSiblingIndex());  
            LineUpManager.instance.CardPressed=null;
        }
        SectionManager.canSwipeSection = true;
        LineUpManager.instance.popUpBlackBg.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void ShowPlayerInfo() {
        // Maps the card kind to a CardType and asks the lineup service for that card's levels.
        LineupServices ls = FindObjectOfType<LineupServices>();
        CardType type;
        if (cd.isPlayer) {
            type = CardType.Player;
        } else {
            type = CardType.Magic;
        }
        ls.GetCardLevels(cd.id, type);
    }
}

/*
 * Fills the card detail popup opened from the shop for one CardData. Init stops section swiping,
 * stores the card and chooses the player panel or the magic panel; both panels set the rarity
 * label through localisation keys. ShowPlayerInfo passes the card id and its card type to
 * LineupServices.GetCardLevels. CloseThis hides the popup and brings back swiping and the shared
 * black background.
 */
#define CM_DEBUG

using UnityEngine;
using I2.Loc;
using TMPro;
using UnityEngine.UI;

public class PopUpPlayerShop : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI playerMana;
    public TextMeshProUGUI playerTeam;
    public TextMeshProUGUI playerAttack;
    public TextMeshProUGUI playerDefense;
    public TextMeshProUGUI playerRarity;
    public TextMeshProUGUI playerType;
    public TextMeshProUGUI magicMana;
    public TextMeshProUGUI playerRepeated;
    public TextMeshProUGUI magicDescription;
    public Image face;
    public Image rarityBG;
    public Image borderCard;
    public Image levelBar;
    public Image magicCardBG;
    public Image magicBorderCard;
    public GameObject arrows;
    public GameObject popUpPlayer;
    public GameObject popUpSkill;
    public CardData cd;
    public Color[] colors;
    private const int ShineBar = 5;
    protected CollectionManager cm;

    public void Init(CardData cd)
    {
        SectionManager.canSwipeSection = false;
        cm = FindObjectOfType<CollectionManager>();
        this.cd = cd;
        UpdateInterfaceData();
    }

    void UpdateInterfaceData()
    {
        if (cd.isPlayer)
        {
            UpdatePlayerInfo();
        }
        else
        {
            UpdateMagicInfo();
        }
    }

    void UpdatePlayerInfo()
    {
        popUpPlayer.SetActive(true);
        popUpSkill.SetActive(false);

        playerMana.text = cd.mana.ToString();
        playerType.GetComponent<I18N>().setKey("type_player");
        // The localised title gets the card name as a prefix and the level as the argument of the
        // user_level key.
        title.GetComponent<I18N>().setKey(cd.name + " - ", "user_level", cd.lvl.ToString());
        playerName.text = string.Empty;
        playerTeam.text = string.Empty;
        // A skill aimed at the user's own side puts its description in playerName; any other
        // skill, or no skill, puts it in playerTeam. The other label is left empty.
        if (cd.skill != null && cd.skill.target == TargetType.Own)
        {
            playerName.text = cd.skillDesc;
            playerTeam.text = string.Empty;
        }
        else
        {
            playerName.text = string.Empty;
            playerTeam.text = cd.skillDesc;
        }
        playerAttack.text = cd.attack.ToString();
        playerDefense.text = cd.defense.ToString();
        face.sprite = CardImageHelper.GetPlayerSprite(cd.id);
        rarityBG.sprite = CardImageHelper.GetRarityBgColors((int)cd.rarity);
        description.text = cd.description;
        borderCard.sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);
        checkRarity();
    }

    void UpdateMagicInfo()
    {
        popUpPlayer.SetActive(false);
        popUpSkill.SetActive(true);
        magicMana.text = cd.mana.ToString();
        magicDescription.text = cd.description;
        description.text = cd.description;
        playerType.GetComponent<I18N>().setKey("type_skill");
        title.GetComponent<I18N>().setKey(cd.name + " - ", "user_level", cd.lvl.ToString());
        magicCardBG.sprite = CardImageHelper.GetMagicImage(cd.id);
        description.text = cd.description;

		// Colors is indexed by rarity minus one, so it needs an entry for each rarity value
		// starting at 1. The border keeps its current alpha and takes only the hue.
		Color borderColor = colors[(int) cd.rarity - 1];
		borderColor.a = magicBorderCard.color.a;
		magicBorderCard.color = borderColor;

        checkRarity();
    }

    void checkRarity()
    {
        switch (cd.rarity)
        {
            case CardRarity.Common:
                playerRarity.GetComponent<I18N>().setKey("rarity_common");
                break;
            case CardRarity.Rare:
                playerRarity.GetComponent<I18N>().setKey("rarity_rare");
                break;
            case CardRarity.Epic:
                playerRarity.GetComponent<I18N>().setKey("rarity_epic");
                break;
            case CardRarity.Legendary:
                playerRarity.GetComponent<I18N>().setKey("rarity_legendary");
                break;
            // Any rarity not listed falls back to the common label.
            default:
                playerRarity.GetComponent<I18N>().setKey("rarity_common");
                break;
        }
    }

    public void ShowPlayerInfo()
    {
        LineupServices service = FindObjectOfType<LineupServices>();
        CardType type;
        // The card type sent with the id follows isPlayer, so magic cards ask for magic levels.
        if(cd.isPlayer)
        {
            type = CardType.Player;
        }
        else
        {
            type = CardType.Magic;
        }
        service.GetCardLevels(cd.id, type);
    }

    /// <summary>
    /// Undoes Init: the popup event is raised, swiping is allowed again and the LineUpManager black
    /// background is hidden.
    /// </summary>
    public void CloseThis()
    {
        HomeEventManager.PopupEvent();
        gameObject.SetActive(false);
        SectionManager.canSwipeSection = true;
        LineUpManager.instance.popUpBlackBg.SetActive(false);
    }
}

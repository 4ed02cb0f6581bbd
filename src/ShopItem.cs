/*
 * Drives one shop entry, which can be a box, a cash pack, a coin IAP product or a single card. An
 * Init method fills the labels and images for each kind and stores the data. The open methods turn
 * off section swiping and ask ShopManager for the matching popup, except coins, which go straight
 * to ShopServices as a payment. Price labels are coloured by comparing the cost with the user's
 * coins or cash.
 */
#define CM_DEBUG

using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using TMPro;

public class ShopItem : MonoBehaviour
{
	public TextMeshProUGUI nameItem;
	public TextMeshProUGUI price;
	public TextMeshProUGUI playerMana;
    public TextMeshProUGUI playerLevel;
	public TextMeshProUGUI playerAttack;
	public TextMeshProUGUI playerDefense;
	public TextMeshProUGUI amount;
	public int max_cards;
	public int max_cards_price;
	public Image image;
    public Image icon;
    public TextMeshProUGUI playerRepeated;
    public Image playerShirt;
    public Image playerBgRarity;
    public Image playerLevelBar;
    public Image playerFace;
    public Image magicImage;
    public Image skillIcon;
    public Image magicBorder;

    public GameObject[] levels;
    public Button buyBtn;

    const int ShineBar = 5;
	/// <summary>
	/// Found in Awake; checkRarity looks it up again whenever a card is set.
	/// </summary>
	ShopManager manager;

	public CardData cd;
	public BoxData bd;
	public CashPurchasable cashData;
	public BoxPurchasable boxPur;
	public PlayerPurchasable playerPur;
	public IAPProduct productIAP;
    public ShopItemType typeItem;
    public GameObject soldOutOverlay;

    void Awake()
    {
        manager = FindObjectOfType<ShopManager>();
    }

	/// <summary>
	/// Only a card with purchase data that is not blocked opens a popup; otherwise ShopManager
	/// closes its last popup instead. The bought flag is passed through unchanged.
	/// </summary>
	public void openPopUpCard(bool bought = false)
	{
        SectionManager.canSwipeSection = false;
        Debug.Log ("Disabled swipe");
        if (cd != null && playerPur != null && !playerPur.blocked) {
            typeItem = ShopItemType.Card;
            if (cd.isPlayer) {
                manager.LoadPopUpPlayer (this, cd, price, icon, max_cards, max_cards_price, bought);
            } else {
                manager.LoadPopUpMagic (this, cd, price, icon, max_cards, max_cards_price, bought);
            }
        } else {
            manager.closeLastPopUp();
        }
	}

	public void openPopUpBox()
	{
        SectionManager.canSwipeSection = false;
        Debug.Log ("Disabled swipe");
        typeItem = ShopItemType.Box;
        // The box popup gets the item's current sprite, false and -1.
        manager.LoadPopUpBox(this, bd, image.sprite, icon, false, -1);
    }

	public void openPopUpCash()
	{
        SectionManager.canSwipeSection = false;
        Debug.Log ("Disabled swipe");
        typeItem = ShopItemType.Cash;
        manager.LoadPopUpCash(this, nameItem, amount, price, image, icon);
	}

	public void openPopUpCoins()
	{
        SectionManager.canSwipeSection = false;
        Debug.Log ("Disabled swipe");
        ShopServices service = FindObjectOfType <ShopServices>();
        // The coin pack has no popup: its IAP SKU is passed directly to ShopServices with false.
        service.InsertTemporalPayment(productIAP.GetSKU (),false);
    }

	public void InitBox(BoxData bd)
	{
		this.bd = bd;
        nameItem.text = bd.name;
		// The localised division label falls back to "Division" and is followed by the user's
		// division.
		amount.text = I18NDictionary.Get("info", "user_division", "Division") + " " + User.userDivision;
		// The custom format groups digits with a space, e.g. 12500 becomes "12 500".
		price.text = bd.coinsPrice.ToString ("# ##0");
		// Boxes are priced in coins, so the label is checked against User.coins.
		setPriceColors (price, bd.coinsPrice, User.coins);

		image.sprite = CardImageHelper.GetBox (bd.type);
	}

	public void InitCashPurchasable(CashPurchasable data)
	{
        nameItem.text = data.name;
        amount.text = data.amount.ToString("# ##0");
        price.text = data.price.ToString("# ##0");
		// Cash packs are also bought with coins, so the same coin balance is the check.
		setPriceColors (price, data.price, User.coins);
		cashData = data;
	}

	public void InitCoinsPurchasable(IAPProduct prod)
	{
		productIAP = prod;
        nameItem.text = prod.name;
        amount.text = prod.coinsAmount.ToString ("# ##0");
        price.text = prod.localizedPriceString;
    }

	public void InitCard(PlayerPurchasable player, CardData cd, bool isPlayer)
	{
        if (isPlayer) {
		    Sprite image = CardImageHelper.GetPlayerSprite(cd.id);
		    playerFace.sprite = image;
		    magicImage.enabled = false;
		    playerFace.enabled = true;
		    playerAttack.text = cd.attack.ToString ();
		    playerDefense.text = cd.defense.ToString ();
            playerBgRarity.enabled = true;
            if (magicBorder != null) {
                magicBorder.enabled = false;
            }
        } else {
            Sprite imageMagic = CardImageHelper.GetMagicImage(cd.id);
            if (magicBorder != null) {
                magicBorder.sprite = CardImageHelper.GetRarityMagicBorderImage((int)cd.rarity);
                magicBorder.enabled = true;
            }
            playerBgRarity.enabled = false;
            playerFace.enabled = false;
            magicImage.enabled = true;
            magicImage.sprite = imageMagic;
            // Magic cards hide the attack and defense blocks by turning off their parent objects.
            playerAttack.transform.parent.gameObject.SetActive(false);
            playerDefense.transform.parent.gameObject.SetActive(false);
        }

        nameItem.text = cd.name;
		playerMana.text = cd.mana.ToString ();
        playerLevel.GetComponent<I18N>().setKey("user_level", cd.lvl.ToString());
		// Shows progress to the next level, e.g. "3 / 10".
		playerRepeated.text = cd.repeatedCount + " / " + cd.repeatedNeededNextLevel;
		price.text = player.price.ToString ("# ##0");
		// Cards are priced in cash, unlike boxes and cash packs.
		setPriceColors (price, player.price, User.cash);

		max_cards = player.max_cards;
		max_cards_price = player.max_cards_price;
		this.cd = cd;
		playerPur = player;
        checkRarity (cd);

        if (cd.skill != null && skillIcon != null && cd.skill.effectList.Count > 0) {
            skillIcon.sprite = CardImageHelper.GetSkillIcon(cd.skill);
            skillIcon.enabled = true;
        } else if(skillIcon != null) {
            skillIcon.enabled = false;
        }

        // A blocked card hides the buy button and shows the sold-out overlay; openPopUpCard also
        // refuses blocked cards.
        buyBtn.gameObject.SetActive(!playerPur.blocked);
        soldOutOverlay.SetActive(playerPur.blocked);
    }

    private void checkRarity(CardData cd)
    {
        manager = FindObjectOfType<ShopManager>();
        playerBgRarity.sprite = CardImageHelper.GetRarityBg((int)cd.Rarity);

        // A card that has collected enough copies for its next level gets the ShineBar sprite
        // instead of its rarity bar.
        if (cd.repeatedCount >= cd.repeatedNeededNextLevel) {
            playerLevelBar.sprite = CardImageHelper.GetRarityBar(ShineBar);
        } else {
            playerLevelBar.sprite = CardImageHelper.GetRarityBar((int)cd.Rarity);
        }

		// Fill is the collected copies over those needed, e.g. 3 of 10 gives 0.3.
		playerLevelBar.fillAmount = (float) cd.repeatedCount / (float) cd.repeatedNeededNextLevel;

        foreach (GameObject g in levels)
        {
            g.GetComponent<Image>().sprite = CardImageHelper.GetRarityLevelFrameImages((int)cd.rarity);
        }
    }

	/// <summary>
	/// Only a cost above the balance turns the label red; an equal balance, e.g. 500 against 500,
	/// counts as affordable.
	/// </summary>
	void setPriceColors(TextMeshProUGUI price, int priceCost, int check)
	{
		if (priceCost > check)
		{
			SetPriceLabelRed(price);
		}
		else
		{
			SetPriceLabelCanBuy(price);
		}
	}

	void SetPriceLabelRed(TextMeshProUGUI t)
	{
		Color color = new Color();
		ColorUtility.TryParseHtmlString("#FF3F5BFF", out color);
		t.color = color;
		ColorUtility.TryParseHtmlString("#702A22FF", out color);
	}

	void SetPriceLabelCanBuy(TextMeshProUGUI t)
	{
		Color color = new Color();
		ColorUtility.TryParseHtmlString("#FFFFFFFF", out color);
		t.color = color;
		ColorUtility.TryParseHtmlString("#054163FF", out color);
	}
}

/*
 * Fills a shop detail popup for one card, switching between a magic-card preview and a player-card
 * preview. Both Load methods copy the price text and bulk-buy figures into the price labels and
 * fill the card art from CardImageHelper. They then call setPriceColors to tint the prices against
 * User.cash and setRarity to draw the repeat-count progress bar. When bought is true the popup
 * shows a received message and fires an Animator trigger; otherwise that message is cleared.
 */
using GoogleAnalyticsV4;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DetailedShopPopupScript : MonoBehaviour
{
    public Color[] colors;
    public GameObject textPopup;
    public GameObject playerCardPreview;
    public GameObject magicCardPreview;

    //Price
    public TextMeshProUGUI singlePrice;
    public TextMeshProUGUI maxPrice;
    public TextMeshProUGUI maxPriceBuyButtonText;
    public TextMeshProUGUI maxPriceText;
    public TextMeshProUGUI levelBarValue;
    public Image levelBarImage;

    //MAGIC
    public Image magicMainImage;
    public Image magicRarity;
    public TextMeshProUGUI magicDescription;
    public TextMeshProUGUI magicMana;
    public List<Image> extraMagicMainImages;
    public List<Image> extraMagicRarities;

    //PLAYER
    /**
     * Common rarity elements
     */
    public List<Image> extraplayerRarityBG;
    public List<Image> extraplayerRarityBorder;
    public Image playerRarityBG;
    public Image playerRarityBorder;

    /**
     * Player elements
     */
    public Image playerCostBG;
    public Image playerImage;
    public Image playerJersey;
    public TextMeshProUGUI playerDescriptionShort;
    public TextMeshProUGUI playerDescriptionLong;
    public Image playerAttackBG;
    public Image playerHealthBG;
    public TextMeshProUGUI playerAttackValue;
    public TextMeshProUGUI playerHealthValue;
    public TextMeshProUGUI playerMana;

    public TextMeshProUGUI receivedText;

    /// <summary>
    /// Magic version of the popup: hides the player preview, shows the magic one and fills the
    /// mana, description, art and rarity frame from the card data.
    /// </summary>
    public void LoadPopUpMagic(ShopItem item, CardData cd, TextMeshProUGUI price, Image icon, int max_card, int max_card_price, bool bought = false)
    {
        magicCardPreview.SetActive(true);
        playerCardPreview.SetActive(false);
        singlePrice.text = price.text;

        // The '# ##0' format puts a literal space between digit groups, so 12500 shows as '12
        // 500'.
        maxPrice.text = max_card_price.ToString("# ##0");
        maxPriceText.text = max_card.ToString("# ##0");
        maxPriceBuyButtonText.text = I18NDictionary.Get("buttons", "button_buy", "Buy") + " " + max_card.ToString("# ##0");

        magicMana.text = cd.mana.ToString();
        magicDescription.text = cd.description;
        magicMainImage.sprite = CardImageHelper.GetMagicImage(cd.id);
        magicRarity.sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);

        // Copies the same art and rarity frame into four extra previews; each extra list must hold
        // at least four images or the indexing throws.
        for(int i = 0; i < 4; i++)
        {
            extraMagicMainImages[i].sprite = CardImageHelper.GetMagicImage(cd.id);
            extraMagicRarities[i].sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);
        }

        setPriceColors(price, max_card_price);

        //Damos el rarity a la barra
        levelBarValue.text = cd.repeatedCount + " / " + cd.repeatedNeededNextLevel;

        setRarity(cd);

        if (bought)
        {
            receivedText.text = I18NDictionary.Get("shop", "you_received", "You received ") + cd.name ;
            // The Animator on this same object must have the animate_buy_player trigger; both load
            // methods fire that one trigger.
            GetComponent<Animator>().SetTrigger("animate_buy_player");
        }
        else
        {
            receivedText.text = string.Empty;
        }
    }

    /// <summary>
    /// Player version of LoadPopUpMagic: here the bulk count is shown as 'x' plus the raw number,
    /// while the bulk price still uses the '# ##0' format.
    /// </summary>
    public void LoadPopUpPlayer(ShopItem item, CardData cd, TextMeshProUGUI price, Image icon, int max_card, int max_card_price, bool bought = false)
    {
        playerCardPreview.SetActive(true);
        magicCardPreview.SetActive(false);

        singlePrice.text = price.text;
        levelBarValue.text = cd.repeatedCount + " / " + cd.repeatedNeededNextLevel;
        maxPrice.text = max_card_price.ToString("# ##0");
        maxPriceText.text = "x" + max_card;
        maxPriceBuyButtonText.text = I18NDictionary.Get("buttons", "button_buy", "Buy") + " " + max_card;

        playerAttackValue.text = cd.attack.ToString();
        playerHealthValue.text = cd.defense.ToString();
        playerMana.text = cd.mana.ToString();

        playerDescriptionShort.text = string.Empty;
        playerDescriptionLong.text = string.Empty;

        // A self-targeted skill puts its text in the short description slot; every other skill,
        // and a card with no skill, puts it in the long slot, so at most one slot has text.
        if (cd.skill != null && cd.skill.target == TargetType.Self)
        {
            playerDescriptionShort.text = cd.skillDesc;
            playerDescriptionLong.text = string.Empty;
        }
        else
        {
            playerDescriptionShort.text = string.Empty;
            playerDescriptionLong.text = cd.skillDesc;
        }


        playerImage.sprite = CardImageHelper.GetPlayerSprite(cd.id);
        playerRarityBG.sprite = CardImageHelper.GetRarityBgColors((int)cd.rarity);
        playerRarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);

        // Same four-entry requirement as the magic loop, here for rarity backgrounds and borders.
        for (int i = 0; i < 4; i++)
        {
            extraplayerRarityBG[i].sprite = CardImageHelper.GetRarityBgColors((int)cd.rarity);
            extraplayerRarityBorder[i].sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);
        }

        setPriceColors(price, max_card_price);
        setRarity(cd);

        if (bought)
        {
            receivedText.text = I18NDictionary.Get("shop", "you_received", "You received ") + cd.name;
            GetComponent<Animator>().SetTrigger("animate_buy_player");
        }
        else
        {
            receivedText.text = string.Empty;
        }
    }

    /// <summary>
    /// Bar sprite 5 is used once the repeat count reaches the next-level need; below that, the
    /// sprite follows the card's rarity. The fill is count over need, so 3 / 10 gives 0.3.
    /// </summary>
    private void setRarity(CardData cd)
    {
        if (cd.repeatedCount >= cd.repeatedNeededNextLevel)
        {
            levelBarImage.sprite = CardImageHelper.GetRarityBar(5);
        }
        else
        {
            levelBarImage.sprite = CardImageHelper.GetRarityBar((int)cd.Rarity);
        }

        levelBarImage.fillAmount = (float)cd.repeatedCount / (float)cd.repeatedNeededNextLevel;
    }

    /// <summary>
    /// The single price is read back from the label text, so a label that is not a plain integer
    /// fails TryParse and keeps its old colors. A price equal to User.cash counts as affordable:
    /// with cash 100, a price of 100 gets the can-buy colors.
    /// </summary>
    private void setPriceColors(TextMeshProUGUI price, int max_card_price)
    {
        int singlePrice = 0;
        if (int.TryParse(price.text, out singlePrice))
        {
            if (singlePrice > User.cash)
            {
                SetPriceLabelRed(this.singlePrice);
            }
            else
            {
                SetPriceLabelCanBuy(this.singlePrice);
            }
        }

        if (max_card_price > User.cash)
        {
            SetPriceLabelRed(maxPrice);
        }
        else
        {
            SetPriceLabelCanBuy(maxPrice);
        }
    }

    /// <summary>
    /// Sets red text with a dark shadow; the label's GameObject needs a Shadow component, because
    /// GetComponent returns null without one.
    /// </summary>
    private void SetPriceLabelRed(TextMeshProUGUI t)
    {
        Color c = new Color();
        ColorUtility.TryParseHtmlString("#FF3F5BFF", out c);
        t.color = c;

        ColorUtility.TryParseHtmlString("#702A22FF", out c);
        t.gameObject.GetComponent<Shadow>().effectColor = c;
    }

    /// <summary>
    /// Sets white text with a dark blue shadow; it has the same Shadow requirement as
    /// SetPriceLabelRed.
    /// </summary>
    private void SetPriceLabelCanBuy(TextMeshProUGUI t)
    {
        Color c = new Color();
        ColorUtility.TryParseHtmlString("#FFFFFFFF", out c);
        t.color = c;

        ColorUtility.TryParseHtmlString("#054163FF", out c);
        t.gameObject.GetComponent<Shadow>().effectColor = c;
    }
}

/*
 * Shows one offer item from a JSON node and, for boxes, opens the box detail popup. Init stores
 * the node, reads its numeric type and fills the image, name and amount for cash, coins or a box.
 * OpenPopUpBox later reads the same stored node to build a BoxData and hand it to the scene's
 * ShopManager.
 */
using SimpleJSON;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OfferItem : MonoBehaviour
{
    public Image mainImage;
    public TextMeshProUGUI itemName;
    public TextMeshProUGUI itemAmount;
    private JSONNode data;
    public OfferItemType type;

    public BoxType bt;
    /// <summary>
    /// int.Parse throws if type is missing or not numeric; a type outside the three cases leaves
    /// the image and labels untouched.
    /// </summary>
    public void Init(JSONNode dataRaw)
    {
        data = dataRaw;
        type = (OfferItemType)(int.Parse(dataRaw["type"]));
        switch(type)
        {
            case OfferItemType.cash:
                BuildCash();
                break;
            case OfferItemType.coins:
                BuildCoins();
                break;
            case OfferItemType.box:
                BuildBox();
                break;
        }
    }

    private void BuildCash()
    {
        int id = int.Parse(data["id"]);
        mainImage.sprite = CardImageHelper.GetCashImage(id);
        itemName.text = data["name"].Value;
        itemAmount.text = data["amount"];
    }

    private void BuildCoins()
    {
        int id = int.Parse(data["id"]);
        mainImage.sprite = CardImageHelper.GetCoinsImage(id);
        itemName.text = data["name"].Value;
        itemAmount.text = data["amount"];
    }

    private void BuildBox()
    {
        // bt is set only here, which is why OpenPopUpBox returns early for non-box items before it
        // uses bt.
        bt = (BoxType)(int.Parse(data["id"]));
        mainImage.sprite = CardImageHelper.GetBox(bt);
        itemName.text = data["name"].Value;
        itemAmount.text = I18NDictionary.Get("info", "user_division") + " " + data["division"];
    }

    public void OpenPopUpBox()
    {
        if(type != OfferItemType.box)
        {
            return;
        }

        // With no ShopManager in the scene the method does nothing.
        ShopManager sm = FindObjectOfType<ShopManager>();
        if (sm != null)
        {
            Dictionary<CardRarity, int> db = null;
            int rare = 0;
            int epic = 0;
            int legend = 0;
            
            db = new Dictionary<CardRarity, int>();
            rare = 0;
            epic = 0;
            legend = 0;

            // TryParse leaves 0 when a minimum is missing or not numeric, so that rarity is listed
            // with a minimum of zero cards.
            int.TryParse(data["min_rare"], out rare);
            int.TryParse(data["min_epic"], out epic);
            int.TryParse(data["min_legend"], out legend);

            db.Add(CardRarity.Rare, rare);
            db.Add(CardRarity.Epic, epic);
            db.Add(CardRarity.Legendary, legend);

            BoxData bd = new BoxData(data["name"], 
                                    int.Parse(data["level"]), 
                                    0, 
                                    bt, 
                                    int.Parse(data["num_cards"]), 
                                    data["cash_min"] + " - " + data["cash_max"], 
                                    db);

            Translater.TranslateBox(ref bd);

            // Section swiping is turned off before the popup is loaded.
            SectionManager.canSwipeSection = false;
            Debug.Log("Disabled swipe");
            sm.LoadPopUpBox(null, bd, CardImageHelper.GetBox(bt), null, true, bd.division);
        }
    }
}

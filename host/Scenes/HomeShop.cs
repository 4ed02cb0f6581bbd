// Scene "Home", the Shop section: ShopManager with its grids (one tile per item of the shop and store data
// that Loading received, since the tiles are filled by index), the popups it opens (cash pack, card detail,
// box, not enough resources), the timed offer, and the level progression of the card info popup.
// The tiles stand apart from the rest of the scene so that `press` reaches each one (e.g. `press CardTile0`);
// the popups' buttons are wired to the methods the inspector would name (ShopManager.BuyProduct, ...).
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

static partial class HomeScene
{
    static void ShopPanel(GameObject panel, GameObject cardInfo)
    {
        // The managers sit beside the panel, not in it: they go on hearing BuyCash (MoveToCash waits for the
        // section to come in) and the shop countdown while another section is shown and the panel is hidden.
        GameObject section = panel.transform.parent.gameObject;
        GameObject go = B.Obj("ShopManager", section);
        B.Add<ShopManager>(go, m =>
        {
            m.colors = new Color[4];
            m.canBuyColor = Color.white;
            m.notEnoughResourceColor = Color.red;
            // MoveToCash scrolls the ScrollRect that holds the content.
            GameObject scroll = At(B.Obj("ShopScroll", panel), 1000f, 0f);
            scroll.AddComponent<ScrollRect>();
            m.scrollContent = B.Obj("Content", scroll);
            int cards = ShopManager.players.Count;
            m.CashGrid = Grid(m.scrollContent, "Cash", 0, ShopManager.cash.Count, t => t.openPopUpCash);
            m.BoxesGrid = Grid(m.scrollContent, "Box", 1, ShopManager.boxes.Count, t => t.openPopUpBox);
            m.NormalCardsGrid = Grid(m.scrollContent, "Card", 2, cards, t => () => t.openPopUpCard());
            m.SundayCardsGrid = Grid(m.scrollContent, "SundayCard", 3, cards, t => () => t.openPopUpCard());
            m.CoinsGrid = Grid(m.scrollContent, "Coins", 4, IAPManager.products.Count, t => t.openPopUpCoins);

            // The popups sit on a dark background, above the tiles; closing it closes them.
            m.popUpBG = At(B.Obj("PopUpBG", panel, false), 1400f, 500f);
            ((RectTransform)m.popUpBG.transform).sizeDelta = new Vector2(800f, 800f);
            m.popUpBG.AddComponent<Image>();
            m.popUpBG.AddComponent<Button>().onClick.AddListener(m.closePopUp);
            m.popUpHolder = B.Obj("PopUp", m.popUpBG);
            m.buyCash = At(B.Button(m.popUpHolder, "BuyCashButton", m.BuyProduct), -150f, -200f).gameObject;
            m.buyCoins = At(B.Button(m.popUpHolder, "BuyCoinsButton", m.BuyProduct), 150f, -200f).gameObject;
            At(B.Button(m.popUpHolder, "CloseButton", m.closePopUp), 300f, 300f);
            m.detailedPopUpHolder = DetailedPopUp(m);
            m.boxPopUpHolder = B.Obj("BoxPopUp", m.popUpBG);
            m.boxBuyBtn = At(B.Button(m.boxPopUpHolder, "BuyBoxButton", m.BuyProduct), -150f, -200f).gameObject;
            m.boxCancelBtn = At(B.Button(m.boxPopUpHolder, "CancelBoxButton", m.closePopUp), 150f, -200f).gameObject;
            m.popUpPlayerInfo = cardInfo;

            // Over the popups: "go to the shop" closes it and scrolls to the cash packs.
            m.notEnoughResourcesPanel = At(B.Obj("NotEnoughResources", panel, false), 2400f, 500f);
            m.notEnoughResourcesTitle = B.Text(m.notEnoughResourcesPanel, "Title");
            m.notEnoughResourcesMessage = B.Text(m.notEnoughResourcesPanel, "Message");
            Button goShop = At(B.Button(m.notEnoughResourcesPanel, "GoToShopButton", m.CloseNotEnoughResources), -150f, -150f);
            goShop.onClick.AddListener(() => Object.FindObjectOfType<HeaderMenu>().GoToBuyCash());
            At(B.Button(m.notEnoughResourcesPanel, "CloseNotEnoughButton", m.CloseNotEnoughResources), 150f, -150f);
        });
        OfferPanel(section, panel);
    }

    /// <summary>
    /// A row of shop tiles at its own height, one ShopItem a tile; a press on a tile (or on its buy button)
    /// opens it as its button in the scene does.
    /// </summary>
    static GameObject Grid(GameObject parent, string name, int row, int tiles, System.Func<ShopItem, UnityAction> open)
    {
        GameObject grid = At(B.Obj(name + "Grid", parent), 0f, -150f * row);
        for (int i = 0; i < tiles; i++)
        {
            GameObject tile = At(B.Obj(name + "Tile" + i, grid), 150f * i, 0f);
            tile.AddComponent<Image>();
            ShopItem item = tile.AddComponent<ShopItem>();
            UnityAction click = open(item);
            tile.AddComponent<Button>().onClick.AddListener(click);
            // A skill card hides the parents of its attack and defence labels.
            item.playerAttack = B.Text(B.Obj("Attack", tile), "Value");
            item.playerDefense = B.Text(B.Obj("Defense", tile), "Value");
            item.buyBtn = B.Button(tile, "BuyButton", click);
            B.Fill(item);
        }
        return grid;
    }

    /// <summary>The card detail popup: buy one, buy all, card info.</summary>
    static GameObject DetailedPopUp(ShopManager m)
    {
        GameObject go = B.Obj("DetailedPopUp", m.popUpBG, false);
        go.AddComponent<Animator>();   // "animate_buy_player" after a purchase
        B.Add<DetailedShopPopupScript>(go, d =>
        {
            d.colors = new Color[4];
            // Exactly four extra images are filled.
            d.extraMagicMainImages = Images(go, "ExtraMagicImage", 4);
            d.extraMagicRarities = Images(go, "ExtraMagicRarity", 4);
            d.extraplayerRarityBG = Images(go, "ExtraPlayerRarityBG", 4);
            d.extraplayerRarityBorder = Images(go, "ExtraPlayerRarityBorder", 4);
        });
        At(B.Button(go, "BuyOneButton", m.BuyProduct), -200f, -200f);
        At(B.Button(go, "BuyAllButton", m.BuyProductBulk), 0f, -200f);
        At(B.Button(go, "CardInfoButton", m.openPlayerInfo), 200f, -200f);
        At(B.Button(go, "CloseDetailButton", m.closePopUp), 300f, 300f);
        return go;
    }

    /// <summary>The timed offer: its items are instantiated into the grid; one of the two buy buttons shows.</summary>
    static void OfferPanel(GameObject section, GameObject panel)
    {
        GameObject go = B.Obj("OfferManager", section);
        B.Add<OfferManager>(go, o =>
        {
            o.offerObject = At(B.Obj("Offer", panel), 2400f, -300f);
            o.gridParent = At(B.Obj("Items", o.offerObject), 0f, 150f).transform;
            ((RectTransform)o.gridParent).sizeDelta = new Vector2(600f, 100f);   // a row of the items and their plus signs
            o.gridParent.gameObject.AddComponent<GridLayoutGroup>();
            o.buttonResources = At(B.Button(o.offerObject, "BuyOfferButton", o.BuyOfferResources), -150f, -150f);
            o.buttonIAP = At(B.Button(o.offerObject, "BuyOfferIAPButton", o.OpenRealMoneyPayment), 150f, -150f);
            o.smallItemPrefab = OfferItemPrefab("OfferItemSmall");
            o.bigItemPrefab = OfferItemPrefab("OfferItemBig");
            o.plusItemPrefab = B.Keep(B.Prefab("OfferItemPlus"));
        });
    }

    static GameObject OfferItemPrefab(string name)
    {
        GameObject go = B.Prefab(name);
        go.AddComponent<Image>();
        OfferItem item = B.Add<OfferItem>(go);
        go.AddComponent<Button>().onClick.AddListener(item.OpenPopUpBox);   // a box item shows what it holds
        return B.Keep(go);
    }

    /// <summary>
    /// The card info popup's buttons and its level progression: PopUpPlayerShop.ShowPlayerInfo asks getCardInfo,
    /// whose answer fills the active ProgressionCarousel (a LevelCarousel, as in the lineup's card popup).
    /// </summary>
    static void CardProgression(GameObject infoPopUp)
    {
        PopUpPlayerShop info = infoPopUp.GetComponent<PopUpPlayerShop>();
        At(B.Button(infoPopUp, "LevelsButton", info.ShowPlayerInfo), -150f, -300f);
        At(B.Button(infoPopUp, "CloseInfoButton", info.CloseThis), 150f, -300f);
        LevelCarousel(infoPopUp);
    }
}

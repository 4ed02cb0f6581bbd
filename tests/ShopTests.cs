/*
 * The tests drive the game through HostRun text commands (wait, press, call, show), and Shown
 * parses the integer printed for a member from the output. Returning gives a registered player
 * past the tutorial, and Shop adds loading the Shop section. Most facts buy one item and compare
 * User.cash, User.coins and labels against the starting 1000 cash and 100 coins. Advancing the
 * server clock reaches the second shop period, which sells a real-money offer.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The Shop section of Home as a returning player uses it, against the server stand-in. The shop
/// holds player cards on tiles 0-3 and skill cards on tiles 4-5 (data.json shop_skill_cards); boxes, cash
/// packs and coin packs in the order of data.json. The billing stand-in answers unpaid.
/// </summary>
public class ShopTests
{
    [Fact]
    public void CardsBoughtWithCashAddCopiesAndTheShopRefreshes()
    {
        GameServer server = HostRun.NewServer();
        // Tile 0 is bought once, then in bulk, then skill tile 5 is bought, and the printed prices
        // feed the expected values, so no fixed prices are assumed.
        string o = Shop(server,
            "press CardTile0", "show ShopManager.lastShopItem.playerPur.price", "call ShopManager.BuyProduct", "wait 1",
            "show ShopManager.lastShopItem.cd.repeatedCount", "show User.cash",
            "show ShopManager.lastShopItem.playerPur.max_cards", "show ShopManager.lastShopItem.playerPur.max_cards_price",
            "call ShopManager.BuyProductBulk", "wait 1",
            "show ShopManager.lastShopItem.cd.repeatedCount", "show User.cash", "show ShopManager.lastShopItem.soldOutOverlay.activeSelf",
            "press CardTile5", "call ShopManager.BuyProduct", "wait 1",
            "show ShopManager.lastShopItem.cd.isPlayer", "show ShopManager.lastShopItem.cd.repeatedCount", "show User.cash", "show HeaderMenu.cash.text");
        server.Stop();

        // Starting from 1000 cash, a price of 200, for example, leaves 800 expected.
        int cash = 1000 - Shown(o, "ShopManager.lastShopItem.playerPur.price");
        Assert.Equal(1, Shown(o, "ShopManager.lastShopItem.cd.repeatedCount"));
        Assert.Equal(cash, Shown(o, "User.cash"));
        // The bulk buy adds max_cards copies to the one owned, and nth 1 picks the second printed
        // repeatedCount.
        Assert.Equal(1 + Shown(o, "ShopManager.lastShopItem.playerPur.max_cards"), Shown(o, "ShopManager.lastShopItem.cd.repeatedCount", 1));
        // The bulk buy costs max_cards_price, taken off the running total.
        cash -= Shown(o, "ShopManager.lastShopItem.playerPur.max_cards_price");
        Assert.Equal(cash, Shown(o, "User.cash", 1));
        Assert.Contains("soldOutOverlay.activeSelf = True", o);   // the refreshed shop has none left
        Assert.Contains("ShopManager.lastShopItem.cd.isPlayer = False", o);
        // The skill card is a first copy too, and since its price is not printed, the check is
        // only that cash drops.
        Assert.Equal(1, Shown(o, "ShopManager.lastShopItem.cd.repeatedCount", 2));
        Assert.True(Shown(o, "User.cash", 2) < cash);
        // The header label must show the same number as User.cash.
        Assert.Equal(Shown(o, "User.cash", 2), Shown(o, "HeaderMenu.cash.text"));
        // Any output line starting "Exception:" fails the test.
        Assert.DoesNotContain("\nException:", o);
    }

    [Fact]
    public void ABoxBoughtWithCoinsOpensAtOnceAndItsRewardsStay()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = Returning(server);
        // Tile 0 holds the Pro box, which opens at once, so the items-left text can be read right
        // after buying.
        string o = player.Run("wait 5", "call SectionManager.LoadSection Shop", "press BoxTile0", "call ShopManager.BuyProduct", "wait 1",
            "show BoxOpenAnimation.itemsLeftText.text", "show User.coins", "show User.cash");
        // A later run on the same player must still show the cash the box gave.
        string next = player.Run("wait 5", "show User.cash");
        server.Stop();

        Assert.True(Shown(o, "BoxOpenAnimation.itemsLeftText.text") > 1);   // the cards and the cash
        Assert.Equal(100 - 60, Shown(o, "User.coins"));                     // the Pro Box costs 60 coins
        Assert.True(Shown(o, "User.cash") > 1000);
        Assert.Equal(Shown(o, "User.cash"), Shown(next, "User.cash"));
    }

    [Fact]
    public void CashIsBoughtWithCoins()
    {
        GameServer server = HostRun.NewServer();
        string o = Shop(server, "press CashTile0", "call ShopManager.BuyProduct", "wait 1", "show User.coins", "show User.cash", "show HeaderMenu.coins.text");
        server.Stop();

        // From 100 coins and 1000 cash, CashTile0 trades 10 coins for 100 cash, and the header
        // coin label follows.
        Assert.Contains("User.coins = 90", o);
        Assert.Contains("User.cash = 1100", o);
        Assert.Contains("HeaderMenu.coins.text = 90", o);
    }

    [Fact]
    public void CoinPacksAndTheRealMoneyOfferAreRegisteredButNeverPaidSoNothingIsGranted()
    {
        GameServer server = HostRun.NewServer();
        server.AdvanceClock(3700);   // the second shop period sells the real-money offer
        // A coin tile and OpenRealMoneyPayment each register a temporary payment before the store
        // is asked.
        string o = Shop(server, "press CoinsTile0", "wait 1", "show ShopServices.temporalPaymentReference",
            "call OfferManager.OpenRealMoneyPayment", "wait 1", "show ShopServices.temporalPaymentReference", "show User.coins", "show OfferManager.offerObject.activeSelf");
        server.Stop();

        // insertTemp and insertTempOffer answered with their references; the store was asked and declined.
        Assert.Contains("ShopServices.temporalPaymentReference = ref1", o);
        Assert.Contains("ShopServices.temporalPaymentReference = ref2", o);
        // Each SKU needs its own declined-purchase log line, one per store request.
        foreach (string sku in new[] { "com.example.topstars.coins80", "com.example.topstars.offer1" })
            Assert.Contains("OnPurchaseFailed: FAIL. Product: '" + sku + "', PurchaseFailureReason: PaymentDeclined", o);
        // Coins stay at 100 and the offer stays shown, because the store declined both.
        Assert.Contains("User.coins = 100", o);
        Assert.Contains("OfferManager.offerObject.activeSelf = True", o);
    }

    /// <summary>The game's IAPManager and ShopServices against the server stand-in, with the store paying once.</summary>
    [Fact]
    public void APaidCoinPackIsGrantedByTheServerThroughInsertPago()
    {
        TestWorld.Fresh();
        Config.levelPoints = new System.Collections.Generic.Dictionary<int, int>();
        GameServer server = HostRun.NewServer();
        // The ticket is cleared so register issues a fresh one for this fact's calls.
        Services.urlService = server.Url + "services/";
        Services.userTicket = null;
        GameObject go = new GameObject("Store");
        ShopServices shop = go.AddComponent<ShopServices>();
        IAPManager iap = go.AddComponent<IAPManager>();
        go.AddComponent<Tellevik>().Init(true);   // as LoadingManager starts it
        var output = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        JSONNode account = null;
        // The register answer carries the ticket, the purchase catalogue and the offer's payment,
        // which are fed to IAPManager below.
        shop.GetService("Users", "register", new WWWForm(), r => account = r);
        TestWorld.Until(() => account != null);
        Services.userTicket = account["Users"]["ticket"];
        // Clearing it first means the Null check proves SetProducts left it null.
        IAPManager.offerProduct = null;
        iap.SetProducts(account["purchases"], account["usuario"]["shop"]["offer"]["payment"]);
        Assert.Null(IAPManager.offerProduct);   // an offer paid with coins is no store product
        iap.InitializePurchasing();              // the store is static in IAPManager: bind it to this instance

        // Only the next purchase is paid, and stdout is captured so the tracking lines written
        // while it completes can be searched.
        StandInStore.PayNextPurchaseForTest();
        System.Console.SetOut(output);
        shop.InsertTemporalPayment("com.example.topstars.coins80");
        // The wait ends when the server grants 80 coins on top of 100, and Console.Out is restored
        // before any assert below it.
        TestWorld.Until(() => User.coins == 100 + 80);
        System.Console.SetOut(console);
        server.Stop();

        Assert.Contains("Track purchase", output.ToString());   // the receipt's token reached the tracking
        Assert.DoesNotContain("Error tellevik", output.ToString());

        Assert.Equal(100 + 80, User.coins);
        // The recorded product's id is the SKU passed to InsertTemporalPayment.
        Assert.Equal("com.example.topstars.coins80", IAPManager.lastProductBought.purchasedProduct.definition.id);
    }

    [Fact]
    public void TheTimedOfferIsBoughtWithCoinsAndThenLeavesTheShop()
    {
        GameServer server = HostRun.NewServer();
        // The first period's offer costs coins: 50 of the 100 go, and a box opens with its cash.
        string o = Shop(server, "show OfferManager.paymentType", "call OfferManager.BuyOfferResources", "wait 1",
            "show User.coins", "show User.cash", "show BoxOpenAnimation.itemsLeftText.text", "show OfferManager.offerObject.activeSelf");
        server.Stop();

        Assert.Contains("OfferManager.paymentType = coins", o);
        Assert.Contains("User.coins = 50", o);
        Assert.True(Shown(o, "User.cash") > 1000 + 500);   // its cash and the box's
        Assert.True(Shown(o, "BoxOpenAnimation.itemsLeftText.text") > 1);
        // Once bought, the offer panel is hidden.
        Assert.Contains("OfferManager.offerObject.activeSelf = False", o);
    }

    [Fact]
    public void NotEnoughCoinsShowsThePanelAndGoingToTheShopScrollsToTheCash()
    {
        GameServer server = HostRun.NewServer();
        // Coins stay at 100, so CashTile2 shows the panel instead of buying, and GoToBuyCash,
        // after the panel is closed, leaves the shop's ScrollRect moving at (0, 1200).
        string o = Shop(server, "press CashTile2", "call ShopManager.BuyProduct", "show ShopManager.notEnoughResourcesPanel.activeSelf",
            "show ShopManager.notEnoughResourcesTitle.text", "call ShopManager.CloseNotEnoughResources", "call HeaderMenu.GoToBuyCash", "wait 1",
            "show ShopManager.notEnoughResourcesPanel.activeSelf", "show ScrollRect.velocity", "show User.coins");
        server.Stop();

        Assert.Contains("ShopManager.notEnoughResourcesPanel.activeSelf = True", o);
        Assert.Contains("ShopManager.notEnoughResourcesTitle.text = Not enough coins", o);
        Assert.Contains("ShopManager.notEnoughResourcesPanel.activeSelf = False", o);
        Assert.Contains("ScrollRect.velocity = (0.0, 1200.0)", o);
        Assert.Contains("User.coins = 100", o);
    }

    [Fact]
    public void AShopCardShowsItsLevelProgressionFromGetCardInfo()
    {
        GameServer server = HostRun.NewServer();
        // Tile 4 holds a skill card, and its info view's Levels button fills the carousel from
        // getCardInfo.
        string o = Shop(server, "press CardTile4", "call ShopManager.openPlayerInfo", "press LevelsButton", "wait 1",
            "show ProgressionCarousel.cards.Count", "show ProgressionCarousel.levelText.text");
        server.Stop();

        Assert.True(Shown(o, "ProgressionCarousel.cards.Count") > 1);
        Assert.Contains("ProgressionCarousel.levelText.text = LEVEL 1", o);
    }

    [Fact]
    public void TheShopCountdownReachingZeroRefreshesTheShop()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = Returning(server);
        server.AdvanceClock(3600 - 30);   // the first shop period ends in about 20 s of the next launch
        // timeLeft is printed in seconds: within 1-25 after 5 s, and above 3000 once the countdown
        // passes zero and the next period loads with a real-money offer.
        string o = player.Run("wait 5", "show ShopManager.timeLeft", "show OfferManager.paymentType", "wait 30",
            "show ShopManager.timeLeft", "show OfferManager.paymentType");
        server.Stop();

        Assert.InRange(Shown(o, "ShopManager.timeLeft"), 1, 25);
        Assert.True(Shown(o, "ShopManager.timeLeft", 1) > 3000);   // the next period's shop, with its offer
        Assert.Contains("OfferManager.paymentType = coins", o);
        Assert.Contains("OfferManager.paymentType = real", o);
    }

    // ------------------------------------------------------------------ helpers

    /// <summary>A player whose first launch registered the device and who has been through the tutorial.</summary>
    static HostRun Returning(GameServer server)
    {
        // The first run registers the device, and the pref makes later runs of this player open
        // Home instead of the tutorial.
        HostRun player = new HostRun(server);
        player.Run("wait 5");
        player.SetPref("tutorial_started", 1);
        return player;
    }

    /// <summary>A returning player's launch that opens the Shop section, then these commands.</summary>
    static string Shop(GameServer server, params string[] commands)
    {
        // Each run waits 5 s for loading and opens the Shop before the caller's commands.
        return Returning(server).Run(new[] { "wait 5", "call SectionManager.LoadSection Shop" }.Concat(commands).ToArray());
    }

    /// <summary>The number printed by the nth `show member` (0 = first).</summary>
    static int Shown(string output, string member, int nth = 0)
    {
        // The match needs a newline before the member and allows a minus sign, and nth counts
        // matches in output order, so nth 2 is the third. A missing match throws instead of
        // yielding a default.
        return int.Parse(Regex.Matches(output, "\n" + Regex.Escape(member) + " = (-?\\d+)")[nth].Groups[1].Value);
    }
}

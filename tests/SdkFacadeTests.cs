using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The game's SDK facades on the sign-in and billing stand-ins.</summary>
public class SdkFacadeTests
{
    [Fact]
    public void FacebookRegistrationLoginReachesTheLoadingFlowWithTheTestIdentity()
    {
        TestWorld.Fresh();
        Environment.SetEnvironmentVariable("GAME_FB_ID", "555");
        Environment.SetEnvironmentVariable("GAME_FB_NAME", "Ana");
        Environment.SetEnvironmentVariable("GAME_FB_EMAIL", "ana@example.com");
        User.idFB = null; // no Facebook account linked to this game yet
        FacebookFacade.LogOut();
        FacebookFacade facade = new GameObject("FacebookFacade").AddComponent<FacebookFacade>();
        bool finished = false;
        LoadingEventManager.RegisterDidFinishHandler onFinished = () => finished = true;
        LoadingEventManager.FacebookLoginDidFinish += onFinished;
        try
        {
            FacebookFacade.Init(() => facade.DoLogin(true));
        }
        finally
        {
            LoadingEventManager.FacebookLoginDidFinish -= onFinished;
            Environment.SetEnvironmentVariable("GAME_FB_ID", null);
            Environment.SetEnvironmentVariable("GAME_FB_NAME", null);
            Environment.SetEnvironmentVariable("GAME_FB_EMAIL", null);
        }

        Assert.True(finished);
        Assert.True(FacebookFacade.IsLoggedIn());
        Assert.Equal("555", FacebookFacade.userFBId);
        Assert.Equal("Ana", FacebookFacade.userFBName);
        Assert.Equal("ana@example.com", FacebookFacade.userEmail);
    }

    [Fact]
    public void CoinPackPurchaseAnswersUnpaidAndNothingIsBought()
    {
        TestWorld.Fresh();
        IAPManager.lastProductBought = null;
        IAPManager iap = new GameObject("IAPManager").AddComponent<IAPManager>();
        iap.SetProducts(JSON.Parse(@"[{""id"": 1, ""product"": ""coins80"", ""nombre"": ""80 coins"", ""packs"": 80}]"));
        iap.InitializePurchasing(); // the store is static in IAPManager: bind it to this instance even if a test opened it before
        Assert.NotEqual(10.99f, IAPManager.products[0].price); // the store's price replaced the placeholder

        TextWriter stdout = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { iap.BuyProductID("coins80"); }
        finally { Console.SetOut(stdout); }

        // OnPurchaseFailed only logs; a paid answer would reach ProcessPurchase and set lastProductBought.
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'coins80'", log.ToString());
        Assert.Null(IAPManager.lastProductBought);
    }
}

using System;
using System.IO;
using GameServerStandIn;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Rules that jobs rest on in I18NDictionary, CashGenerator and TurnChange.</summary>
public class MissingClassesTests
{
    [Fact]
    public void TextsComeFromTheServerElseTheDefaultWhichIsReportedWhenTheConfigAsks()
    {
        // The real stderr is kept so finally can restore it, and seen collects what is written to
        // Console.Error.
        TextWriter stderr = Console.Error, seen = new StringWriter();
        GameServer server = HostRun.NewServer();
        ServerContractTests.Registered(server);   // its getData loads the server's texts
        Console.SetError(seen);
        try
        {
            Config.sendNewTextsToBackend = false;
            // A key the server knows gives the server's text, not the "Lvl" default, and an
            // unknown key returns its default.
            Assert.Equal("Level", I18NDictionary.Get("info", "user_level", "Lvl"));
            Assert.Equal("Unsent", I18NDictionary.Get("info", "unsent_text", "Unsent"));
            Config.sendNewTextsToBackend = true;
            // With the flag on, an unknown key still returns its default, but the new text is also
            // reported, and the report arrives later, hence the wait on seen.
            Assert.Equal("Brand new", I18NDictionary.Get("info", "brand_new_text", "Brand new"));
            TestWorld.Until(() => seen.ToString().Contains("new text"));
        }
        finally
        {
            // Restored in finally so a failed assert leaves no redirected stderr, set flag or
            // running server to later tests.
            Console.SetError(stderr);
            Config.sendNewTextsToBackend = false;
            server.Stop();
        }
        // The report reads section.key = default, and the unsent key from the flag-off lookup
        // never appears.
        Assert.Contains("GameServer: new text info.brand_new_text = Brand new", seen.ToString());
        Assert.DoesNotContain("unsent_text", seen.ToString());
    }

    [Fact]
    public void CashPendingWhenHomeLoadsFliesToTheLabelAndAllOfItReachesUserCash()
    {
        TestWorld.Fresh();
        ResourcesAnimationController rewards = new GameObject("ResourcesAnimationController").AddComponent<ResourcesAnimationController>();
        GameObject pool = new GameObject("PoolManager");
        ObjectPoolManager icons = pool.AddComponent<ObjectPoolManager>();
        icons.cashPrefab = new GameObject("Cash");
        icons.cashParent = new GameObject("CashIcons");
        CashGenerator cash = pool.AddComponent<CashGenerator>();
        cash.cashBar = new GameObject("CashLabel");
        cash.cashBar.transform.position = new Vector3(300f, 700f, 0f);
        GameObject home = new GameObject("Home");
        home.transform.SetParent(new GameObject("Sections").transform);   // a MenuSection's holder
        // One frame runs before the section event, so the new components have been through a
        // frame.
        StandInEngine.Frame();
        User.cash = 1100;   // the server's total after a won match, 100 of it still to be shown
        rewards.cashtoGive = 100;

        // Loading Home takes the pending 100 off User.cash and zeroes cashtoGive.
        EventManager.SectionLoadedEvent(home.AddComponent<MenuSection>());
        StandInEngine.Run(0.5f);
        Assert.InRange(User.cash, 1000, 1099);   // taken off, coming back icon by icon
        Assert.Equal(0, rewards.cashtoGive);
        // Five more seconds lets every icon land, so the full 1100 is back.
        StandInEngine.Run(5f);
        Assert.Equal(1100, User.cash);

        // The last check expects User.cash to stay at 1100 after AddCash(100) and leaving Home
        // while its icons fly.
        cash.AddCash(100);
        StandInEngine.Run(0.2f);
        pool.SetActive(false);   // Home left with icons still flying
        Assert.Equal(1100, User.cash);
    }

    [Fact]
    public void TheUsersTurnBannerCountsItsTurnsAndShowsLastTurnOnTheLastOne()
    {
        TestWorld.Fresh();
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        RemotePlayer rival = new GameObject("Rival").AddComponent<RemotePlayer>();
        gm.enabled = rival.enabled = false;   // only read here: not listening to the turns
        TurnChange banner = new GameObject("TurnChange").AddComponent<TurnChange>();
        banner.go = new GameObject("Banner");
        banner.turnText = banner.go.AddComponent<TextMeshProUGUI>();
        bool lastTurnSound = false;
        GameEventManager.LastTurnEventHandler sound = () => lastTurnSound = true;
        GameEventManager.LastTurn += sound;
        gm.maxTurns = 7;

        gm.userTurnsLeft = 2;
        GameEventManager.EndTurnEvent(rival, 12);
        // The assertion pairs maxTurns 7 and userTurnsLeft 2 with turn 6, and LastTurn has not
        // fired yet.
        Assert.Equal("YOUR TURN 6", banner.turnText.text);
        Assert.False(lastTurnSound);
        gm.userTurnsLeft = 1;
        GameEventManager.EndTurnEvent(rival, 14);
        // The handler is removed before the asserts so a failure leaves no subscriber on the
        // static event.
        GameEventManager.LastTurn -= sound;
        Assert.Equal("LAST TURN", banner.turnText.text);
        Assert.True(lastTurnSound && banner.go.activeSelf);
    }
}

/*
 * Drives the Lineup section end to end. Each scenario starts a GameServer from a temp state file,
 * edits the registered player's stored data between two starts, runs scripted presses and shows
 * through a HostRun, and checks the printed lines with Index or InOrder. The rule tests skip the
 * host: they build a CollectionManager and LineUpManager directly from generated card JSON. They
 * catch outgoing request URLs through ServicesEventManager to see which calls the lineup code
 * makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static HostRun;

/// <summary>
/// The Lineup section of Home through the host and the server stand-in, and the lineup rules:
/// only 8 players + 4 skills are stored, an upgrade needs the copies and the cash, the sort orders.
/// </summary>
public class LineupTests
{
    /// <summary>
    /// A registered device past the tutorial, whose stored player edit changes (cards owned, copies, cash) as
    /// earlier sessions would have left it: the server keeps its state in a file across two starts.
    /// </summary>
    static HostRun Player(Action<JsonNode> edit, out GameServer server, bool lineupTutorialDone = true)
    {
        string file = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + ".json");
        server = GameServer.Start(0, file);
        var form = new StringContent("deviceuid=d1&alta_usuario=1&tipo_login=1&idioma=en", Encoding.UTF8, "application/x-www-form-urlencoded");
        // Registers device d1 so the server stores a player for it. EnsureSuccessStatusCode throws
        // if registration fails.
        new HttpClient().PostAsync(server.Url + "services/Users/register", form).Result.EnsureSuccessStatusCode();
        // The server is stopped before the file is read so the registered player is in it. The
        // edit is applied to that stored state, and the server restarts from the same file.
        server.Stop();
        JsonNode state = JsonNode.Parse(File.ReadAllText(file));
        // The registered player is stored under key "1". The edit changes that node in place
        // before the whole state is written back.
        edit(state["Players"]["1"]);
        File.WriteAllText(file, state.ToJsonString());
        server = GameServer.Start(0, file);
        HostRun run = new HostRun(server, "d1");
        // These prefs are set on the host before its first run. Leaving lineup_tutorial_done unset
        // is what lets the lineup tutorial play.
        run.SetPref("tutorial_started", 1);
        if (lineupTutorialDone) run.SetPref("lineup_tutorial_done", 1);
        return run;
    }

    static void InOrder(string output, params string[] lines)
    {
        // Each search starts where the previous match ended, so the lines must appear in the given
        // order. A line found only earlier counts as missing. The failure message gives the
        // position searched from and the whole output.
        int at = 0;
        foreach (string line in lines)
        {
            int i = output.IndexOf(line, at);
            Assert.True(i >= 0, "missing after " + at + ": " + line + "\n" + output);
            at = i + line.Length;
        }
    }

    [Fact]
    public void UsingANewCardForALinedUpOneIsStoredOnLeavingAndTheNextLaunchShowsIt()
    {
        HostRun player = Player(p => p["Cards"]["9"]["Owned"] = true, out GameServer server);
        // Card 9 is the one owned card not lined up, so it is the card in UnlockedGrid. Pressing a
        // LineupGrid card after Use swaps it in, and leaving for Home is when the lineup is
        // stored.
        string first = player.Run("wait 5", "press LineupButton", "press UnlockedGrid/LineupCard(Clone)", "press UseButton",
            "press LineupGrid/LineupCard(Clone)", "show CollectionManager.lineupCards.Keys", "press HomeButton", "wait 1");
        // The second run is a new launch against the same server, so what it shows comes from the
        // stored lineup.
        string next = player.Run("wait 5", "show CollectionManager.lineupCards.Keys", "show CollectionManager.lineupMagicCards.Keys",
            "press LineupButton", "show LineUpManager.unlockedGrid.transform.childCount");
        server.Stop();
        Index(first, "lineupCards.Keys = [9, 2, 3, 4, 5, 6, 7, 8]");   // the first card of its grid
        // After the relaunch the keys come back in ascending order. Card 1, now out of the lineup,
        // is the only card in UnlockedGrid.
        Index(next, "lineupCards.Keys = [2, 3, 4, 5, 6, 7, 8, 9]");
        Index(next, "lineupMagicCards.Keys = [101, 102, 103, 104]");
        Index(next, "unlockedGrid.transform.childCount = 1");
        Assert.DoesNotContain("\nException:", first + next);
    }

    [Fact]
    public void UpgradingSpendsCopiesAndCashShowsTheNextLevelAndWithoutCashOffersTheShop()
    {
        HostRun player = Player(p =>
        {
            p["Cards"]["9"]["Owned"] = true;   // Andre Silva, rare: 2 copies and 50 cash to level 2, 4 and 150 to level 3
            p["Cards"]["9"]["Copies"] = 6;
            p["Cash"] = 100;
        }, out GameServer server);
        // Trace: 100 - 50 leaves 50 cash, and 6 - 2 leaves 4 copies, exactly the 4 the next level
        // asks for. The 150 cash it also asks for is not there, so the popup's improve opens the
        // not-enough-cash popup and spends nothing.
        string output = player.Run("wait 5", "press LineupButton", "press UnlockedGrid/LineupCard(Clone)", "press ImproveButton", "wait 3",
            "show User.cash", "show User.experience", "show PlayerLevelUpAnimation.level.text", "show PlayerLevelUpAnimation.attack.text",
            "show PlayerLevelUpAnimation.amountText.text", "press PlayerLevelUpContinueButton", "wait 1",
            "show PlayerLevelUpListener.holder.gameObject.activeSelf", "press UnlockedGrid/LineupCard(Clone)", "press InfoButton",
            "show LineupPlayerPopUp.titlePanel.text", "show LineupPlayerPopUp.repeated.text", "press PopUpImproveButton",
            "show LineUpManager.notEnoughCashPopUp.activeSelf", "show User.cash", "press GoShopButton", "show SectionManager.currentSection.name");
        server.Stop();
        InOrder(output, "User.cash = 50", "User.experience = 6", "level.text = Level 2", "attack.text = 4", "amountText.text = 0 / 2",
            "activeSelf = False", "titlePanel.text = Andre Silva - Level 2", "repeated.text = 4/4",
            "notEnoughCashPopUp.activeSelf = True", "User.cash = 50", "currentSection.name = Shop");
    }

    [Fact]
    public void CardsReceivedWhileAnotherSectionIsShownStandOnceInTheLineupGrids()
    {
        HostRun player = Player(p => { }, out GameServer server);
        // OpenBox is called while Home is shown, so the new cards arrive after the lineup grids
        // were first built. Reopening the lineup must not add them a second time.
        string output = player.Run("wait 5", "press LineupButton", "press HomeButton", "call FreeBoxController.OpenBox", "wait 3",
            "press LineupButton", "show LineUpManager.lineupGrid.transform.childCount", "show LineUpManager.lineupMagicGrid.transform.childCount",
            "show LineUpManager.unlockedGrid.transform.childCount", "show LineUpManager.lockedGrid.transform.childCount");
        server.Stop();
        Index(output, "lineupGrid.transform.childCount = 8\n");
        Index(output, "lineupMagicGrid.transform.childCount = 4\n");
        int others = 0;   // the 28 cards of the catalogue less the 12 lined up
        foreach (string grid in new[] { "Manager.unlockedGrid", "Manager.lockedGrid" })
            others += int.Parse(System.Text.RegularExpressions.Regex.Match(output, grid + "\\.transform\\.childCount = (\\d+)").Groups[1].Value);
        Assert.Equal(28 - 12, others);
    }

    [Fact]
    public void CardInfoShowsTheNextLevelAndTheCarouselMovesThroughTheLevels()
    {
        HostRun player = Player(p => { }, out GameServer server);
        // The first card of the skill grid is used throughout. The carousel opens at the card's
        // level, with its left button hidden there.
        string output = player.Run("wait 5", "press LineupButton", "press LineupMagicGrid/LineupCard(Clone)", "press InfoButton",
            "show LineupPlayerPopUp.titlePanel.text", "show ProgressionExistingSkill.newNumberText.text", "press ProgressionButton", "wait 1",
            "show ProgressionCarousel.levelText.text", "show ProgressionCarousel.leftButton.activeSelf", "press CarouselRightButton", "wait 1",
            "show ProgressionCarousel.levelText.text", "press CarouselLeftButton", "wait 1", "show ProgressionCarousel.levelText.text",
            "press CarouselCloseButton", "show ProgressionCarousel.holder.activeSelf", "press PopUpCloseButton",
            "show LineUpManager.playerInfoPopUp.gameObject.activeSelf", "press LineupMagicGrid/LineupCard(Clone)", "press InfoButton",
            "press PopUpUseButton", "drag HomeButton LineupButton", "show SectionManager.currentSection.name");
        server.Stop();
        InOrder(output, "titlePanel.text = Hard Tackle - Level 1", "newNumberText.text = +3", "levelText.text = LEVEL 1",
            "leftButton.activeSelf = False", "levelText.text = LEVEL 2", "levelText.text = LEVEL 1", "holder.activeSelf = False",
            "gameObject.activeSelf = False", "currentSection.name = Home");   // the popup's use button lets the sections swipe again
        Assert.DoesNotContain("\nException:", output);
    }

    [Fact]
    public void EachPressOfTheSortingButtonSortsByTheNextOrder()
    {
        HostRun player = Player(p => { }, out GameServer server);
        // The order is shown before any press and after each of four presses, so a full cycle
        // comes back to level.
        string output = player.Run("wait 5", "press LineupButton", "show LineUpManager.Order", "show SortingButton.text.text",
            "press SortingButton", "show LineUpManager.Order", "show SortingButton.text.text", "press SortingButton", "show LineUpManager.Order",
            "press SortingButton", "show LineUpManager.Order", "press SortingButton", "show LineUpManager.Order", "show SortingButton.text.text");
        server.Stop();
        InOrder(output, "Order = level", "text.text = Level", "Order = mana", "text.text = Mana", "Order = rarity", "Order = type",
            "Order = level", "text.text = Level");
    }

    [Fact]
    public void TheLineupTutorialGuidesTheFirstSwapOnceAndNeverAgain()
    {
        HostRun player = Player(p => p["Cards"]["9"]["Owned"] = true, out GameServer server, false);
        // Sequence ids are read after each step of the guided swap. Leaving and reopening the
        // lineup in the same run must not restart the tutorial.
        string first = player.Run("wait 5", "press LineupButton", "wait 1", "show LineupTutorialManager.isTutorialInProgress",
            "press UnlockedGrid/LineupCard(Clone)", "show LineupTutorialManager.currentSequenceId", "press UseButton",
            "show LineupTutorialManager.currentSequenceId", "press LineupGrid/LineupCard(Clone)", "show LineupTutorialManager.isTutorialInProgress",
            "press HomeButton", "press LineupButton", "show LineupTutorialManager.isTutorialInProgress");
        string next = player.Run("wait 5", "press LineupButton", "show LineUpManager.unlockedGrid.transform.childCount",
            "show LineupTutorialManager.isTutorialInProgress");
        server.Stop();
        InOrder(first, "isTutorialInProgress = True", "currentSequenceId = 1", "currentSequenceId = 2", "Total sequences played: 3",
            "isTutorialInProgress = False", "isTutorialInProgress = False");
        InOrder(next, "childCount = 1", "isTutorialInProgress = False");   // a card not lined up again, and no tutorial
    }

    // ------------------------------------------------------------------ rules

    /// <summary>
    /// The collection of these cards {id (magic from 101), mana, rarity, level, lined up 0/1, copies}, each
    /// needing 2 copies and 50 cash to level up, and a LineUpManager with each card in its grid.
    /// </summary>
    static LineUpManager Lineup(params int[][] cards)
    {
        TestWorld.Fresh();
        Services.userTicket = "ticket";
        // Requests go under this URL. The tests only record them as they start, through
        // ServicesEventManager, and never look at replies.
        Services.urlService = "http://127.0.0.1:1/services/";
        new GameObject("Services").AddComponent<LineupServices>();
        CollectionManager cm = new GameObject("CollectionManager").AddComponent<CollectionManager>();
        // Builds the JSON for one kind of card. Magic cards are those with id above 100 and use
        // id_card as their key; player cards use id and get attack and defense of 1. The array
        // fields map to keys in order, so {2, 1, 1, 1, 0, 1} is card 2, mana 1, rarity 1, level 1,
        // not lined up, contador 1.
        Func<bool, string> nodes = magic => "[" + string.Join(",", cards.Where(c => c[0] > 100 == magic).Select(c =>
            "{\"" + (magic ? "id_card" : "id") + "\":" + c[0] + ",\"mana\":" + c[1] + ",\"rarity\":" + c[2] + ",\"level\":" + c[3] +
            ",\"status\":" + c[4] + ",\"contador\":" + c[5] + (magic ? "" : ",\"attack\":1,\"defense\":1") +
            ",\"owned\":1,\"upgradeCost\":50,\"upgradeCardsReq\":2,\"upgradeExp\":6,\"unlock_level\":9}")) + "]";
        cm.PlayerCards(JSON.Parse(nodes(false)));
        cm.MagicCards(JSON.Parse(nodes(true)));
        LineUpManager lm = new GameObject("LineUpManager").AddComponent<LineUpManager>();
        lm.lineupGrid = new GameObject("LineupGrid");
        lm.lineupMagicGrid = new GameObject("LineupMagicGrid");
        lm.unlockedGrid = new GameObject("UnlockedGrid");
        lm.popUpBlackBg = new GameObject("Bg");
        lm.notEnoughCashPopUp = new GameObject("NotEnoughCash");
        lm.notEnoughCashPopUp.SetActive(false);
        lm.playerInfoPopUp = new GameObject("PopUp").AddComponent<LineupPlayerPopUp>();
        // Each card gets a LineupCard with its own button objects and is parented by its data.
        // Cards not lined up go to UnlockedGrid, lined-up players to LineupGrid, and lined-up
        // skills to LineupMagicGrid, in the collection's order.
        foreach (CardData cd in cm.collectionCards.Values.Concat(cm.collectionMagicCards.Values))
        {
            LineupCard card = new GameObject("Card" + cd.id).AddComponent<LineupCard>();
            card.cd = cd;
            card.panelButtons = new GameObject("Panel");
            card.useButton = new GameObject("Use");
            card.improveButton = new GameObject("Improve");
            card.transform.SetParent((!cd.linedUp ? lm.unlockedGrid : cd.isPlayer ? lm.lineupGrid : lm.lineupMagicGrid).transform);
        }
        return lm;
    }

    static List<string> Requests()
    {
        var sent = new List<string>();
        // Strips everything up to and including "services/" (9 characters), so
        // ".../services/Coleccion/storeLineups" is recorded as "Coleccion/storeLineups".
        ServicesEventManager.ServiceRequestDidStart += url => sent.Add(url.Substring(url.IndexOf("services/") + 9));
        return sent;
    }

    [Fact]
    public void OnlyALineupOfEightPlayersAndFourSkillsIsStored()
    {
        // Eight players with ids 1 to 8 and skills 101 to 104, each with mana 1, rarity 1, level
        // 1, lined up and no copies.
        int[][] cards = Enumerable.Range(1, 8).Concat(Enumerable.Range(101, 4)).Select(id => new[] { id, 1, 1, 1, 1, 0 }).ToArray();
        Lineup(cards);
        CollectionManager cm = UnityEngine.Object.FindObjectOfType<CollectionManager>();
        LineupServices services = UnityEngine.Object.FindObjectOfType<LineupServices>();
        List<string> sent = Requests();

        // The full lineup is sent. With player 8 removed only 7 players remain, and with 8 back
        // but skill 104 removed only 3 skills remain, so neither later call sends anything.
        services.StoreLineup();
        cm.lineupCards.Remove(8);
        services.StoreLineup();
        cm.lineupCards[8] = cm.GetPlayerById(8);
        cm.lineupMagicCards.Remove(104);
        services.StoreLineup();

        Assert.Equal(new[] { "Coleccion/storeLineups" }, sent);
    }

    [Fact]
    public void AnUpgradeIsOfferedOnlyWithTheCopiesAndAskedOnlyWithTheCash()
    {
        // Card 1 has 2 copies, the number the helper makes every upgrade need, and card 2 has one.
        // Both go to UnlockedGrid in that order, so child 0 is card 1.
        LineUpManager lm = Lineup(new[] { 1, 1, 1, 1, 0, 2 }, new[] { 2, 1, 1, 1, 0, 1 });
        LineupCard enough = lm.unlockedGrid.transform.GetChild(0).GetComponent<LineupCard>();
        LineupCard few = lm.unlockedGrid.transform.GetChild(1).GetComponent<LineupCard>();
        List<string> sent = Requests();

        lm.activeButtons(few);
        Assert.False(few.improveButton.activeSelf);
        lm.activeButtons(enough);
        Assert.True(enough.improveButton.activeSelf);

        // With cash one short of the cost of 50, the popup opens and no request starts. At exactly
        // 50 the upgrade request is sent and the popup stays closed.
        User.cash = 49;
        LineUpEventManager.ImproveCardEvent(enough);
        Assert.True(lm.notEnoughCashPopUp.activeSelf);
        Assert.Empty(sent);
        lm.ClosePopUpResources();
        User.cash = 50;
        LineUpEventManager.ImproveCardEvent(enough);
        Assert.False(lm.notEnoughCashPopUp.activeSelf);
        Assert.Equal(new[] { "Coleccion/upgradeCard" }, sent);
    }

    [Fact]
    public void TheCollectionSortsByLevelManaRarityAndType()
    {
        // Not lined up: players 1 (level 3, mana 4, common), 2 (level 1, mana 2, epic), 3 (level 1, mana 3, legendary)
        // and the skill 101 (level 2, mana 1, rare).
        LineUpManager lm = Lineup(new[] { 1, 4, 1, 3, 0, 0 }, new[] { 2, 2, 3, 1, 0, 0 }, new[] { 3, 3, 4, 1, 0, 0 }, new[] { 101, 1, 2, 2, 0, 0 });
        // Applies each order to the cards in UnlockedGrid, then reads their ids in child order.
        Func<string, string> sorted = order =>
        {
            LineUpEventManager.SortCardEvent(order);
            return string.Join(",", lm.unlockedGrid.GetComponentsInChildren<LineupCard>().Select(c => c.cd.id));
        };

        Assert.Equal("1,101,2,3", sorted("level"));   // higher level first, then less mana
        Assert.Equal("101,2,3,1", sorted("mana"));
        Assert.Equal("3,2,101,1", sorted("rarity"));  // rarer first
        Assert.Equal("2,3,1,101", sorted("type"));    // players, then skills, each by mana
    }
}

/*
 * Runs the Club section end to end: each test starts a fresh GameServer, gives each player a host
 * process, and drives it with HostRun.Send scripts of "call", "type", "press", "show", "wait" and
 * "scene" commands, then asserts on the "name = value" lines that the "show" commands print.
 * Player, Create and Join are the shared steps: a player reaches Home, the first player founds
 * "Alpha Club", and the second finds it by search and joins. Steps alternate between hosts in a
 * fixed order, because a change made on one host shows on the other only after the other has
 * waited through a poll. Each test ends by quitting its hosts and stopping its server.
 */
using System;
using System.Diagnostics;
using GameServerStandIn;
using Xunit;

/// <summary>
/// The Club section of Home, two players being two hosts (alice, bob) that run side by
/// side against one server and act in turn; what one does reaches the other on its next poll ("wait 6").
/// </summary>
public class ClubTests
{
    /// <summary>A new player at Home: a first launch registers the device, the next one stays open for Send.</summary>
    static Process Player(HostRun device)
    {
        // The first launch runs to its end, and the pref is written only after it, so the host
        // that stays open starts with tutorial_started = 1 stored for this device.
        device.Run("wait 5");
        device.SetPref("tutorial_started", 1);
        Process host = device.Open();
        // Gives the open host five seconds before the caller sends its own commands.
        HostRun.Send(host, "wait 5");
        return host;
    }

    /// <summary>
    /// For tests that need only the process; the donation test calls the other overload so it keeps
    /// the HostRun and can read the device's prefs.
    /// </summary>
    static Process Player(GameServer server, string device) { return Player(new HostRun(server, device)); }

    /// <summary>
    /// Always founds "Alpha Club". With open true, the club type stays at its first option, which
    /// the first test reads back as "Open". With open false, one NextType call switches it, and
    /// Join then only sends a request. The output of the whole script is returned.
    /// </summary>
    static string Create(Process captain, bool open)
    {
        return HostRun.Send(captain, "call SectionManager.LoadSection Club", "type ClanCreateManager.clanNameInput Alpha Club",
            open ? "" : "call ClanCreateManager.NextType", "call ClanCreateManager.CreateClanButton", "wait 1");
    }

    /// <summary>Finds the club by name and joins it (asks to, when it is closed).</summary>
    static string Join(Process member)
    {
        // The lower-case "alpha" must still find "Alpha Club". The field name searchImputField is
        // spelled as the code spells it.
        return HostRun.Send(member, "call SectionManager.LoadSection Club", "call ChatManager.OpenSearchSection",
            "type ClanSearchManager.searchImputField alpha", "call ClanSearchManager.Search", "wait 1", "call ClanSearchResultElement.JoinButton", "wait 1");
    }

    static void Quit(params Process[] hosts)
    {
        // HostRun.Quit returns what the host printed, so any exception logged during the whole run
        // fails the test.
        foreach (Process host in hosts) Assert.DoesNotContain("Exception:", HostRun.Quit(host));
    }

    [Fact]
    public void CreateAClubForItsPriceAfterANameTooShortIsRefused()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "alice");
        // "Al" has two characters, one under the minimum, so the creation is refused and the
        // starting cash of 1000 stays unchanged.
        string output = HostRun.Send(alice, "call SectionManager.LoadSection Club", "type ClanCreateManager.clanNameInput Al",
            "call ClanCreateManager.CreateClanButton", "show UIOverlayPRINOTRA.message.text", "show User.cash");
        Assert.Contains("UIOverlayPRINOTRA.message.text = Name should at least contain 3 characters", output);
        Assert.Contains("User.cash = 1000", output);
        // Description and stars are set before Create, whose LoadSection call must keep them. One
        // IncreaseStars call gives the 100 needed stars checked below.
        HostRun.Send(alice, "type ClanCreateManager.clanDescInput Friends only", "call ClanCreateManager.IncreaseStars");
        output = Create(alice, true) + HostRun.Send(alice, "show User.cash", "show ClubConnectionManager.clanData.name", "show ChatManager.chatSection.activeSelf",
            "call ChatManager.OpenClubInfoButton", "wait 1", "show ClanInfoPopUp.clubDescription.text", "show ClanInfoPopUp.neededStars.text", "show ClanInfoPopUp.clubType.text");
        // The creation costs 500: 1000 before, 500 after.
        Assert.Contains("User.cash = 500", output);
        Assert.Contains("clanData.name = Alpha Club", output);
        Assert.Contains("chatSection.activeSelf = True", output);
        Assert.Contains("clubDescription.text = Friends only", output);
        Assert.Contains("neededStars.text = 100", output);
        Assert.Contains("clubType.text = Open", output);
        Quit(alice);
        server.Stop();
    }

    [Fact]
    public void SearchTheClubsByNameAndJoinAnOpenOne()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "alice"), bob = Player(server, "bob");
        Create(alice, true);
        // Opening the search lists every club before any search, so the element shows Alpha Club;
        // "beta" then matches no club and empties the list.
        string output = HostRun.Send(bob, "call SectionManager.LoadSection Club", "call ChatManager.OpenSearchSection", "wait 1",
            "show ClanSearchResultElement.clanName.text", "type ClanSearchManager.searchImputField beta", "call ClanSearchManager.Search", "wait 1",
            "show ClanSearchManager.elementList.Count");
        Assert.Contains("ClanSearchResultElement.clanName.text = Alpha Club", output);   // the full list
        Assert.Contains("elementList.Count = 0", output);
        output = Join(bob) + HostRun.Send(bob, "show ClubConnectionManager.clanData.name", "show ChatManager.chatSection.activeSelf");
        Assert.Contains("clanData.name = Alpha Club", output);
        Assert.Contains("chatSection.activeSelf = True", output);
        Quit(alice, bob);
        server.Stop();
    }

    [Fact]
    public void TheCaptainRejectsThenAcceptsARequestToJoinAClosedClub()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "alice"), bob = Player(server, "bob");
        Create(alice, false);
        // The club is closed, so joining only sends a request, confirmed by the REQUEST SENT
        // overlay, which bob then closes.
        Assert.Contains("UIOverlayPRINOTRA.title.text = REQUEST SENT", Join(bob) + HostRun.Send(bob, "show UIOverlayPRINOTRA.title.text", "call UIOverlayPRINOTRA.Close"));
        // alice waits six seconds so her poll brings bob's request, then rejects it.
        string output = HostRun.Send(alice, "wait 6", "show ChatJoinRequestScript.userName.text", "call ChatJoinRequestScript.RejectRequest", "wait 1",
            "show ChatManager.elementList");
        Assert.Contains("ChatJoinRequestScript.userName.text = PLAYER 2", output);
        // After the rejection, no request element is left in the chat list as printed.
        Assert.DoesNotContain("ChatJoinRequestScript)", output);
        // bob asks a second time, and this request is accepted.
        Join(bob);
        HostRun.Send(bob, "call UIOverlayPRINOTRA.Close");
        HostRun.Send(alice, "wait 6", "call ChatJoinRequestScript.AcceptRequest", "wait 1");
        // Right after the acceptance, bob still has no club; his next poll brings the message and
        // the club data.
        output = HostRun.Send(bob, "show ClubConnectionManager.clanData", "wait 6", "show UIOverlayPRINOTRA.message.text", "show ClubConnectionManager.clanData.name");
        Assert.Contains("ClubConnectionManager.clanData = null", output);
        Assert.Contains("UIOverlayPRINOTRA.message.text = You have joined a club!", output);
        Assert.Contains("clanData.name = Alpha Club", output);
        Quit(alice, bob);
        server.Stop();
    }

    [Fact]
    public void ATextSentByOneMemberAppearsInTheOthersChatAfterThePollingInterval()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "alice"), bob = Player(server, "bob");
        Create(alice, true);
        Join(bob);
        HostRun.Send(bob, "call ChatManager.setInputPanel true", "type ChatInput hello from bob", "call ChatManager.SendText ChatInput", "wait 1");
        // Read before alice's next poll, and again after six seconds of waiting, to show that the
        // text arrives only through the poll.
        string before = HostRun.Send(alice, "show ChatManager.elementList");
        string after = HostRun.Send(alice, "wait 6", "show ChatManager.elementList", "show ChatTextScript.content.text");
        Assert.DoesNotContain("ChatTextScript", before);
        Assert.Contains("ChatTextScript.content.text = hello from bob", after);
        Quit(alice, bob);
        server.Stop();
    }

    [Fact]
    public void AMemberDonatesTheRequestedCardForCashAndExperience()
    {
        GameServer server = HostRun.NewServer();
        // Kept so the test can read alice's players_shop pref below.
        HostRun aliceDevice = new HostRun(server, "alice");
        Process alice = Player(aliceDevice), bob = Player(server, "bob");
        Create(alice, true);
        Join(bob);
        // bob asks for a card of his starting lineup (the ask-card popup lists them in this order) that alice
        // buys in her shop.
        int[] asked = { 101, 102, 103, 104, 1, 2, 3, 4, 5, 6, 7, 8 };
        // The pref is a comma-separated list of card ids ending in a comma, which is trimmed
        // before splitting. tile is the first shop slot whose id bob can ask for, and card is that
        // id's position in asked. Example: for "5,200,101," the tile is 0 and the id is 5, at
        // position 6 in asked.
        string[] shop = aliceDevice.Pref("players_shop").TrimEnd(',').Split(',');
        int tile = Array.FindIndex(shop, id => Array.IndexOf(asked, int.Parse(id)) >= 0);
        int card = Array.IndexOf(asked, int.Parse(shop[tile]));
        // alice buys that card so she holds one to donate, then returns to the Club section.
        HostRun.Send(alice, "call SectionManager.LoadSection Shop", "press CardTile" + tile, "call ShopManager.BuyProduct", "wait 1",
            "call SectionManager.LoadSection Club");
        HostRun.Send(bob, "call ChatManager.openAskCardsPopup", "wait 1", "call ChatCard[" + card + "].wantButtonEvent", "wait 1");
        // After a poll brings bob's request, the first "show User.cash" is printed before the
        // donation and the second after it.
        string output = HostRun.Send(alice, "wait 6", "show ChatCardScript.donateButton.interactable", "show User.cash", "show User.experience",
            "call ChatCardScript.DonateCard", "wait 3", "show User.cash", "show User.experience", "show ChatCardScript.levelBarValue.text");
        Assert.Contains("donateButton.interactable = True", output);
        // The first match of "User.cash = " is the cash before donating. Example: 1000 before
        // becomes 1020 for the card at position 3 and 1005 for any other.
        int cash = int.Parse(output.Split("User.cash = ")[1].Split('\n')[0]);
        Assert.Contains("User.cash = " + (cash + (card == 3 ? 20 : 5)), output);   // donate_cash of a common (rare) card
        Assert.Contains("User.experience = " + (card == 3 ? 2 : 1), output);
        Assert.Contains("levelBarValue.text = 1 / " + (card == 3 ? 4 : 10), output);
        // bob's next poll delivers the donated card as one received card.
        output = HostRun.Send(bob, "wait 6", "show ReceivedCardsOverlay.cardAmount.text", "show ReceivedCardsOverlay.card.cd.repeatedCount",
            "show ChatCardScript.levelBarValue.text");
        Assert.Contains("cardAmount.text = x1 cards from:", output);
        Assert.Contains("card.cd.repeatedCount = 1", output);
        Assert.Contains("levelBarValue.text = 1 / ", output);
        Quit(alice, bob);
        server.Stop();
    }

    [Fact]
    public void AMemberLeavesThenComesBackAndTheCaptainKicksHimOut()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "alice"), bob = Player(server, "bob");
        Create(alice, true);
        Join(bob);
        // Leaving clears bob's club and shows the create section.
        string output = HostRun.Send(bob, "call ChatManager.OpenClubInfoButton", "wait 1", "call ClanInfoPopUp.LeaveClubButton", "call UIOverlayPRINOTRA.Close",
            "wait 1", "show ClubConnectionManager.clanData", "show ChatManager.createSection.activeSelf");
        Assert.Contains("clanData = null", output);
        Assert.Contains("createSection.activeSelf = True", output);
        // alice sees the leave message only after her poll.
        Assert.Contains("ChatLeaveScript.messageLabel.text = PLAYER 2 HAS LEFT THE CLUB", HostRun.Send(alice, "wait 6", "show ChatLeaveScript.messageLabel.text"));
        Join(bob);
        // alice is the captain and row 0 is herself, so her own row shows no kick button. Kicking
        // row 1 (bob) leaves one member.
        output = HostRun.Send(alice, "call ChatManager.OpenClubInfoButton", "wait 1", "show ClanInfoPopUp.isCaptain", "show ClanInfoPopUpElement[0].rank.text",
            "show ClanInfoPopUpElement[1].userName.text", "call ClanInfoPopUpElement[0].ShowKickMember", "show ClanInfoPopUpElement[0].kickButtonParent.activeSelf",
            "call ClanInfoPopUpElement[1].ShowKickMember", "call ClanInfoPopUpElement[1].KickButton", "call UIOverlayPRINOTRA.Close", "wait 1", "show ClanInfoPopUp.elementList.Count");
        Assert.Contains("isCaptain = True", output);
        Assert.Contains("ClanInfoPopUpElement[0].rank.text = Captain", output);
        Assert.Contains("ClanInfoPopUpElement[1].userName.text = Player 2", output);
        Assert.Contains("kickButtonParent.activeSelf = False", output);   // not on herself
        Assert.Contains("elementList.Count = 1", output);
        // bob still shows the club until his next poll, which brings the kick message and clears
        // his club.
        output = HostRun.Send(bob, "show ClubConnectionManager.clanData.name", "wait 6", "show UIOverlayPRINOTRA.message.text", "show ClubConnectionManager.clanData");
        Assert.Contains("clanData.name = Alpha Club", output);
        Assert.Contains("UIOverlayPRINOTRA.message.text = You have been kicked from your previous club.", output);
        Assert.Contains("clanData = null", output);
        Quit(alice, bob);
        server.Stop();
    }

    [Fact]
    public void TheClubEventAndTheClubBoxOpen()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "alice");
        Create(alice, true);
        // The event's countdown runs on across a card request, which restarts only the request's own timer.
        string timer = HostRun.Send(alice, "show ChatManager.eventTimer.text", "wait 120", "call ChatManager.openAskCardsPopup", "wait 1",
            "call ChatCard[0].wantButtonEvent", "wait 1", "show ChatManager.eventTimer.text");
        Assert.Matches("eventTimer.text = 6d 23h 59min \n(.*\n)*ChatManager.eventTimer.text = 6d 23h 57min \n", timer);
        string output = HostRun.Send(alice, "call ChatManager.OpenClubEventButton", "wait 1", "show ClanEventPopUp.titleText.text",
            "show ClanEventPopUpElement.userName.text", "call ClanEventPopUp.ClosePopUp", "call ChatManager.OpenClubBoxButton", "wait 1",
            "show ClanBoxPopUp.elementList.Count", "show ClanBoxPopUp.barGoals.text");
        Assert.Contains("ClanEventPopUp.titleText.text = Goal Rush", output);
        Assert.Contains("ClanEventPopUpElement.userName.text = Player 1", output);
        Assert.Contains("ClanBoxPopUp.elementList.Count = 3", output);   // the box data the code holds (ClubServices.GetClanBoxInfoCB)
        Assert.Contains("ClanBoxPopUp.barGoals.text = 13/30", output);
        Quit(alice);
        server.Stop();
    }

    [Fact]
    public void AMemberWatchesTheSharedReplayOfAMatchToTheSameEndThenGoesHome()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "alice"), bob = Player(server, "bob");
        Create(alice, true);
        Join(bob);
        // alice plays the bot for a while, gives up, and shares the match.
        string[] end = { "show GameManager.turnNumber", "show GameManager.userKeeper.hp", "show FinalScreenManager.scoreText.text", "show FinalScreenManager.infoText.text" };
        // alice plays the bot for 200 seconds after the mulligan, then surrenders.
        HostRun.Send(alice, "call HomeManager.LoadGame", "wait 10", "call MulliganManager.MulliganEnd", "wait 200", "press OptionsButton", "press SurrenderButton", "wait 3");
        // The end state of the live match, which the replay must reach exactly.
        string match = HostRun.Send(alice, end);
        HostRun.Send(alice, "press HomeButton", "wait 5", "call SectionManager.LoadSection Club", "call ChatManager.SendReplayMessage", "wait 1");
        // After five seconds, bob is in the ReplayPlayer scene but the result text is still empty.
        string output = HostRun.Send(bob, "wait 6", "call ChatReplayScript.ViewReplay", "wait 5", "scene", "show FinalScreenManager.infoText.text");
        Assert.Contains("scene ReplayPlayer", output);
        Assert.Contains("infoText.text = \n", output);   // not at the end yet: the match took minutes of game time
        // Fast forward with 60 seconds of waiting takes the replay to the end of the match.
        HostRun.Send(bob, "call ReplayManager.ActivateFastForward", "wait 60");
        Assert.Matches("infoText.text = .*(?i:lose)", match);
        // Every line must match alice's: turn number, keeper hp, score and result text.
        Assert.Equal(match, HostRun.Send(bob, end));
        Assert.Contains("scene Home", HostRun.Send(bob, "press HomeButton", "wait 5", "scene"));
        HostRun.Quit(alice);
        Quit(bob);
        server.Stop();
    }
}

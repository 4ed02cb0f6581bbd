using System.Net.Http;
using System.Text;
using GameServerStandIn;
using TMPro;
using UnityEngine;
using Xunit;
using static HostRun;

/// <summary>
/// The Home hub through the host and the server stand-in, and the club section's division rule.
/// A player is registered and has played through the server's own ops before the host starts.
/// </summary>
public class HomeHubTests
{
    [Fact]
    public void TheFooterAndSwipesMoveBetweenSectionsAndEscapeGoesHomeThenAsksToQuit()
    {
        GameServer server = HostRun.NewServer();
        // Footer loads pass through Lineup and Club to Division. From Home, dragging from
        // HomeButton to LineupButton lands on Shop, and Escape there returns Home. Dragging back
        // from LineupButton to HomeButton lands on Lineup. Of the last two Escapes, the first goes
        // Home and the second opens the quit overlay, whose Close then quits.
        string output = Player(server, "d1").Run("wait 3", "call SectionManager.LoadSection Lineup", "call SectionManager.LoadSection Club",
            "call SectionManager.LoadSection Division", "show SectionManager.currentSection.name", "call SectionManager.GoHome",
            "drag HomeButton LineupButton", "show SectionManager.currentSection.name", "call StandInEngine.PressKey Escape",
            "show SectionManager.currentSection.name", "drag LineupButton HomeButton", "show SectionManager.currentSection.name",
            "call StandInEngine.PressKey Escape", "call StandInEngine.PressKey Escape", "show UIOverlayPRINOTRA.title.text", "call UIOverlayPRINOTRA.Close");
        server.Stop();
        // Each (.*\n)* skips any lines in between, so the regex fixes only the order of the four
        // section names.
        Assert.Matches("currentSection.name = Division\n(.*\n)*.*currentSection.name = Shop\n(.*\n)*.*currentSection.name = Home\n"
            + "(.*\n)*.*currentSection.name = Lineup\n", output);
        Index(output, "title.text = Quit ");
        Index(output, "Application.Quit");
    }

    [Fact]
    public void TheClubSectionIsRefusedToAPlayerBelowTheConfiguredDivision()
    {
        // Built without a host: the info popup prefab is registered at the overlay path with a
        // canvas present, and currentSection starts null.
        TestWorld.Fresh();
        GameObject popUp = new GameObject("InfoPopUp");
        UIOverlayPRINOTRA overlay = popUp.AddComponent<UIOverlayPRINOTRA>();
        overlay.title = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        overlay.message = new GameObject("Message").AddComponent<TextMeshProUGUI>();
        StandInEngine.RegisterPrefab("UI/Prefabs/Overlays/InfoPopUp", popUp);
        new GameObject("CanvasOverlay").AddComponent<Canvas>();
        GameObject club = new GameObject("Club");
        club.transform.SetParent(new GameObject("Sections").transform);
        SectionManager sections = new GameObject("Footer").AddComponent<SectionManager>();
        sections.chat = club.AddComponent<ChatSection>();
        SectionManager.currentSection = null;
        // Division 9 is below the configured 8, so LoadSection refuses the chat section and
        // currentSection stays null.
        Config.minDivisionClubs = 8;
        User.userDivision = 9;

        sections.LoadSection(sections.chat);
        Assert.Null(SectionManager.currentSection);
        // The refusal popup's title names the required division, 8.
        Assert.Equal("NECESITAS DIVISIÓN 8", Object.FindObjectOfType<UIOverlayPRINOTRA>().title.text);
    }

    [Fact]
    public void ArrivingHomeShowsTheServerMessageReconnectsOnceASecondAndRefreshesOnResume()
    {
        GameServer server = HostRun.NewServer();
        // The posted server message is the overlay shown on arrival; it is closed before the
        // connection checks.
        server.PostMessage("Cup weekend", "Double stars all weekend!");
        // Open keeps the host running and reading commands from Send, so server drops can happen
        // between batches.
        var host = Player(server, "d1").Open();
        // Send appends show Time.time and reads up to its answer, so first holds only this batch's
        // output.
        string first = HostRun.Send(host, "wait 3", "show UIOverlayPRINOTRA.message.text", "call UIOverlayPRINOTRA.Close", "wait 5");
        // The Photon server drops the player twice within a second: NetworkManager connects again only the first time.
        server.DropPhotonClients();
        HostRun.Send(host, "wait 0.03");
        // 300 ms of real time pass before the check, and the second drop below still falls within
        // the same second.
        System.Threading.Thread.Sleep(300);
        string again = HostRun.Send(host, "show PhotonNetwork.connectedAndReady");
        server.DropPhotonClients();
        // Pausing and then resuming the engine stands for the game returning to the foreground.
        string back = HostRun.Send(host, "wait 0.03", "show PhotonNetwork.connectedAndReady",
            "call StandInEngine.SetPaused true", "call StandInEngine.SetPaused false", "wait 1");
        HostRun.Quit(host);
        server.Stop();
        Index(first, "message.text = Double stars all weekend!");
        Index(again, "connectedAndReady = True");
        Index(back, "connectedAndReady = False");
        // Only text after the resume counts, so the Shop and Boxes answers found there were
        // fetched on resume, not on arrival.
        string resumed = back.Substring(Index(back, "SetPaused false"));
        Index(resumed, "last_response={\"status\":0,\"Shop\":");
        Index(resumed, "last_response={\"status\":0,\"Boxes\":");
    }

    [Fact]
    public void TheChosenGoalkeeperIsKeptForTheNextLaunch()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = Player(server, "d1");
        // The grid lists 5 keepers. Selecting item 2 deselects item 0 and makes keeper id 3 the
        // user's keeper.
        string output = player.Run("wait 3", "call KeeperSelectorManager.OpenSelector", "show KeeperSelectorManager.gridHolder.childCount",
            "show KeeperGridItem[2].keeperName.text", "call KeeperGridItem[2].SetSelected true", "show KeeperGridItem[0].selected",
            "call KeeperSelectorManager.Close", "show User.keeper.id");
        // A second Run on the same HostRun reuses its device and data folder, so this launch shows
        // what the first one kept.
        string next = player.Run("wait 3", "show User.keeper.id");
        server.Stop();
        Index(output, "gridHolder.childCount = 5");
        Index(output, "keeperName.text = Claudio Riva");
        Index(output, "KeeperGridItem[0].selected = False");
        Index(output, "User.keeper.id = 3");
        Index(next, "User.keeper.id = 3");
    }

    [Fact]
    public void ReadingTheNewsMarksThemReadAndALinkOpens()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = Player(server, "d1");
        // Badge number 2 counts the unread news. Opening the news hides the badge while item 1
        // still shows its new mark, and OpenLink opens its URL.
        string output = player.Run("wait 3", "show NewsButtonManager.number.text", "call NewsButtonManager.OpenNews",
            "show NewsElement[1].isNewImage.activeSelf", "show NewsButtonManager.badgeHolder.activeSelf", "call NewsElement[1].OpenLink");
        // On the next launch the badge stays hidden and item 1 has lost its new mark, so read
        // state outlives the session.
        string next = player.Run("wait 3", "show NewsButtonManager.badgeHolder.activeSelf", "call NewsButtonManager.OpenNews",
            "show NewsElement[1].isNewImage.activeSelf");
        server.Stop();
        Index(output, "number.text = 2");
        Index(output, "isNewImage.activeSelf = True");
        Index(output, "badgeHolder.activeSelf = False");
        Index(output, "OpenURL: https://news.example/clubs");
        Index(next, "badgeHolder.activeSelf = False");
        Index(next, "isNewImage.activeSelf = False");
    }

    [Fact]
    public void TheSeasonRankingListsThePlayersWithTheirPositionAndTheRankRewards()
    {
        GameServer server = HostRun.NewServer();
        // One win and a set name come before the launch. The ranking lists 9 players with this one
        // at position 9, the ninth element at index 8. The rank panel shows Bronze, the player's
        // box popup shows 8 cards, and rank element 2's box popup shows Gold.
        string output = Player(server, "d1", Win, "Users/setName name=Pele").Run("wait 3", "call SeasonUserRankingManager.GetDataAndOpen",
            "wait 1", "show SeasonUserRankingManager.membersHolder.transform.childCount", "show SeasonUserRankingManager.yourPositionText.text",
            "show SeasonUserRankingElement[8].userName.text", "show SeasonRankManager.yourPositionText.text", "call SeasonRankManager.Open",
            "call SeasonRankManager.OpenMyBoxRewardPopUp", "show SeasonRankManager.popUpBoxCardsAmount.text",
            "call SeasonRankElement[2].OpenBoxPopUp", "show SeasonRankManager.popUpBoxDivision.text", "call SeasonUserRankingManager.ClosePopUp",
            "show SeasonUserRankingManager.holder.activeSelf");
        server.Stop();
        Index(output, "childCount = 9");
        Index(output, "SeasonUserRankingManager.yourPositionText.text = 9");
        Index(output, "userName.text = Pele");
        Index(output, "SeasonRankManager.yourPositionText.text = Bronze");
        Index(output, "popUpBoxCardsAmount.text = x8");
        Index(output, "popUpBoxDivision.text = Gold");
        Index(output, "holder.activeSelf = False");
    }

    [Fact]
    public void TheSeasonEndRewardOpensItsBoxAndTheRewardsStay()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = Player(server, "d1", Win);
        // Moving the server clock a week on ends the season before the host starts, so the
        // season-end reward is waiting on arrival.
        server.AdvanceClock(7 * 24 * 3600);
        string output = player.Run("wait 3", "show SeasonEndRewardManager.holder.activeSelf", "show SeasonEndRewardManager.rankName.text",
            "show User.cash", "call SeasonEndRewardManager.OpenReward", "wait 2", "show SeasonEndRewardManager.holder.activeSelf", "show User.cash");
        string next = player.Run("wait 3", "show User.cash", "show SeasonEndRewardManager.holder.activeSelf");
        server.Stop();
        Index(output, "holder.activeSelf = True");
        Index(output, "rankName.text = Bronze");
        var cash = System.Text.RegularExpressions.Regex.Matches(output, @"User\.cash = (\d+)");
        // Opening the reward raises cash: the second User.cash value is larger than the first.
        Assert.True(int.Parse(cash[1].Groups[1].Value) > int.Parse(cash[0].Groups[1].Value));
        // Searching only after OpenReward skips the holder's True line printed on arrival.
        Index(output.Substring(Index(output, "OpenReward")), "holder.activeSelf = False");
        // cash[1].Value is the whole "User.cash = N" line after the reward, and the next launch
        // must print it unchanged.
        Index(next, cash[1].Value);
        Index(next, "holder.activeSelf = False");
    }

    [Fact]
    public void TheDivisionsShowTheirStadiumCardsAndRewards()
    {
        GameServer server = HostRun.NewServer();
        // Division 9 is current. MoveRight shows Division 8 with its stadium and 4 cards, and its
        // info popup lists 150 cash a day. After the footer drag and MoveLeft, the stadium shown
        // is Stadium_9's instance.
        string output = Player(server, "d1").Run("wait 3", "call SectionManager.LoadSection Division", "wait 1",
            "show DivisionObjectScript.stadiumDivision.text", "call DivisionSection.MoveRight", "wait 1",
            "show DivisionObjectScript.stadiumDivision.text", "show DivisionObjectScript.stadiumObject.name",
            "show DivisionObjectScript.cardParent.transform.childCount", "call DivisionSectionManager.openDivisionInfo", "wait 1",
            "show PopupDivisionScript.title.text", "show PopupDivisionScript.cashMaxValue.text", "call DivisionSectionManager.closePopUp",
            "drag HomeButton LineupButton", "wait 1", "show DivisionObjectScript.stadiumDivision.text", "call DivisionSection.MoveLeft",
            "wait 1", "show DivisionObjectScript.stadiumObject.name");
        server.Stop();
        Assert.Matches("stadiumDivision.text = Division 9 \\(Current\\)\n(.*\n)*.*stadiumDivision.text = Division 8\n", output);
        Index(output, "stadiumObject.name = Stadium_8(Clone)");
        Index(output, "cardParent.transform.childCount = 4");
        Index(output, "title.text = Division 8");
        Index(output, "cashMaxValue.text = 150 per day");
        // EndsWith on the trimmed output makes the Stadium_9 line the last thing printed.
        Assert.EndsWith("stadiumObject.name = Stadium_9(Clone)", output.TrimEnd());
    }

    [Fact]
    public void TheOfferWallCreditsFreeCoinsShownInTheRewardPopup()
    {
        GameServer server = HostRun.NewServer();
        // Opening the offer wall logs its placement and credits 20 coins, taking 100 to 120. The
        // credit is shown as x20 in the reward popup, which Close hides.
        string output = Player(server, "d1").Run("wait 3", "show HomeManager.freeCoinsButton.activeSelf", "call HomeManager.OpenOfferWall",
            "wait 1", "show User.coins", "show RewardOverlayManager.holder.activeSelf", "show RewardOverlayManager.amountText.text",
            "call RewardOverlayManager.Close", "show RewardOverlayManager.holder.activeSelf");
        server.Stop();
        Index(output, "freeCoinsButton.activeSelf = True");
        Index(output, "Tapjoy: showing offerwall_");
        Index(output, "User.coins = 120");
        // True must come before False: the popup shows first, then Close hides it.
        Assert.True(Index(output, "holder.activeSelf = True") < Index(output, "holder.activeSelf = False"));
        Index(output, "amountText.text = x20");
    }

    [Fact]
    public void PlayGamesSignsInOnArrivalThenShowsAchievementsAndTheLeaderboard()
    {
        GameServer server = HostRun.NewServer();
        // Sign-in happens on arrival: its log line appears, the login button hides and the
        // leaderboard button shows. The two calls then log the achievements screen and the stars
        // leaderboard.
        string output = Player(server, "d1").Run("wait 3", "show HomeManager.playServicesLoginBtn.activeSelf",
            "show HomeManager.leaderBoardBtn.activeSelf", "call HomeManager.LoadAchievements", "call HomeManager.LoadLeaderBoard");
        server.Stop();
        Index(output, "AUTH ON GOOGLE PLAY DONE: True");
        Index(output, "playServicesLoginBtn.activeSelf = False");
        Index(output, "leaderBoardBtn.activeSelf = True");
        Index(output, "Play Games: achievements screen");
        Index(output, "Play Games: leaderboard LEADERBOARD_ID_STARS");
    }

    [Fact]
    public void ARatingAsksUntilThePlayerGoesToTheStoreANegativeAnswerLeadsToSupport()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = Player(server, "d1");
        // A negative answer shows the negative panel and then its support link, and the next
        // OpenRatingIfProceeds asks again. A positive answer leads to the store, after which
        // asking stops.
        string output = player.Run("wait 3", "call RateManager.OpenRatingIfProceeds", "call RateManager.RateNegative",
            "show RateManager.negativeObject.activeSelf", "call RateManager.RateNegativeToZendesk", "call RateManager.OpenRatingIfProceeds",
            "show RateManager.askObject.activeSelf", "call RateManager.RatePossitive", "call RateManager.GoToStoreAndRate",
            "call RateManager.OpenRatingIfProceeds", "show RateManager.askObject.activeSelf");
        server.Stop();
        Index(output, "negativeObject.activeSelf = True");
        Assert.True(Index(output, "OpenURL: https://helpdesk.example/") < Index(output, "askObject.activeSelf = True"));
        Assert.True(Index(output, "OpenStoreLink: ") < Index(output, "askObject.activeSelf = False"));
        // Going to the store leaves "rated" set to 1 in the device's PlayerPrefs file.
        Assert.Equal("1", player.Pref("rated"));
    }
}

using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static HostRun;

/// <summary>
/// The boxes in the Home section through the host and the server stand-in, and the box rules.
/// A player's matches are stored through the server's own ops (as the Game scene sends them) before the host starts.
/// </summary>
public class BoxesTests
{
    /// <summary>
    /// A won box offers unlocking. Pressing unlock starts its countdown, and 150 seconds of waiting
    /// lets it reach ReadyToOpen, whose line must print after the WaitingTimeout line.
    /// </summary>
    [Fact]
    public void UnlockingAWonBoxRunsItsCountdownThenItIsReadyToOpen()
    {
        GameServer server = HostRun.NewServer();
        string output = Player(server, "d1", Win).Run("wait 3", "call BoxController.OpenInfo",
            "show BoxPopUpController.unlockButton.gameObject.activeSelf", "press BoxUnlockButton",
            "show BoxController.data.status", "wait 150", "show BoxController.data.status");
        server.Stop();
        // Only presence is checked here, and Index fails the test with the whole output when the
        // line is absent.
        Index(output, "unlockButton.gameObject.activeSelf = True");
        Assert.True(Index(output, "status = WaitingTimeout") < Index(output, "status = ReadyToOpen"));
    }

    /// <summary>
    /// Both players run the same script and differ only in their coins. After unlocking, the
    /// reopened popup prices speeding up at 1 coin. Pressing speed-up either pays that price or,
    /// with no coins, shows the not-enough-coins holder, after which CloseAndGoShop switches to the
    /// Shop section.
    /// </summary>
    [Fact]
    public void SpeedingUpTakesTheCoinPriceOrWithoutCoinsLeadsToTheShop()
    {
        GameServer server = HostRun.NewServer();
        string[] script = { "wait 3", "call BoxController.OpenInfo", "press BoxUnlockButton", "call BoxController.OpenInfo",
            "show BoxPopUpController.priceAccelerationText.text", "press BoxSpeedUpButton", "show User.coins",
            "show BoxController.data.status", "show BoxPopUpController.notEnoughCoinsHolder.activeSelf",
            "call BoxPopUpController.CloseAndGoShop", "show SectionManager.currentSection.name" };
        // Start leaves both hosts running side by side, and Output then reads each one to its end.
        var rich = Player(server, "rich", Win).Start(script);
        var poor = Player(server, "poor", Win, "Shop/buyCash type=2").Start(script);   // the 100 coins spent
        string paid = HostRun.Output(rich), refused = HostRun.Output(poor);
        server.Stop();
        Index(paid, "priceAccelerationText.text = 1");
        // 99 is the new player's 100 coins minus the price of 1, and the paid box skips straight
        // to ReadyToOpen.
        Index(paid, "User.coins = 99");
        Index(paid, "status = ReadyToOpen");
        Index(refused, "User.coins = 0");
        // When the coins are refused, the box keeps counting down and the coins stay at 0.
        Index(refused, "status = WaitingTimeout");
        Index(refused, "notEnoughCoinsHolder.activeSelf = True");
        Index(refused, "currentSection.name = Shop");
    }

    [Fact]
    public void OpeningAReadyBoxShowsItsRewardsOneByOneAndKeepsThem()
    {
        GameServer server = HostRun.NewServer();
        // The box is unlocked through the server op before the host starts, and AdvanceClock(200)
        // moves the server past its countdown, so the host finds the box ready on arrival.
        HostRun player = Player(server, "d3", Win, "Boxes/startUnlock id=1");
        server.AdvanceClock(200);
        // User.cash is printed right before and right after OpenInfo opens the ready box. Two
        // OpenNextReward calls then move through the rewards before the player, magic and cash
        // animations' texts are read.
        string output = player.Run("wait 3", "show User.cash", "call BoxController.OpenInfo", "show User.cash",
            "show BoxOpenAnimation.itemsLeftText.text", "call BoxOpenAnimation.OpenNextReward", "call BoxOpenAnimation.OpenNextReward",
            "wait 2", "show BoxOpenAnimation.playerAnim.amountText.text", "show BoxOpenAnimation.playerAnim.levelBarText.text",
            "show BoxOpenAnimation.magicAnim.amountText.text", "show BoxOpenAnimation.magicAnim.levelBarText.text",
            "show BoxOpenAnimation.cashAnim.amountText.text", "call BoxOpenAnimation.CloseAnimation",
            "show BoxOpenListener.holder.gameObject.activeSelf", "show BoxController.data.status");
        server.Stop();
        // The two User.cash matches are the values before and after OpenInfo. The cash is already
        // credited when the box opens, so the second value equals the first plus the cash
        // animation's xN amount; for example, 40 + 12 = 52.
        MatchCollection cash = Regex.Matches(output, @"User\.cash = (\d+)");
        int gained = int.Parse(Regex.Match(output, @"cashAnim\.amountText\.text = x(\d+)").Groups[1].Value);
        Assert.Equal(int.Parse(cash[0].Groups[1].Value) + gained, int.Parse(cash[1].Groups[1].Value));
        // The first card shown: its copies in the collection are the copies it gave (a new player has none).
        Assert.Matches(@"amountText\.text = x(\d+)\n.*\n.*levelBarText\.text = \1 / ", output);
        // Closing the animation hides its holder, and the opened box's slot is Empty again.
        Index(output, "holder.gameObject.activeSelf = False");
        Index(output, "status = Empty");
    }

    [Fact]
    public void TheFreeBoxOpensWhileAvailableAndItsTimerStartsAgain()
    {
        GameServer server = HostRun.NewServer();
        // The free box is ready for a new player, so the first OpenBox opens it and restarts its
        // timer. The second call then finds it WaitingTimeout with the open button disabled. After
        // 250 seconds it is ReadyToOpen again, and pressing the button opens it once more.
        string output = Player(server, "d4").Run("wait 3", "call FreeBoxController.OpenBox", "call FreeBoxController.OpenBox",
            "show FreeBoxController.data.status", "show FreeBoxController.openButton.interactable", "wait 250",
            "show FreeBoxController.data.status", "press FreeBoxOpenButton", "show BoxOpenAnimation.rewards",
            "show FreeBoxController.data.status", "show FreeBoxController.countdownText.text");
        server.Stop();
        int timer = Index(output, "data.status = WaitingTimeout");
        Index(output, "openButton.interactable = False");
        int ready = Index(output, "data.status = ReadyToOpen");
        // Three positions pin the cycle: waiting, then ready, then waiting again after the second
        // opening, which LastIndexOf finds.
        Assert.True(timer < ready && ready < output.LastIndexOf("data.status = WaitingTimeout"));
        Index(output, "BoxOpenAnimation.rewards = [CashReward, ");
        // The countdown text is padded: one or more spaces, a single digit, then "min".
        Assert.Matches(@"countdownText\.text = +\dmin", output);
    }

    [Fact]
    public void TheGoalBoxOpensWhenMatchesScoredEnoughGoals()
    {
        GameServer server = HostRun.NewServer();
        // Two stored losses score 3 and 2 goals, 5 in all, which meets the 5 the goal box needs.
        // rivalID -1 is the bot, as in Win.
        string output = Player(server, "d5", "Matches/storeMatchResult result=0&userScore=3&rivalScore=4&rivalID=-1",
                "Matches/storeMatchResult result=0&userScore=2&rivalScore=3&rivalID=-1")
            .Run("wait 3", "show GoalBoxController.goalsText.text", "show GoalBoxController.data.status",
                "press GoalBoxOpenButton", "show BoxOpenAnimation.rewards", "show User.coins", "show GoalBoxController.goalsText.text");
        server.Stop();
        Index(output, "goalsText.text = 5/5");
        Index(output, "data.status = ReadyToOpen");
        // The goal box gives coins first, then cash. 105 is the new player's 100 coins plus the
        // coin reward, and opening resets the goal count to 0/5.
        Index(output, "BoxOpenAnimation.rewards = [CoinsReward, CashReward, ");
        Index(output, "User.coins = 105");
        Index(output, "goalsText.text = 0/5");
    }

    [Fact]
    public void WatchingVideosFillsTheVideoBoxWhichThenOpens()
    {
        GameServer server = HostRun.NewServer();
        // The pressed button's video and the two ViewVideo calls fill the box to 3/3, and opening
        // it resets the count to 0/3.
        string output = Player(server, "d6").Run("wait 3", "press WatchVideoButton", "call VideoBoxController.ViewVideo",
            "call VideoBoxController.ViewVideo", "show VideoBoxController.videoProgressText.text", "show VideoBoxController.data.status",
            "press VideoBoxOpenButton", "show BoxOpenAnimation.rewards", "show VideoBoxController.videoProgressText.text");
        server.Stop();
        Index(output, "TJ: Dismissing Content");
        Index(output, "videoProgressText.text = 3/3");
        Index(output, "data.status = ReadyToOpen");
        Index(output, "BoxOpenAnimation.rewards = [CashReward, ");
        Index(output, "videoProgressText.text = 0/3");
    }

    [Fact]
    public void OnlyOneBoxUnlocksAtATime()
    {
        GameServer server = HostRun.NewServer();
        // Two wins fill two slots; BoxController[1] is the second slot and plain BoxController is
        // the first. The second slot offers unlocking until the first is unlocking. After that it
        // offers only buying out its timeout, priced at 1 coin.
        string output = Player(server, "d7", Win, Win).Run("wait 3", "call BoxController[1].OpenInfo",
            "show BoxPopUpController.unlockButton.gameObject.activeSelf", "call BoxController.OpenInfo", "press BoxUnlockButton",
            "call BoxController[1].OpenInfo", "show BoxPopUpController.unlockButton.gameObject.activeSelf",
            "show BoxPopUpController.buyTimeoutButton.gameObject.activeSelf", "show BoxPopUpController.priceBuyOutText.text");
        server.Stop();
        // The True line, printed before the first slot is unlocked, must come before the False
        // line printed after it.
        Assert.True(Index(output, "unlockButton.gameObject.activeSelf = True") < Index(output, "unlockButton.gameObject.activeSelf = False"));
        Index(output, "buyTimeoutButton.gameObject.activeSelf = True");
        Index(output, "priceBuyOutText.text = 1");
    }

    [Fact]
    public void TimeoutPriceIsSecondsLeftOverSixHundredRoundedUpAndAtLeastOne()
    {
        TestWorld.Fresh();
        BoxesManager boxes = new GameObject("BoxesManager").AddComponent<BoxesManager>();
        // Worked prices, seconds divided by 600 and rounded up: 3601 gives 6.002, so 7; 600 gives
        // exactly 1; 0 gives 0, lifted to the minimum of 1; 1800 gives 3.
        Assert.Equal(7, boxes.GetTimeoutPrice(Box(BoxStatus.Idle, 3601)));
        Assert.Equal(1, boxes.GetTimeoutPrice(Box(BoxStatus.Idle, 600)));
        Assert.Equal(1, boxes.GetTimeoutPrice(Box(BoxStatus.Idle, 0)));
        BoxData unlocking = Box(BoxStatus.WaitingTimeout, 1800);
        Assert.Equal(3, boxes.GetTimeoutPrice(unlocking));
        StandInEngine.Run(700f);   // an unlocking box is priced on the time left now
        // After 700 seconds of engine time, 1100 seconds are left: 1100 / 600 = 1.83, rounded up
        // to 2.
        Assert.Equal(2, boxes.GetTimeoutPrice(unlocking));
    }

    /// <summary>
    /// Builds a box with id 1 and type Amateur in the given status with the given seconds; the
    /// other arguments are the same for every box these tests build.
    /// </summary>
    static BoxData Box(BoxStatus status, int seconds)
    {
        return new BoxData(1, BoxType.Amateur, status, "Box", seconds, 3, "1 - 2", new System.Collections.Generic.Dictionary<CardRarity, int>(), 9);
    }

    [Fact]
    public void BoxStatusesFollowTheServerData()
    {
        TestWorld.Fresh();
        BoxesManager boxes = new GameObject("BoxesManager").AddComponent<BoxesManager>();
        // Server statuses 0, 1 and 3 map to Empty, Idle and ReadyToOpen. Box 3, at status 2, keeps
        // its 20 seconds as timeLeft and makes IsAnyBoxInProgress true.
        boxes.BuildMatchBoxes(JSON.Parse("{\"match_box\":[{\"id\":1,\"status\":0},{\"id\":2,\"status\":1,\"seconds\":30},"
            + "{\"id\":3,\"status\":2,\"seconds\":20},{\"id\":4,\"status\":3}]}"));
        Assert.Equal(BoxStatus.Empty, boxes.GetBoxById(1).status);
        Assert.Equal(BoxStatus.Idle, boxes.GetBoxById(2).status);
        Assert.Equal(20, boxes.GetBoxById(3).timeLeft);
        Assert.True(boxes.IsAnyBoxInProgress());
        Assert.Equal(BoxStatus.ReadyToOpen, boxes.GetBoxById(4).status);
        // Free box: ready while one is stored. Goal and video boxes: a running timer first, then the count.
        Assert.Equal(BoxStatus.ReadyToOpen, new FreeBoxData(1, 100).status);
        Assert.Equal(BoxStatus.WaitingTimeout, new FreeBoxData(0, 100).status);
        Assert.Equal(BoxStatus.WaitingTimeout, new GoalBoxData(5, 5, 10).status);
        Assert.Equal(BoxStatus.ReadyToOpen, new GoalBoxData(5, 5, 0).status);
        Assert.Equal(BoxStatus.Empty, new GoalBoxData(4, 5, 0).status);
        Assert.Equal(BoxStatus.ReadyToOpen, new VideoBoxData(3, 3, 0).status);
        Assert.Equal(BoxStatus.Empty, new VideoBoxData(2, 3, 0).status);
    }
}

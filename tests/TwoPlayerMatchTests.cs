using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using GameServerStandIn;
using Xunit;
using static HostRun;

/// <summary>
/// Matches between two players (ranked and a club's friendly match), two hosts (alice, bob) against one server and its Photon
/// relay, fed their commands in turn: what one sends reaches the other when it runs its next frames.
/// </summary>
public class TwoPlayerMatchTests
{
    /// <summary>A named player at Home after these server ops, left running for Send.</summary>
    static Process Player(GameServer server, string name, params string[] ops)
    {
        Process host = HostRun.Player(server, name.ToLower(), ops.Prepend("Users/setName name=" + name).ToArray()).Open();
        HostRun.Send(host, "wait 5");
        return host;
    }

    /// <summary>Runs half seconds until the shown value is reached (at most 20 s).</summary>
    static string Until(Process host, string show, string value)
    {
        string output = "";
        for (int i = 0; i < 40 && !output.Contains(show + " = " + value + "\n"); i++) output += HostRun.Send(host, "wait 0.5", "show " + show);
        return output;
    }

    /// <summary>Alice's commands make a room and bob's join it; both run the Game scene's versus and mulligan (both
    /// mulligans are shown before either ends, as on two devices: an end that comes earlier is reset); alice starts.</summary>
    static string Meet(Process alice, Process bob, string[] aliceStart, string[] bobJoin)
    {
        string output = HostRun.Send(alice, aliceStart) + HostRun.Send(bob, bobJoin) + HostRun.Send(bob, "wait 2", "scene");
        output += Until(alice, "MulliganManager.mulliganContainer.activeSelf", "True") + Until(bob, "MulliganManager.mulliganContainer.activeSelf", "True");
        output += HostRun.Send(alice, "call MulliganManager.MulliganEnd", "wait 5") + HostRun.Send(bob, "call MulliganManager.MulliganEnd", "wait 5",
            "show GameManager.isBotGame", "show RemotePlayer.RemoteName", "show RivalChat.userName.text");
        return output + Until(alice, "GameManager.gameStarted", "True") + HostRun.Send(alice, "show GameManager.turn");
    }

    /// <summary>Two players of division 8 press Play: alice waits in the room she made after finding none, bob joins it at random.</summary>
    static string MeetRanked(Process alice, Process bob)
    {
        string output = HostRun.Send(alice, "call HomeManager.PlayButton", "wait 4");
        for (int i = 0; i < 20 && !output.Contains("createdRoom = True"); i++) output += HostRun.Send(alice, "wait 0.5", "show NetworkManager.createdRoom");
        return output + Meet(alice, bob, new string[0], new[] { "call HomeManager.PlayButton", "wait 4" });
    }

    /// <summary>The player whose turn it is plays what the hand and the board allow (at the keeper first until a keeper
    /// attack was seen), then ends the turn.</summary>
    static string Turn(Process host, string seen, params string[] more)
    {
        string[] moves = { "drag CardSlot1 UserCell", "drag CardSlot2 UserCell", "drag CardSlot3 UserCell", "drag MagicSlot1 RivalToken1",
            "drag MagicSlot1 UserToken1", "drag MagicSlot2 RivalToken1", "drag MagicSlot2 UserToken1" };
        string[] tokens = { "drag UserToken1 RivalToken1", "drag UserToken2 RivalToken1", "drag UserToken3 RivalToken1" };
        string[] keeper = { "drag UserToken1 RivalKeeper", "drag UserToken2 RivalKeeper", "drag UserToken3 RivalKeeper" };
        moves = more.Concat(moves).Concat(seen.Contains(" 1,7,") ? tokens.Concat(keeper) : keeper.Concat(tokens)).ToArray();
        return Until(host, "GameManager.turn", "1") + HostRun.Send(host, moves.Concat(new[] { "press EndTurnButton", "wait 1", "show GameRecorder.eventList" }).ToArray());
    }

    /// <summary>The moves one side sent ("1") or replayed from the rival ("-1"): a card by its id, the rest with their tokens.</summary>
    static string[] Moves(string output, string sender)
    {
        return Regex.Matches(output, @"eventList = \[(.*)\]").Last().Groups[1].Value.Split(", ").Select(e => e.Split(','))
            .Where(e => e[0] == sender && "1 5 6 7 8 9".Split(' ').Contains(e[1])).Select(e => string.Join(",", e.Skip(1).Take(e[1] == "1" ? 2 : 9))).ToArray();
    }

    static int[] Values(string output)
    {
        return Regex.Matches(output, @" = (-?\d+)\n").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
    }

    [Fact]
    public void TwoRankedPlayersMeetByMatchmakingAndEachReplaysTheOthersMovesToTheStoredResult()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "Alice", Win, Win), bob = Player(server, "Bob", Win, Win);   // 60 stars: division 8
        string meet = MeetRanked(alice, bob), a = Turn(alice, "", "press ChatButton", "press ChatOption7");
        string b = HostRun.Send(bob, "wait 1", "show RivalChat.replyText.text");
        string all = "";
        for (int round = 0; round < 6 && !(all.Contains(" 1,8,") && all.Contains(" 1,5,") && all.Contains(" 1,7,")); round++)
        {
            if (round > 0) all += Turn(alice, all);
            all += Turn(bob, all);
        }
        string[] board = { "wait 2", "show UserPlayer.score", "show RemotePlayer.score", "show GameManager.userKeeper.hp", "show GameManager.remoteKeeper.hp",
            "show BoardManager.userCell.numCards", "show BoardManager.rivalCell.numCards", "show GameRecorder.eventList" };
        Until(alice, "GameManager.turn", "1");
        string aliceEnd = HostRun.Send(alice, board), bobEnd = HostRun.Send(bob, board);
        b += HostRun.Send(bob, "press OptionsButton", "press SurrenderButton", "wait 3", "show FinalScreenManager.infoText.text", "show User.stars");
        a += HostRun.Send(alice, "wait 3", "show FinalScreenManager.infoText.text", "show User.stars");
        HostRun.Quit(alice);
        HostRun.Quit(bob);
        server.Stop();
        Assert.Contains("scene LoadingScreen", meet);
        Assert.Contains("isBotGame = False", meet);
        Assert.Contains("RemotePlayer.RemoteName = Alice", meet);   // from initializeMatch, with Alice's lineup
        Assert.Contains("RivalChat.userName.text = ALICE", meet);
        Assert.Contains("GameManager.turn = 1", meet);               // the room's creator starts
        Assert.Contains("RivalChat.replyText.text = Well played!", b);
        // A card and an end of turn always happen; magics, skills and attacks as the hands allow, and each is mirrored below.
        foreach (string move in new[] { " 1,1,", " 1,6" }) Assert.Contains(move, all);
        Assert.Equal(Moves(aliceEnd, "1"), Moves(bobEnd, "-1"));
        Assert.Equal(Moves(bobEnd, "1"), Moves(aliceEnd, "-1"));
        int[] x = Values(aliceEnd), y = Values(bobEnd);
        Assert.Equal(new[] { y[1], y[0], y[3], y[2], y[5], y[4] }, x);
        Assert.Matches("infoText.text = YOU WIN\n.*\nUser.stars = 90\n", a);
        Assert.Matches("infoText.text = YOU LOSE\n.*\nUser.stars = 50\n", b);
    }

    [Fact]
    public void WhenTheRankedRivalLeavesMidMatchABotTakesOverItsSide()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "Alice", Win, Win), bob = Player(server, "Bob", Win, Win);
        MeetRanked(alice, bob);
        Turn(alice, "");
        HostRun.Quit(bob);   // the app is closed during Bob's turn
        string a = Until(alice, "GameManager.isBotGame", "True") + Turn(alice, "") + HostRun.Send(alice, "wait 20", "show GameManager.gameEnded", "show GameRecorder.eventList");
        HostRun.Quit(alice);
        server.Stop();
        Assert.Contains("isBotGame = True", a);
        Assert.Contains("gameEnded = False", a);
        string[] rival = Moves(a, "-1");
        Assert.Equal("6", rival[rival.Length - 1]);   // the bot played Bob's side and ended its turn
        Assert.Contains(rival.Reverse().Skip(1).TakeWhile(m => m != "6"), m => m.StartsWith("1,"));
    }

    [Fact]
    public void AClubmateJoinsTheMatchRequestedInTheChatWhichRunsWithoutStoringResults()
    {
        GameServer server = HostRun.NewServer();
        Process alice = Player(server, "Alice", "Club/createClub name=Alpha&is_open=1&stars=0"), bob = Player(server, "Bob", "Club/joinClub id_club=1");
        string[] club = { "call SectionManager.LoadSection Club", "wait 1" }, request = { "call ChatManager.SendMatchRequest", "wait 1", "show PhotonNetwork.room" };
        string[] rows = { "wait 6", "show ChatManager.elementList" };
        HostRun.Send(bob, club.Append("call UIOverlayPRINOTRA.Close").ToArray());   // the "joined a club" popup
        // A request cancelled: tapping it before the chat is refreshed finds no room.
        string a = HostRun.Send(alice, club.Concat(request).ToArray()), b = HostRun.Send(bob, rows.Append("show ChatMatchScript.userName.text").ToArray());
        a += HostRun.Send(alice, "call ChatMatchScript.CancelMatch", "wait 1", "show PhotonNetwork.room");
        b += HostRun.Send(bob, "call ChatMatchScript.PlayMatch", "wait 1", "show UIOverlayPRINOTRA.message.text", "call UIOverlayPRINOTRA.Close");
        string cancelled = HostRun.Send(bob, rows);
        // A request left waiting in Home expires.
        a += HostRun.Send(alice, request);
        string offered = HostRun.Send(bob, rows);
        a += HostRun.Send(alice, new[] { "call SectionManager.LoadSection Home", "wait 305", "show PhotonNetwork.room" }.Concat(club).ToArray());
        string expired = HostRun.Send(bob, rows);
        // A request taken: the match.
        string meet = Meet(alice, bob, request, rows.Append("call ChatMatchScript.PlayMatch").ToArray());
        string turn = Turn(alice, "");
        // Bob does not play his turn: Alice's game signals him AFK.
        a += HostRun.Send(alice, "wait 60", "show FinalScreenManager.infoText.text", "show UserPlayer.score", "show User.stars");
        b += HostRun.Send(bob, "wait 2", "show FinalScreenManager.infoText.text", "show User.stars", "show GameRecorder.eventList");
        a += HostRun.Quit(alice);
        b += HostRun.Quit(bob);
        server.Stop();
        Assert.Contains("ChatMatchScript.userName.text = ALICE", b);
        Assert.Matches("PhotonNetwork.room = Room: 'PrivateRoomerino_1' hidden,open 1/2 players\\.\n(.*\n)*PhotonNetwork.room = null\n", a);
        Assert.Contains("message.text = Oops! It seems like this request has already been accepted by another user.", b);
        Assert.DoesNotContain("ChatMatchScript", cancelled);
        Assert.Contains("PhotonNetwork.room = null\n> call SectionManager.LoadSection Club", a);
        Assert.Contains("ChatMatchScript", offered);
        Assert.DoesNotContain("ChatMatchScript", expired);
        Assert.Contains("RemotePlayer.RemoteName = Alice", meet);
        Assert.Equal(Moves(turn, "1"), Moves(b, "-1"));
        Assert.Matches("infoText.text = YOU WIN\n.*\nUserPlayer.score = 3\n.*\nUser.stars = 0\n", a);   // the disconnect win's goals; no stars
        Assert.Matches("infoText.text = YOU LOSE\n.*\nUser.stars = 0\n", b);
        Assert.DoesNotContain("storeMatchResult", a + b);
    }
}

/*
 * Two kinds of test. The first group launches the game host against a GameServer, drives a whole
 * session with scripted waits, calls, presses and drags, and reads values from the printed output
 * with regular expressions. The second group, after the rules marker, builds a GameManager,
 * BoardManager, cells, tokens and keepers directly and calls the match rules. Host tests either
 * run one script with Run or keep a process open with Open and Send to poll its state between
 * moves, and every host test stops its server at the end.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using AssemblyCSharp;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// A match against the bot from Home to the result and back through the host,
/// and the rules the match rests on (combat, keeper, taunt, freeze, mana, turns, result).
/// </summary>
public class MatchTests
{
    /// <summary>Home, Play, then the versus screen and the mulligan's 10 s pass, and the bot's opening turn if it starts.</summary>
    static readonly string[] Play = { "wait 3", "call HomeManager.PlayButton", "wait 30" };

    /// <summary>A player in division 8: the server has stored two won matches (the op the game sends after a win).</summary>
    static HostRun PlayerInDivision8(GameServer server)
    {
        return HostRun.Player(server, "d8", HostRun.Win, HostRun.Win);
    }

    static string Run(HostRun player, params string[][] script)
    {
        return player.Run(script.SelectMany(s => s).ToArray());
    }

    static int Value(string output, string name)
    {
        // Reads the first printed value for name, sign included. The name is escaped so its dots
        // match only dots, so "Player.currentMana = 2" gives 2.
        return int.Parse(Regex.Match(output, Regex.Escape(name) + @" = (-?\d+)").Groups[1].Value);
    }

    [Fact]
    public void PlayStartsABotMatchWhoseMulliganSwapsTheMarkedCard()
    {
        GameServer server = HostRun.NewServer();
        string output = HostRun.Player(server, "d1").Run("wait 3", "call HomeManager.PlayButton", "wait 3", "scene", "wait 11",
            "show RivalChat.userName.text", "show MulliganManager.mulliganContainer.activeSelf", "press MulliganCard1",
            "show MulliganCard.isDiscarded", "call MulliganManager.MulliganEnd", "wait 2", "show MulliganCard.isDiscarded", "wait 4",
            "show GameManager.isBotGame", "show GameManager.gameStarted", "show HandManager.cards", "show HandManager.magicCards");
        server.Stop();
        Assert.Contains("scene LoadingScreen", output);
        Assert.Contains("LookingForOpponentCamera: Camera, AudioListener", output);
        Assert.Matches("RivalChat.userName.text = [A-Z]", output);   // the bot's name from initializeMatch
        Assert.Contains("mulliganContainer.activeSelf = True", output);
        // The marked card shows as discarded before MulliganEnd and as not discarded after it; the
        // regex requires the True line to come first.
        Assert.Matches("isDiscarded = True\n(.*\n)*.*isDiscarded = False\n", output);
        Assert.Contains("isBotGame = True", output);
        Assert.Contains("gameStarted = True", output);
        // Three player cards and two skill cards are in the hand.
        Assert.Matches(@"HandManager.cards = \[Card\d+ \(Card\), Card\d+ \(Card\), Card\d+ \(Card\)\]", output);
        Assert.Matches(@"HandManager.magicCards = \[Card\d+ \(CardMagic\), Card\d+ \(CardMagic\)\]", output);
    }

    [Fact]
    public void InTheMatchCardsMagicsAndTokensArePlayedTurnsPassAndTheBotAnswers()
    {
        string[] cards = { "drag CardSlot1 UserCell", "drag CardSlot2 UserCell", "drag CardSlot3 UserCell" };
        string[] magics = { "drag MagicSlot1 RivalToken1", "drag MagicSlot1 UserToken1", "drag MagicSlot2 RivalToken1", "drag MagicSlot2 UserToken1" };
        string[] keeper = Enumerable.Range(1, 4).Select(u => "drag UserToken" + u + " RivalKeeper").ToArray();
        // i / 3 picks the attacker and i % 3 the defender, so the nine drags try each of user
        // tokens 1 to 3 against each of rival tokens 1 to 3.
        string[] tokens = Enumerable.Range(0, 9).Select(i => "drag UserToken" + (1 + i / 3) + " RivalToken" + (1 + i % 3)).ToArray();
        string[] needed = { " 1,1,", " 1,8,", " 1,5,", " 1,7,", " -1,1,", " -1,6" };   // sender 1 = user, -1 = rival
        GameServer server = HostRun.NewServer();
        System.Diagnostics.Process host = HostRun.Player(server, "d1").Open();
        // The host stays open so the test can read the match state and choose the next moves
        // between sends.
        string output = HostRun.Send(host, Play), events = "";
        // Waits for the user's turn (not in a mulligan), then plays it.
        void Turn(params string[][] moves)
        {
            string state = "";
            // Polls once a second, at most 40 times, until the output shows the user's turn with
            // no mulligan in progress. Every poll's output is kept for the later asserts.
            for (int i = 0; i < 40 && !(state.Contains("turn = 1\n") && state.Contains("InProgress = False")); i++)
                output += state = HostRun.Send(host, "wait 1", "show GameManager.turn", "show GameManager.isMulliganInProgress");
            output += HostRun.Send(host, moves.SelectMany(m => m).ToArray());
            // Takes the last printed event list, so events always holds the latest record. The
            // leading space lets the first entry match a needed pattern, since those also begin
            // with a space.
            events = " " + Regex.Matches(output, @"eventList = \[(.*)\]").Last().Groups[1].Value;
        }
        // The first turn: quick chat, mute, three cards for 1 or 2 mana (together 4 or more), then the 40 s run out.
        Turn(new[] { "press ChatButton", "press ChatOption7", "show UserChat.replyText.text", "press OptionsButton", "press MuteButton",
            "show AudioListener.volume" }, cards, new[] { "show Player.currentMana", "show HandManager.cards", "wait 42", "show GameRecorder.eventList" });
        // Then turns that try what has not happened yet first.
        for (int turn = 0; turn < 13 && (turn < 5 || needed.Any(e => !events.Contains(e))); turn++)
            Turn(events.Contains(" 1,8,") ? cards : magics, cards, magics, events.Contains(" 1,7,") ? tokens : keeper, keeper, tokens,
                new[] { "show Player.maxMana", "press EndTurnButton", "wait 1", "show GameRecorder.eventList" });
        HostRun.Quit(host);
        server.Stop();
        Assert.Contains("replyText.text = Well played!", output);
        Assert.Contains("AudioListener.volume = 0", output);
        // The first mana shown after the three card drags is not negative.
        Assert.True(Value(output, "Player.currentMana") >= 0);
        Assert.Matches(@"HandManager.cards = \[.*Card\d+ \(Card\)", output);   // what could not be paid stays in the hand
        Assert.Contains("action=Movement_time_out", output);
        int[] mana = Regex.Matches(output, @"maxMana = (\d)").Select(m => int.Parse(m.Groups[1].Value)).Take(5).ToArray();
        // The first five maxMana values come one per loop turn. The first three must rise, and the
        // fourth and fifth must sit at the cap of 5.
        Assert.True(mana[0] < mana[1] && mana[1] < mana[2] && mana[3] == 5 && mana[4] == 5, string.Join(",", mana));
        foreach (string e in needed) Assert.Contains(e, events);
    }

    [Fact]
    public void AfterTheSecondHalfTheResultIsStoredShownAndPaidAtHome()
    {
        // Twenty presses of End Turn, 15 s apart, before the result is read.
        string[] endTurns = Enumerable.Repeat(new[] { "press EndTurnButton", "wait 15" }, 20).SelectMany(s => s).ToArray();
        GameServer server = HostRun.NewServer();
        HostRun player = HostRun.Player(server, "d1");
        string output = Run(player, Play, endTurns, new[] { "show GameManager.isSecondHalfStarted",
            "show GameManager.gameEnded", "show Player.score", "show RemotePlayer.score", "show FinalScreenManager.scoreText.text",
            "show FinalScreenManager.infoText.text", "call EndAnimButtonController.goHome", "wait 3", "scene", "show User.stars",
            "show User.cash", "show BoxController.data.status" });
        server.Stop();
        int user = Value(output, "Player.score"), rival = Value(output, "RemotePlayer.score");
        // The expected text, stars, cash and box state are chosen from the printed scores, since
        // the bot's play decides the result. For example, 2-1 expects YOU WIN, 30 stars, 1010 cash
        // and an Idle box.
        bool won = user > rival, draw = user == rival;
        Assert.Contains("isSecondHalfStarted = True", output);
        Assert.Contains("gameEnded = True", output);
        Assert.Contains("scoreText.text = " + user + "-" + rival, output);
        Assert.Contains("infoText.text = " + (won ? "YOU WIN" : draw ? "DRAW" : "YOU LOSE"), output);
        Assert.Contains("scene Home", output);
        Assert.Contains("User.stars = " + (won ? 30 : 0), output);
        Assert.Contains("User.cash = " + (won ? 1010 : draw ? 1005 : 1000), output);
        Assert.Contains("BoxController.data.status = " + (won ? "Idle" : "Empty"), output);
        Assert.Contains("-1,7,", (string)JsonNode.Parse(player.Pref("dataRawReplay"))["events"]);   // the bot's tokens went for the keeper
    }

    [Fact]
    public void SurrenderEndsTheMatchAsAStoredLoss()
    {
        GameServer server = HostRun.NewServer();
        // Division 8 matchmaking waits 20 s + 3 s for a rival before the bot.
        string output = PlayerInDivision8(server).Run("wait 3", "show User.stars", "call HomeManager.PlayButton", "wait 50",
            "call GameOptions.Surrender", "wait 3", "show FinalScreenManager.infoText.text", "show FinalScreenManager.rewardText.text",
            "press HomeButton", "wait 3", "scene", "show User.stars", "show User.userDivision");
        server.Stop();
        // The two stored wins leave 60 stars. The loss shows -10, and Home then has 50 stars and
        // division 9.
        Assert.Contains("User.stars = 60", output);
        Assert.Contains("infoText.text = YOU LOSE", output);
        Assert.Contains("rewardText.text = -10", output);
        Assert.Matches("scene Home\n(.*\n)*User.stars = 50\n(.*\n)*User.userDivision = 9\n", output);
    }

    [Fact]
    public void CancellingTheSearchForARivalGoesBackHome()
    {
        GameServer server = HostRun.NewServer();
        System.Diagnostics.Process host = PlayerInDivision8(server).Open();
        // Division 8 waits in a room of its own for a rival (20 s, then the bot comes).
        string output = HostRun.Send(host, "wait 3", "call HomeManager.PlayButton");
        // Polls every 0.5 s, at most 20 times, until the room exists, so the cancel comes while
        // isBotGame is still false, as the final regex checks.
        for (int i = 0; i < 20 && !output.Contains("createdRoom = True"); i++)
            output += HostRun.Send(host, "wait 0.5", "show NetworkManager.createdRoom");
        output += HostRun.Send(host, "scene", "show GameManager.isBotGame", "call LoadingScreenSingleton.CancelButton", "wait 3", "scene");
        HostRun.Quit(host);
        server.Stop();
        Assert.Matches("createdRoom = True\n(.*\n)*scene LoadingScreen\n(.*\n)*.*isBotGame = False\n(.*\n)*scene Home\n", output);
    }

    [Fact]
    public void TheMatchLogIsKeptForTheReplay()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = HostRun.Player(server, "d1");
        // Two cards are played and then the user surrenders, so the stored replay is a loss.
        Run(player, Play, new[] { "drag CardSlot1 UserCell", "drag CardSlot2 UserCell", "call GameOptions.Surrender", "wait 3" });
        server.Stop();
        JsonNode log = JsonNode.Parse(player.Pref("dataRawReplay"));
        Assert.Equal("0", (string)log["result"]);
        // The log keeps both full lineups of 8 players and the rival's 4 skills.
        Assert.Equal(8, log["userPlayers"].AsArray().Count);
        Assert.Equal(8, log["rivalPlayers"].AsArray().Count);
        Assert.Equal(4, log["rivalMagics"].AsArray().Count);
        Assert.StartsWith("1,103;1,10,", (string)log["events"]);   // the mulligan's end, then the hand it drew
        // Each event has its wait timer: both lists are ';'-separated and must have the same
        // count.
        Assert.Equal(((string)log["events"]).Split(';').Length, ((string)log["waitTimers"]).Split(';').Length);
    }

    // ------------------------------------------------------------------ rules

    /// <summary>Two players, a GameManager (not started) and a board with both cells.</summary>
    static BoardManager Board()
    {
        TestWorld.Fresh();
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.userPlayer = new GameObject("User").AddComponent<UserPlayer>();
        gm.remotePlayer = new GameObject("Rival").AddComponent<RemotePlayer>();
        BoardManager board = new GameObject("Board").AddComponent<BoardManager>();
        board.gameManager = gm;
        board.userCell = new GameObject("UserCell").AddComponent<Cell>();
        board.rivalCell = new GameObject("RivalCell").AddComponent<Cell>();
        // Both cells start without tokens, so each test's tokens are the only ones on the board.
        board.userCell.ClearAllTokens();
        board.rivalCell.ClearAllTokens();
        return board;
    }

    /// <summary>A token of the Game scene's prefab, played on its side's cell.</summary>
    static PlayerToken Token(BoardManager board, bool user, int attack, int defense)
    {
        PlayerToken token = Object.Instantiate(GameScene.Token("Token")).GetComponent<PlayerToken>();
        Cell cell = user ? board.userCell : board.rivalCell;
        token.Init(new CardData { id = 1, attack = attack, defense = defense }, null, user ? board.gameManager.userPlayer : board.gameManager.remotePlayer);
        // The cell holds the token and the token knows its cell, so both links are set.
        cell.setPlayerToken(token);
        token.SetCell(cell);
        return token;
    }

    [Fact]
    public void TokensTradeAttacksDieAtZeroDefenseAndTauntAndFreezeDecideWhatCanAttack()
    {
        BoardManager board = Board();
        PlayerToken mine = Token(board, true, 2, 5), theirs = Token(board, false, 3, 2), wall = Token(board, false, 1, 4);
        // Each side takes the other's attack: mine 5 - 3 = 2, theirs 2 - 2 = 0.
        board.Fight(mine, theirs);
        Assert.Equal(2, mine.data.defense);
        Assert.Equal(0, theirs.data.defense);
        mine.UpdateInterfaceData();     // what the fight does 0.5 s later: a token at zero defense dies
        theirs.UpdateInterfaceData();
        Assert.Contains(mine, board.GetUserTokens());
        Assert.DoesNotContain(theirs, board.GetRivalTokens());

        PlayerToken other = Token(board, false, 1, 1);
        // With no taunt on the board, any rival token and the keeper can be attacked. Once the
        // wall has taunt, only the wall can be attacked.
        Assert.True(board.CanBeAttacked(other) && board.CanAttackKeeper());
        new TauntEffect().ApplyEffect(wall);
        Assert.True(board.CanBeAttacked(wall));
        Assert.False(board.CanBeAttacked(other));
        Assert.False(board.CanAttackKeeper());

        new FreezeEffect().ApplyEffect(mine);
        mine.SetCanAttack(true);        // the owner's next turn thaws it, without an attack
        Assert.False(mine.CanAttack());
        mine.SetCanAttack(true);
        Assert.True(mine.CanAttack());
    }

    [Fact]
    public void AKeeperAtZeroConcedesAGoalAndResetsAndManaGrowsEachTurnUpToFive()
    {
        BoardManager board = Board();
        Player user = board.gameManager.userPlayer;
        Keeper keeper = GameScene.Keeper(board.gameObject, "RivalKeeper", board.gameManager.remotePlayer, 0f);
        keeper.InitWithData(new KeeperData(2, "Keeper", 6));
        // 6 - 4 = 2, then a heal of 9 stops at 6.
        keeper.ReceiveDamage(4);
        keeper.HealDamage(9);
        Assert.Equal(6, keeper.GetHealth());    // healed up to its maximum only
        keeper.ReceiveDamage(4);
        // 6 - 4 = 2, and 3 more would pass zero, which concedes the goal.
        keeper.ReceiveDamage(3);
        Assert.Equal(1, user.score);            // a goal for the other side
        Assert.Equal(6, keeper.GetHealth());    // and the keeper is back to full

        new GameObject("ManaBar").AddComponent<ManaBar>();
        int[] max = new int[5];
        for (int turn = 0; turn < max.Length; turn++)
        {
            user.SetCurrentMana(0);
            // Each turn empties the mana, then raises the maximum by one and refills to it, until
            // the cap of 5.
            user.IncreaseMaxMana();
            Assert.Equal(user.maxMana, user.currentMana);   // refilled
            max[turn] = user.maxMana;
        }
        Assert.Equal(new[] { 2, 3, 4, 5, 5 }, max);
    }

    /// <summary>Sets the count of half-turns as EndTurn keeps it.</summary>
    class CountedGame : GameManager
    {
        /// <summary>
        /// The subclass gives access to turnNumber and both checks, so a count can be set without
        /// playing any turns.
        /// </summary>
        public bool SecondHalfAt(int halfTurns) { turnNumber = halfTurns; return ShouldStartSecondHalf(); }
        public bool EndsAt(int halfTurns) { turnNumber = halfTurns; return ShouldEndGame(); }
    }

    [Fact]
    public void SevenTurnsEachMakeAHalfAndTheScoreDecidesTheResult()
    {
        TestWorld.Fresh();
        CountedGame gm = new GameObject("GameManager").AddComponent<CountedGame>();
        // Config is static, so the flag is saved and restored for other tests to see its earlier
        // value.
        bool halves = Config.gameHasSecondHalf;
        Config.gameHasSecondHalf = true;
        // 14 half-turns end the first half; StartSecondHalf counts one more, so the match ends at 29.
        Assert.True(gm.SecondHalfAt(14) && !gm.EndsAt(14) && gm.EndsAt(29));
        Config.gameHasSecondHalf = false;
        Assert.True(!gm.SecondHalfAt(14) && gm.EndsAt(14));
        Config.gameHasSecondHalf = halves;

        gm.userPlayer = new GameObject("User").AddComponent<UserPlayer>();
        gm.remotePlayer = new GameObject("Rival").AddComponent<RemotePlayer>();
        // 2-1 is a win, 2-2 a draw and 2-3 a loss, from the user's side.
        gm.userPlayer.score = 2;
        gm.remotePlayer.score = 1;
        Assert.Equal(GameResult.Win, gm.GetGameResult());
        gm.remotePlayer.score = 2;
        Assert.Equal(GameResult.Draw, gm.GetGameResult());
        gm.remotePlayer.score = 3;
        Assert.Equal(GameResult.Lose, gm.GetGameResult());
    }
}

/*
 * Runs one networked card match from matchmaking to result: Start connects through NetworkManager,
 * and the match falls back to a bot on a matchmaking timeout, for high divisions or in offline
 * mode. A versus animation leads into the mulligan, and the end of the mulligan starts the game
 * and the turn timer. Turns alternate through EndTurn, which flips the signed turn field, counts
 * turns, can start a second half and finally ends the game. Polling coroutines watch the user's
 * turn clock, the countdown graphics and an idle rival. Disconnect, surrender and AFK paths all
 * end in a stored match result, or in result events for private matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-level controller. Other components call in for plays, attacks, turn ends and network
/// callbacks, and it reports back mostly through GameEventManager static events.
/// </summary>
public class GameManager : MonoBehaviour
{
    public Player userPlayer;
    public RemotePlayer remotePlayer;

    public Keeper userKeeper;
    public Keeper remoteKeeper;

    public GameObject secondHalfOverlay;

    public GameObject parentUI;
    public GameObject goalUI;

    /// <summary>
    /// Count of turns ended so far, including both halves; it drives the halftime and end-of-game
    /// checks, which compare it against multiples of maxTurns.
    /// </summary>
    protected int turnNumber;
    /// <summary>
    /// Sign tells whose turn it is: positive means the local user, negative the remote player.
    /// ChangeTurn negates it, and with 0 IsPlayerTurn reports no one.
    /// </summary>
    public int turn = 1;

    public BoardManager board;

    public bool gameEnded = false;
    public bool gameStarted = true;
    public float turnTime = Config.turnTime;
    /// <summary>
    /// Static realtime stamp of when the current turn's clock began; the remaining-time getters and
    /// the rival AFK check measure from it.
    /// </summary>
    public static float turnTimeStartedAt = 0;
    public float maxTimeMatchmaking = Config.matchMakingMaxTime;
    public int maxTurns = 7;



    public NetworkManager netManager;
    public HandManager handManager;

    public int nextTokenId = 0;
    public CollectionManager itemLoader;

    protected bool isSecondHalfStarted;

    public bool isPlayInProgress;
    public bool isMulliganInProgress;
    public bool checkMatchmaking = false;
    public bool isBotGame;

    public GameObject VersusAnim;
    public GameObject TimeAnim;

    public Image countDownUser;
    public Image countDownRival;
    protected float progressAnim = 0;
    /// <summary>
    /// Set once the end-of-turn countdown graphic has been started for this turn, so
    /// CheckTurnTimeout does not restart it; EndTurn and TurnDidTimeout clear it.
    /// </summary>
    protected bool finalseconds = false;
    protected float animSpeed = 0.15f;
    protected float animSpeedColor = 0.2f;
    protected float animTime = 8;
    public Color RedColor;
    public Color OrangeColor;

   


    protected GameServices services;


    protected LookingOpponentAnim anim;

    

    protected bool rivalDisconnected = false;
    protected bool userDisconnected = false;
    protected bool receivedAfkSignal = false;
    /// <summary>
    /// Reentrancy guard so EndTurn cannot run twice at once, for example a timeout and a button
    /// press in the same turn.
    /// </summary>
    protected bool endingTurn = false;


    public int remoteTurnsLeft;
    public int userTurnsLeft;


    private IEnumerator timeoutRoutineHolder;
    public static float timeWhenBackgroundStarted = 0;

    /// <summary>
    /// Consecutive user turns that timed out with no card played and no fight; CheckIfTurnAFK
    /// raises the AFK signal once it exceeds 2.
    /// </summary>
    private int numTurnsTimeout = 0;


    private bool turnDidTimeout = false;
    private bool didActionThisTurn = false;

    MulliganManager mul;

    /// <summary>
    /// Static, so it keeps its value across scene loads; Start resets it for each new match.
    /// </summary>
    public static bool rivalMulliganEnded = false;


    private IEnumerator timeoutRivalRoutine;

    // Use this for initialization
    void Start()
    {
        // Settings are re-read from Config here, overriding the field initialisers and any
        // inspector values.
        rivalMulliganEnded = false;
        maxTurns = Config.maxTurns;
        maxTimeMatchmaking = Config.matchMakingMaxTime;
        turnTime = Config.turnTime;

        // Each side starts a half with maxTurns turns; StartSecondHalf refills both counts.
        userTurnsLeft = remoteTurnsLeft = maxTurns;

        AnalyticScreensEventManager.BoardEvent();

        gameStarted = false;
        gameEnded = false;
        nextTokenId = 0;

        // Must run before the coroutines and lookups below use netManager, since NetworkStart is
        // where it is assigned.
        NetworkStart();

        CheckRivalAFK();

        anim = FindObjectOfType<LookingOpponentAnim>();

        services = FindObjectOfType<GameServices>();

        mul = FindObjectOfType<MulliganManager>();

        // Keepers are set up here and again in StartGame and finishSearchAnim, so rival keeper
        // data loaded later replaces this first setup.
        InitKeepers();
    }

    void OnEnable()
    {
        GameEventManager.RivalMulliganEnded += OnRivalMulliganEnded;
        GameEventManager.MulliganEnded += OnMulliganEnded;

        // Any turn end clears the countdown graphics through CancelTimeAnim.
        GameEventManager.EndTurn += CancelTimeAnim;
    }
    void OnDisable()
    {
        GameEventManager.RivalMulliganEnded -= OnRivalMulliganEnded;
        GameEventManager.MulliganEnded -= OnMulliganEnded;

        GameEventManager.EndTurn -= CancelTimeAnim;
    }

    void OnRivalMulliganEnded()
    {
        rivalMulliganEnded = true;
    }


    /// <summary>
    /// Marks a play as animating for 0.7 s; while it is set, EndTurn returns early unless the end
    /// of turn came from the remote side.
    /// </summary>
    IEnumerator PlayInProgressRoutine()
    {
        isPlayInProgress = true;
        yield return new WaitForSeconds(0.7f);
        isPlayInProgress = false;
    }

    /// <summary>
    /// Runs when the mulligan finishes, both after the first versus animation and after the
    /// halftime overlay, so StartGame handles both halves.
    /// </summary>
    public void OnMulliganEnded()
    {
        parentUI.SetActive(true);
        if (goalUI != null)
            goalUI.SetActive(true);

        isMulliganInProgress = false;
        StartGame();
        isMulliganInProgress = false;
        services.MatchDidStart();

    }

    /// <summary>
    /// Halftime reset: the isSecondHalfStarted flag makes it run at most once. The steps run in
    /// order: refill turn counts, clear hand and used magics, reset the board and mana, and flip
    /// the turn. turnNumber then rises from maxTurns*2 to maxTurns*2+1 (7 gives 14 to 15), which
    /// IsFirstTurnOfHalf treats as a half's first turn. EndTurn has already flipped the turn before
    /// calling this, so the two flips cancel and the side that ended the last first-half turn holds
    /// the turn for the second-half mulligan.
    /// </summary>
    public void StartSecondHalf()
    {
        if (!isSecondHalfStarted)
        {
            userTurnsLeft = remoteTurnsLeft = maxTurns;
            isSecondHalfStarted = true;


            handManager.DestroyAllCards();
            handManager.magicsUsed.Clear();
            handManager.isFirstDrawDone = false;

            board.ResetAllPositionsAllCells();
            userPlayer.RestartMana();

            GameEventManager.HalfEndEvent();

            ChangeTurn();
            turnNumber++;

            secondHalfOverlay.SetActive(true);

            StartCoroutine(ShowSecondHalfOverlay());
        }
    }

    /// <summary>
    /// True at the start of either half: with maxTurns 7, at turnNumber 0 or 15.
    /// </summary>
    public bool IsFirstTurnOfHalf()
    {
        if (turnNumber == 0 || turnNumber == maxTurns * 2 + 1) return true;
        return false;
    }

    /// <summary>
    /// Shows the halftime overlay for 3 s and waits 0.5 s more. It then restarts the mulligan,
    /// whose end leads back to StartGame in second-half mode.
    /// </summary>
    protected virtual IEnumerator ShowSecondHalfOverlay()
    {
        yield return new WaitForSeconds(3);
        secondHalfOverlay.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        StartMulligan(turn);
    }

    protected void ChangeTurn()
    {
        turn = turn * -1;
    }

    /// <summary>
    /// Sets gameEnded first, which makes IsPlayerTurn return false for both sides from then on and
    /// stops the rival AFK loop.
    /// </summary>
    public virtual void EndGame()
    {
        gameEnded = true;

        GameEventManager.GameEndEvent();
        GameResult res = GetGameResult();

        if (netManager.isPrivate) {
            PrivateMatchFinishScreen(GetGameResult());
        } else {
            services.StoreMatchResult(res, userPlayer.score, remotePlayer.score, netManager.GetRivalID());
        }
    }

    /// <summary>
    /// Disconnect flags override the score, and rivalDisconnected is checked first. A user who
    /// surrendered has userDisconnected set, so the result is Lose even with a higher score.
    /// Otherwise the result compares scores: 2 to 1 is Win and 1 to 1 is Draw.
    /// </summary>
    public GameResult GetGameResult()
    {
        if (rivalDisconnected)
        {
            return GameResult.Win;
        }
        else if (userDisconnected)
        {
            return GameResult.Lose;
        }

        if (userPlayer.score > remotePlayer.score)
        {
            return GameResult.Win;
        }
        else if (userPlayer.score == remotePlayer.score)
        {
            return GameResult.Draw;
        }
        else if (userPlayer.score < remotePlayer.score)
        {
            return GameResult.Lose;
        }

        return GameResult.Draw;
    }

    /// <summary>
    /// Leaves any room and returns to the Home scene; error tells listeners whether it was caused
    /// by a failure.
    /// </summary>
    public void CancelLookingForOpponent(bool error = false)
    {
        if (netManager != null)
        {
            netManager.LeaveRoom();
            netManager.ResetStatus();
        }

        GameEventManager.CancelLookingForOpponentEvent(error);
        LoadHome();
    }

    /// <summary>
    /// Records which side moves first after the mulligan: 1 for the user, -1 for the rival.
    /// </summary>
    public void StartMulligan(int turnPhase)
    {
        isMulliganInProgress = true;
        turn = turnPhase;
        GameEventManager.MulliganStartEvent();
    }

    protected virtual void InitKeepers()
    {
        userKeeper.InitWithData(User.keeper);
        remoteKeeper.InitWithData(netManager.GetRivalKeeper());
    }

    /// <summary>
    /// Called at the start of each half. It marks the game started, starts the turn clock, and
    /// replaces any running CheckTurnTimeout loop so only one polls at a time.
    /// </summary>
    public virtual void StartGame()
    {
        InitKeepers();
        netManager.rc = FindObjectOfType<RivalChat>();
        

        gameStarted = true;
        turnTimeStartedAt = Time.realtimeSinceStartup;

        GameEventManager.GameStartEvent(turn);
        AnalyticGameEventManager.BeginGameEvent(User.userDivision, User.userLevel, User.coins, User.cash );

        // Both branches restart the timeout loop the same way; only the second half also raises
        // SecondHalfStartEvent.
        if (!isSecondHalfStarted)
        {
            if (timeoutRoutineHolder != null)
            {
                StopCoroutine(timeoutRoutineHolder);
            }
            timeoutRoutineHolder = CheckTurnTimeout();
            StartCoroutine(timeoutRoutineHolder);

        }
        else
        {
            if (timeoutRoutineHolder != null)
            {
                StopCoroutine(timeoutRoutineHolder);
            }
            timeoutRoutineHolder = CheckTurnTimeout();
            StartCoroutine(timeoutRoutineHolder);


            GameEventManager.SecondHalfStartEvent();
        }
    }

    public bool IsGameInProgress()
    {
        return gameStarted && !gameEnded;
    }

    /// <summary>
    /// Ignored entirely once an AFK signal was received. During a game or mulligan, public matches
    /// may switch to bot play if Config allows it. Otherwise the user wins: a scoreless user is
    /// credited with Config.winByDisconnectMinGoals, and the result is stored. Before the match has
    /// started, the search is cancelled as an error.
    /// </summary>
    public void RivalDisconnected()
    {
        if (!receivedAfkSignal)
        {
            if ((!gameEnded && gameStarted) || (!gameEnded && isMulliganInProgress))
            {
                if (Config.useBotIfDisconnectedDuringMatch && !netManager.isPrivate)
                {
                    // isBotGame also ends the rival AFK polling loop; if the rival held the turn,
                    // the bot ends it so play continues.
                    isBotGame = true;
                    if (IsPlayerTurn(remotePlayer))
                    {
                        BotAI.instance.EndTurn();
                    }
                } else
                {
                    gameEnded = true;

                    // A win by disconnection is recorded with at least this many goals, so the
                    // score shown is not 0 to something.
                    if (userPlayer.score == 0) { userPlayer.score = Config.winByDisconnectMinGoals; }
                    netManager.LeaveRoom();
                    netManager.ResetStatus();
                    rivalDisconnected = true;

                    GameEventManager.RivalDisconnectedEvent();
                    GameEventManager.GameEndEvent();
                    AnalyticGameEventManager.GameWonDesconexionEvent();

                    if (netManager.isPrivate)
                    {
                        PrivateMatchFinishScreen(GetGameResult());
                    }
                    else
                    {
                        services.StoreMatchResult(GameResult.Win, userPlayer.score, remotePlayer.score, netManager.GetRivalID());
                    }
                }
                
            }
            else
            {
                if (!receivedAfkSignal)
                {
                    CancelLookingForOpponent(true);
                }
            }

        }
    }

    public void RivalMulliganEnded()
    {
        GameEventManager.RivalMulliganEndEvent();
    }

    public void UserMulliganEnded()
    {
        netManager.SendMulliganEndEv();
    }

    /// <summary>
    /// The user forfeits: userDisconnected makes GetGameResult return Lose, and the rival is told
    /// through the network surrender event.
    /// </summary>
    public virtual void Surrender()
    {
        gameEnded = true;
        netManager.SendSurrenderEv();
        userDisconnected = true;

        AnalyticGameEventManager.AbandonedGameEvent();
        GameEventManager.UserSurrenderedEvent();
        GameEventManager.GameEndEvent();



        if (netManager.isPrivate)
        {
            PrivateMatchFinishScreen(GetGameResult());
        }
        else
        {
            services.StoreMatchResult(GameResult.Lose, userPlayer.score, remotePlayer.score, netManager.GetRivalID());
        }


    }

    IEnumerator LeaveRoomRoutine()
    {
        yield return new WaitForSeconds(1);
        netManager.LeaveRoom();
    }

    /// <summary>
    /// Mirror of Surrender for the rival: the user wins, with the same minimum-goals credit as a
    /// rival disconnect.
    /// </summary>
    public void RivalSurrendered()
    {
        gameEnded = true;
        rivalDisconnected = true;

        if (userPlayer.score == 0) { userPlayer.score = Config.winByDisconnectMinGoals; }
        GameEventManager.RivalSurrenderedEvent();
        GameEventManager.GameEndEvent();


        if (netManager.isPrivate)
        {
            PrivateMatchFinishScreen(GetGameResult());
        }
        else
        {
            services.StoreMatchResult(GameResult.Win, userPlayer.score, remotePlayer.score, netManager.GetRivalID());
        }
    }

    /// <summary>
    /// Private matches store no result and only raise the result event. Its third argument, which
    /// ConnectionLost fills with its trofeos value, is 0 here.
    /// </summary>
    public void PrivateMatchFinishScreen(GameResult res)
    {
        if (res == GameResult.Win)
        {
            GameEventManager.GameWinEvent(userPlayer.score, remotePlayer.score, 0);
        }
        else if (res == GameResult.Draw)
        {
            GameEventManager.GameDrawEvent(userPlayer.score, remotePlayer.score, 0);
        }
        else if (res == GameResult.Lose)
        {
            GameEventManager.GameLoseEvent(userPlayer.score, remotePlayer.score, 0);
        }




    }
    
    /// <summary>
    /// Handles the local connection dropping, and is also how ReceivedAFKSignal ends the game.
    /// During a game or mulligan it either hands the rival side to a bot, or records a loss for the
    /// user. Outside play there are two cases. If the rival had already left and ended the game,
    /// the user is recorded as the winner. Otherwise it goes back home with an error.
    /// </summary>
    public void ConnectionLost()
    {
        if ((!gameEnded && gameStarted) || (!gameEnded && isMulliganInProgress))
        {
            if (netManager != null)
            {
                if (Config.useBotIfDisconnectedDuringMatch && !netManager.isPrivate)
                {
                    isBotGame = true;
                    if (IsPlayerTurn(remotePlayer))
                    {
                        BotAI.instance.EndTurn();
                    }
                } else
                {
                    gameEnded = true;
                    netManager.LeaveRoom();
                    netManager.ResetStatus();
                    userDisconnected = true;

                    GameEventManager.ConnectionLostEvent();
                    GameEventManager.GameEndEvent();
                    AnalyticGameEventManager.GameLostDesconexionEvent();
                    // Trophy change sent with the loss event: -30, or 0 once User.userDivision is
                    // 8 or higher.
                    int trofeos = -30;

                    if (User.userDivision >= 8)
                    {
                        trofeos = 0;
                    }

                    GameEventManager.GameLoseEvent(userPlayer.score, remotePlayer.score, trofeos);

                    // If storing with the rival's id throws, the catch stores the result again
                    // with "-1" as the rival id.
                    try
                    {
                        if (netManager.isPrivate)
                        {
                            PrivateMatchFinishScreen(GetGameResult());
                        }
                        else
                        {
                            services.StoreMatchResult(GameResult.Lose, userPlayer.score, remotePlayer.score, netManager.GetRivalID());
                        }
                    }
                    catch
                    {
                        if (netManager.isPrivate)
                        {
                            PrivateMatchFinishScreen(GetGameResult());
                        }
                        else
                        {
                            services.StoreMatchResult(GameResult.Lose, userPlayer.score, remotePlayer.score, "-1");
                        }
                    }
                }
                
            }
            else
            {
                CancelLookingForOpponent(true);
            }
        }
        else
        {
            // receivedAfkSignal is checked so an AFK-triggered call never takes this winning path.
            if (gameEnded && rivalDisconnected && netManager != null && !receivedAfkSignal)
            {
                Debug.Log("Rival Disconnected before you Disconnected so you won");
                netManager.LeaveRoom();
                netManager.ResetStatus();
                userDisconnected = true;

                GameEventManager.ConnectionLostEvent();
                GameEventManager.GameEndEvent();
                AnalyticGameEventManager.GameWonDesconexionEvent();


                if (netManager.isPrivate)
                {
                    PrivateMatchFinishScreen(GetGameResult());
                }
                else
                {
                    services.StoreMatchResult(GameResult.Win, userPlayer.score, remotePlayer.score, netManager.GetRivalID());
                }
            }
            else
            {
                CancelLookingForOpponent(true);
            }


        }
    }

    /// <summary>
    /// Chooses how the match starts: private rooms report that the scene loaded, division 9 and up
    /// or offline mode get a bot after 2 s, and everyone else joins a random room.
    /// </summary>
    private void NetworkStart()
    {
        netManager = FindObjectOfType<NetworkManager>();
        netManager.gm = this;
        netManager.rc = FindObjectOfType<RivalChat>();

        if (netManager.isPrivate)
        {
            netManager.LoadedGameScenePrivateMatch();
        }
        else
        {
            if (User.userDivision >= 9 || Config.isOfflineMode)
            {
                StartCoroutine(StartWithBotBeginnerDiv());
            }
            else
            {
                netManager.JoinRandomRoom(0);
            }
        }
        
    }

    IEnumerator StartWithBotBeginnerDiv()
    {
        yield return new WaitForSeconds(2);
        StartGameWithBot();
    }

    /// <summary>
    /// Seconds left in the current turn, floored at 0. With turnTime 30 and 12 s elapsed it returns
    /// 18; after 35 s it returns 0.
    /// </summary>
    public float GetRemainingTime()
    {
        if (GameManager.turnTimeStartedAt + turnTime > Time.realtimeSinceStartup)
        {
            return (GameManager.turnTimeStartedAt + turnTime) - Time.realtimeSinceStartup;
        } else
        {
            return 0;
        }
    }

    /// <summary>
    /// Like GetRemainingTime but not floored, so it goes negative once the turn overruns; after 35
    /// s of a 30 s turn it is -5.
    /// </summary>
    public float GetTrueRemainingTime()
    {
        return (GameManager.turnTimeStartedAt + turnTime) - Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Fraction of the turn left, 0 to 1: 18 s left of 30 gives 0.6.
    /// </summary>
    public float GetRemainingTimePercent()
    {
        if (GameManager.turnTimeStartedAt + turnTime > Time.realtimeSinceStartup)
        {
            return ((GameManager.turnTimeStartedAt + turnTime) - Time.realtimeSinceStartup) / turnTime;
        } else
        {
            return 0;
        }
    }

    /// <summary>
    /// Always false once the game has ended. The remote player matches a negative turn and the user
    /// a positive one.
    /// </summary>
    public bool IsPlayerTurn(Player p)
    {
        if (gameEnded)
        {
            return false;
        }

        if (turn < 0 && p.Equals(remotePlayer))
        {
            return true;
        }

        if (turn > 0 && p.Equals(userPlayer))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called after ChangeTurn, so turn already names the side about to move. A rival turn disables
    /// hand outlines and draws a card after 1.5 s. A user turn raises max mana, outlines playable
    /// cards and lets the user's tokens attack. Nothing happens when turnNumber equals maxTurns*2.
    /// </summary>
    protected virtual void OutlinePlayersAndCards()
    {
        // Turn is on remote user
        if (turn < 0 && turnNumber != maxTurns * 2)
        {
            FindObjectOfType<HandManager>().DisableOutline();
            StartCoroutine(DrawCardsRoutine());
        }
        else if (turnNumber != maxTurns * 2)
        {
            userPlayer.IncreaseMaxMana();
            FindObjectOfType<HandManager>().DisableOutline();
            FindObjectOfType<HandManager>().OutlinePlayableCards();
            board.SetCanAttackToPlayerTokens();
        }
    }

    IEnumerator DrawCardsRoutine()
    {
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(FindObjectOfType<HandManager>().DrawOneCard());
    }

    /// <summary>
    /// With halves enabled, halftime comes when turnNumber reaches maxTurns*2 (14 for 7 turns).
    /// </summary>
    public virtual bool ShouldStartSecondHalf()
    {
        if (!Config.gameHasSecondHalf)
        {
            return false;
        }

        return turnNumber == maxTurns * 2;
    }

    

    /// <summary>
    /// The game ends at maxTurns*2 turns without halves, or at maxTurns*4+1 with them (29 for 7).
    /// The extra 1 is the increment StartSecondHalf adds.
    /// </summary>
    protected virtual bool ShouldEndGame()
    {
        if (!Config.gameHasSecondHalf)
        {
            return turnNumber == (maxTurns * 2);
        }

        return turnNumber == (maxTurns * 4) + 1;
    }

    /// <summary>
    /// Runs before the turn flips, so it judges the turn being ended, and only when it is the
    /// user's. Three timed-out turns in a row with no PlayCard or Fight push numTurnsTimeout past 2
    /// and trigger the AFK signal. Any turn that did not time out, or had an action, resets the
    /// count.
    /// </summary>
    protected void CheckIfTurnAFK()
    {
        if (IsPlayerTurn(userPlayer))
        {
            // User is playing
            if (turnDidTimeout && !didActionThisTurn)
            {
                numTurnsTimeout++;
                turnDidTimeout = false;
            }
            else
            {
                numTurnsTimeout = 0;
            }

            if (numTurnsTimeout > 2)
            {
                ReceivedAFKSignal();
            }

            didActionThisTurn = false;
        }

    }

    /// <summary>
    /// Ends the turn of whichever side holds it. It needs no turn end already running, no mulligan
    /// and the first draw done. It also returns while a play is animating, unless the end came from
    /// the remote side. The turn is counted and the ending side's turnsLeft decremented. The turn
    /// then flips, the new turn's board and clock are prepared, and the peer is told. Halftime and
    /// game end are checked last.
    /// </summary>
    public virtual void EndTurn()
    {
        if (!endingTurn && !isMulliganInProgress && handManager.isFirstDrawDone)
    {
        endingTurn = true;
        
            if (!gameStarted || (isPlayInProgress && !netManager.endTurnRemote))
            {
                endingTurn = false;
                return;
            }
            // Must come before the turn flips, because it asks whether the user is the side ending
            // this turn.
            CheckIfTurnAFK();

            // Counted before ShouldEndGame and ShouldStartSecondHalf, so ending turn 14 is what
            // triggers halftime for maxTurns 7.
            turnNumber++;

        // netManager.endTurnRemote marks an end of turn that arrived from the rival, so only that
        // case may end a turn the user does not hold.
        if (IsPlayerTurn(userPlayer) || netManager.endTurnRemote)
        {
            if (IsPlayerTurn(userPlayer))
            {
                userTurnsLeft--;
                GameEventManager.EndTurnEvent(userPlayer, turnNumber);
            }
            else
            {
                remoteTurnsLeft--;
                GameEventManager.EndTurnEvent(remotePlayer, turnNumber);
            }

            ChangeTurn();

            // The new turn's outlines and clock are skipped when the half or game is about to end,
            // since those paths reset the board themselves.
            if (!ShouldEndGame() && !ShouldStartSecondHalf())
            { 
                OutlinePlayersAndCards();
                    turnTimeStartedAt = Time.realtimeSinceStartup;

                    board.OutlineTokensAbleToAttack();
            }

            // Only locally ended turns are sent, so a turn end received from the rival is not
            // echoed back.
            if (!netManager.endTurnRemote)
            {
                netManager.SendTurnEndedEv();
            }
        }

        if (ShouldStartSecondHalf())
        {
            StartSecondHalf();
        }

        if (ShouldEndGame())
        {
            EndGame();
        }

            // Cleared so the next turn can start its own countdown graphic.
            finalseconds = false;
            endingTurn = false;
    }
    }

    /// <summary>
    /// Runs for the rest of the scene, about every 0.2 s. With 10 s or less left (animTime 8 + 2),
    /// it starts the countdown graphic for whoever holds the turn. When the user's clock runs out
    /// with no play animating and no turn end underway, it times the turn out and pauses 1 s so it
    /// does not fire again before EndTurn settles.
    /// </summary>
    IEnumerator CheckTurnTimeout()
    {
        bool check = true;
        

        while (check)
        {

            // The graphic waits 2 s before animating for animTime seconds, so starting at 10 s
            // left makes it finish roughly as the clock hits 0.
            if (IsPlayerTurn(userPlayer) && GetRemainingTime() <= animTime + 2 && !finalseconds && !isMulliganInProgress)
            {
                TimeAnim.SetActive(true);

                progressAnim = 0f;
                StartCoroutine(timeCountDownUser());
                finalseconds = true;
            }

            if (IsPlayerTurn(remotePlayer) && GetRemainingTime() <= animTime + 2 && !finalseconds && !isMulliganInProgress)
            {

                progressAnim = 0f;
                timeoutRivalRoutine = timeCountDownRival();
                StartCoroutine(timeoutRivalRoutine);
                finalseconds = true;
            }

            // Only the user's turn is timed out here; a rival who overruns is caught by
            // CheckRivalAFKRoutine at 1.3 times turnTime.
            yield return new WaitForSeconds(0.1f);

            // Si no es el turno del adversario
            if (!isPlayInProgress && IsPlayerTurn(userPlayer) && ((GameManager.turnTimeStartedAt + turnTime) <= Time.realtimeSinceStartup) && !isMulliganInProgress && !endingTurn)
            {
                
                // el turno del Jugador ha terminado, palante
                TurnDidTimeout();
                yield return new WaitForSeconds(1f);
                
            }
            else
            {
                yield return new WaitForSeconds(0.1f);

            }

            // Refreshed on every pass, so it holds the realtime of the loop's latest iteration.
            timeWhenBackgroundStarted = Time.realtimeSinceStartup;
        }
    
        

        

    }


    /// <summary>
    /// Bound to every EndTurn event. The rival countdown is stopped directly. Setting progressAnim
    /// to float.MaxValue ends the user countdown's loop at its next check, and both fills are
    /// cleared.
    /// </summary>
    void CancelTimeAnim(Player p, int turn)
    {
        TimeAnim.SetActive(false);
        
        if (timeoutRivalRoutine != null)
        {
            StopCoroutine(timeoutRivalRoutine);
            

        }
        // Also keeps the user countdown from animating if the turn ends during its initial 2 s
        // wait.
        progressAnim = float.MaxValue;
        countDownUser.fillAmount = 0f;
        countDownRival.fillAmount = 0f;
    }


        /// <summary>
        /// Raises HurryUpEvent, then after 2 s drains the user's ring over animTime seconds of
        /// frame time. Lerp clamps its factor, so the colour is fully red after 5 s (0.2 × 5 = 1).
        /// The fill is empty after about 6.7 s (0.15 × 6.67 ≈ 1). The rest of the 8 s holds the
        /// empty red ring.
        /// </summary>
        IEnumerator timeCountDownUser()
    {
        GameEventManager.HurryUpEvent();
        yield return new WaitForSeconds(2);
        TimeAnim.SetActive(false);

        countDownUser.fillAmount = 1f;
        countDownUser.color = OrangeColor;

        while (progressAnim < animTime)
        {
            countDownUser.color = Color.Lerp(OrangeColor, RedColor, animSpeedColor * progressAnim);
            countDownUser.fillAmount = Mathf.Lerp(1f, 0, animSpeed * progressAnim);

           

            yield return new WaitForEndOfFrame();

            progressAnim += Time.deltaTime;
        }

        countDownUser.color = RedColor;
        countDownUser.fillAmount = 0f;
        TimeAnim.SetActive(false);

        
    }

    /// <summary>
    /// Same timing as timeCountDownUser on the rival's ring, without the hurry-up event;
    /// CancelTimeAnim stops it through timeoutRivalRoutine.
    /// </summary>
    IEnumerator timeCountDownRival()
    {
        yield return new WaitForSeconds(2);
        TimeAnim.SetActive(false);

        countDownRival.fillAmount = 1f;
        countDownRival.color = OrangeColor;

        while (progressAnim < animTime)
        {
            countDownRival.color = Color.Lerp(OrangeColor, RedColor, animSpeedColor * progressAnim);
            countDownRival.fillAmount = Mathf.Lerp(1f, 0, animSpeed * progressAnim);


            yield return new WaitForEndOfFrame();

            progressAnim += Time.deltaTime;
        }
        countDownRival.fillAmount = 0f;
        countDownRival.color = RedColor;

        TimeAnim.SetActive(false);
    }

    /// <summary>
    /// turnDidTimeout lets the next CheckIfTurnAFK count this turn as idle unless an action
    /// happened.
    /// </summary>
    private void TurnDidTimeout()
    {
        turnDidTimeout = true;
        GameEventManager.TurnTimeoutEvent();
        AnalyticGameEventManager.MovementTimeoutEvent();
        finalseconds = false;
        EndTurn();
    }

    /// <summary>
    /// Spends the card's cost from its owner's mana: 5 mana and a cost-3 card leave 2. Magic cards
    /// are recorded as used and removed from the hand. Only the user's own plays are recorded and
    /// sent to the peer, so remotely applied plays are not echoed.
    /// </summary>
    public virtual void PlayCard(Card card, Cell cell, PlayerToken target = null)
    {
        didActionThisTurn = true;

        card.owner.SetCurrentMana(card.owner.GetCurrentMana() - card.GetManaCost());
        GameEventManager.PlayCardEvent(card, cell, target);

        if (card is CardMagic)
        {
            CardMagic magic = (CardMagic)card;
            handManager.RegisterUsedMagic(magic.data.id);
            handManager.DestroyCard(card);
        }

        if (card.owner.Equals(userPlayer))
        {
            handManager.RegisterUsedCard(card.data.id);
            netManager.SendCardPlayedEv(card, cell, target);
        }

    }

    public virtual void PlaySkill(CardData skillHolder, PlayerToken target = null)
    {
        netManager.SendSkillPlayedEv(skillHolder, target);

    }

    /// <summary>
    /// Applies the rival's played card to the remote player and logs it with GameRecorder at the
    /// board's rival cell.
    /// </summary>
    public void RemotelyPlayCard(CardData cd, int tablePosition)
    {
        remotePlayer.PlayCardRemotely(cd, tablePosition);
        GameRecorder.SendTokenCardPlayedEv(cd, board.rivalCell, null);
    }

    public void RemotelyPlayMagicCard(int cardID, int targetId)
    {
        remotePlayer.PlayCardMagicRemotely(cardID, targetId);
        GameRecorder.SendMagicCardPlayedEv(cardID, targetId);
    }

    public void RemotelyPlaySkill(int cardID, int targetId)
    {
        StartCoroutine(RemotelyPlaySkillRoutine(cardID, targetId));
        GameRecorder.SendSkillPlayedEv(cardID, targetId);
    }

    /// <summary>
    /// The 0.5 s delay runs before the rival's skill is applied, while GameRecorder logs it at
    /// once.
    /// </summary>
    IEnumerator RemotelyPlaySkillRoutine(int cardID, int targetId)
    {
        yield return new WaitForSeconds(0.5f);
        remotePlayer.PlaySkillRemotely(cardID, targetId);
    }

    /// <summary>
    /// Marks the attacker as spent for this turn and counts as an action for AFK tracking. The
    /// fight itself is resolved by listeners of AttackPlayerEvent; only the peer is sent the attack
    /// here.
    /// </summary>
    public virtual void Fight(PlayerToken attacker, PlayerToken defender)
    {
        didActionThisTurn = true;

        attacker.SetCanAttack(false);
        attacker.SetAttackedThisTurn(true);

        GameEventManager.AttackPlayerEvent(attacker, defender);

        netManager.SendAttackEv(attacker, defender);
    }

    /// <summary>
    /// Increments before returning, so after Start resets it the first id handed out is 1.
    /// </summary>
    public int GetNextTokenId()
    {
        nextTokenId++;
        return nextTokenId;
    }

    /// <summary>
    /// Resolves an attack received from the rival by token ids, doing nothing if the board or
    /// either token cannot be found. Unlike Fight, it resolves the fight here on the board.
    /// </summary>
    public void AttackFromRemote(int attackerId, int defenderId)
    {
        if (board == null) { return; }

        PlayerToken attacker = board.GetTokenById(attackerId);
        PlayerToken defender = board.GetTokenById(defenderId);

        if (attacker == null || defender == null) { return; }

        GameEventManager.AttackPlayerEvent(attacker, defender);

        board.Fight(attacker, defender, false);

        attacker.SetCanAttack(false);
        attacker.SetAttackedThisTurn(true);
        GameRecorder.SendAttackEv(attackerId, defenderId);
    }

    /// <summary>
    /// Only tokens not owned by a UserPlayer may hit the user's keeper. Damage applies at once,
    /// while the keeper's display refreshes 0.4 s later through UpdateInterfaceRoutine. The attack
    /// animation is given the attack value negated.
    /// </summary>
    public void AttackKeeperFromRemote(int attackerId)
    {
        PlayerToken attacker = board.GetTokenById(attackerId);

        if (attacker != null && !(attacker.owner is UserPlayer))
        {
            GameEventManager.AttackKeeperEvent(attacker, userKeeper);

            userKeeper.ReceiveDamage(attacker.data.attack);
            StartCoroutine(UpdateInterfaceRoutine(userKeeper));
            attacker.AnimateAttack(userKeeper.transform.position, attacker.data.attack * -1);


            attacker.SetCanAttack(false);
            attacker.SetAttackedThisTurn(true);
            GameRecorder.SendAttackKeeperEv(attackerId);
        }
    }

    public IEnumerator UpdateInterfaceRoutine(Keeper keep)
    {
        yield return new WaitForSeconds(0.4f);
        keep.UpdateInterfaceData();
    }

    /// <summary>
    /// Local keeper attack: marks the token as spent and notifies listeners and the peer; no damage
    /// is applied in this method.
    /// </summary>
    public virtual void AttackKeeper(PlayerToken token)
    {
        token.SetCanAttack(false);
        token.SetAttackedThisTurn(true);

        GameEventManager.AttackKeeperEvent(token, remoteKeeper);

        netManager.SendAttackKeeperEv(token);
    }

    /// <summary>
    /// Leaves any network room before loading the Home scene.
    /// </summary>
    public void LoadHome()
    {
        if (netManager != null)
        {
            netManager.LeaveRoom();
            netManager.ResetStatus();
        }

        EventManager.SceneLoadingStartedEvent();
        SceneManager.LoadScene("Home");
    }

    void CheckRivalAFK()
    {
        StartCoroutine(CheckRivalAFKRoutine());
    }

    /// <summary>
    /// Polls every 0.3 s until the game ends or becomes a bot game. On the first AFK detection it
    /// ends the game in the user's favour and stops.
    /// </summary>
    IEnumerator CheckRivalAFKRoutine()
    {
        while (!gameEnded && !isBotGame)
        {
            if ((gameStarted && IsPlayerTurn(remotePlayer) && IsAFKTooLong()) || (isMulliganInProgress && IsAFKTooLong()))
            {
                RivalAFKEndGame();
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// During the mulligan, the rival counts as AFK only when the user has finished it, the rival
    /// has not, and more than 20 s have passed since the user finished. Outside the mulligan, the
    /// current turn must have run longer than 1.3 times turnTime: 39 s for a 30 s turn.
    /// </summary>
    bool IsAFKTooLong()
    {
        if (isMulliganInProgress && !mul.isRivalEnded && mul.isUserEnded && mul.timeMulliganEnded + 20 < Time.realtimeSinceStartup)
        {
            Debug.Log("Rival's mulligan took too long");
            return true;
        }
        else
        {
            return (!isMulliganInProgress && ((Time.realtimeSinceStartup - turnTimeStartedAt) > (turnTime * 1.3f)));
        }
    }

    /// <summary>
    /// Checks the component and its GameObject against Unity's destroyed-object null before
    /// starting the matchmaking timeout loop.
    /// </summary>
    public void StartMatchmakingCountdown()
    {
        if (this != null && this.gameObject != null)
        {
            checkMatchmaking = true;
            StartCoroutine(CheckMatchMakingTimeout());
        }
    }

    /// <summary>
    /// Once maxTimeMatchmaking passes since netManager.timeStarted (measured in Time.time), it
    /// waits 3 s and ends the search animation. If checkMatchmaking is still set, it starts a bot
    /// game. finishSearchAnim clears that flag when a real rival is found, so the two cannot both
    /// start a match.
    /// </summary>
    IEnumerator CheckMatchMakingTimeout()
    {

        while (checkMatchmaking && (!gameStarted || !isMulliganInProgress))
        {

            if (Time.time - netManager.timeStarted > maxTimeMatchmaking)
            {
                
                yield return new WaitForSeconds(3f);
                if (anim != null)
                {
                    anim.finishAnim();
                }

                if (checkMatchmaking)
                {
                    if (!gameStarted || !isMulliganInProgress)
                    {

                        checkMatchmaking = false;

                        StartGameWithBot(); 
                    }
                    
                }
               
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Entry point once an opponent, real or bot, is settled. The rival image and keeper are
    /// refreshed only when a FacebookFacade and netManager exist. Then the matchmaking timeout is
    /// disarmed and the search animation finished. The versus animation follows, and the mulligan
    /// starts about 8.5 s after this call (1 + 2 + 1 + 4.5).
    /// </summary>
    public void finishSearchAnim(int turnPhase)
    {
        FacebookFacade currentFBFacade = FindObjectOfType<FacebookFacade>();
        if (currentFBFacade != null && netManager != null)
        {
            currentFBFacade.LoadRivalImage(netManager.GetRivalFbId(), null);
            
            InitKeepers();
        }


        checkMatchmaking = false;

        if (gameObject != null)
        {
            StartCoroutine(finishSearchAnimRoutine(turnPhase));
        }
    }

    IEnumerator finishSearchAnimRoutine(int turnPhase)
    {
        yield return new WaitForSeconds(1f);

        anim.finishAnim();

        yield return new WaitForSeconds(2f);

        startVersusAnim(turnPhase);
    }

    /// <summary>
    /// Closes and hides any Photon room so no one else joins, clears the rival id and leaves.
    /// Errors during that are swallowed so the bot game still starts. The starting side is a coin
    /// flip: Random.value of 0.5 or more lets the user move first.
    /// </summary>
    void StartGameWithBot()
    {
        Debug.Log("Matchmaking timedout : " + maxTimeMatchmaking + ", starting with BOT");

        AnalyticGameEventManager.BeginGameWithBotEvent();
        isBotGame = true;
        try
        {
            if (PhotonNetwork.room != null) 
            {
                PhotonNetwork.room.IsVisible = false;
                PhotonNetwork.room.IsOpen = false;
            }
            if (netManager != null)
            {
                netManager.rivalID = string.Empty;
                netManager.LeaveRoom();
            }
        }
        catch
        {
        }

        if (UnityEngine.Random.value >= 0.5)
        {
            finishSearchAnim(1);
        }
        else
        {
            finishSearchAnim(-1);
        }
        GameEventManager.BotGameStartedEvent();

    }

    /// <summary>
    /// Tells the peer it was judged AFK, then ends the game through the rival-disconnect path.
    /// </summary>
    void RivalAFKEndGame()
    {
        Debug.Log("RIVAL AFK");
        netManager.SendRivalAFKEv();
        RivalDisconnected();
        
    }




    /// <summary>
    /// Setting receivedAfkSignal first makes RivalDisconnected ignore later calls and stops
    /// ConnectionLost from taking its rival-left-first winning path.
    /// </summary>
    public virtual void ReceivedAFKSignal()
    {
        Debug.Log("Received afk signal");
        receivedAfkSignal = true;
        ConnectionLost();
    }

    /// <summary>
    /// Starts the match with GameServices only when netManager exists, then plays the versus
    /// animation.
    /// </summary>
    public void startVersusAnim(int turnPhase)
    {
        if (netManager != null)
        {
            services.StartMatch(netManager.GetRivalID());
        }

        GameEventManager.VersusAnimStartedEvent();
        StartCoroutine(startVersusAnimRoutine(turnPhase));

    }

    /// <summary>
    /// After 1 s, the versus animation plays the trigger for the side that moves first and stays up
    /// for 4.5 s. The mulligan then starts with that same side.
    /// </summary>
    IEnumerator startVersusAnimRoutine(int turnPhase)
    {
        yield return new WaitForSeconds(1f);
        VersusAnim.SetActive(true);

        if (turnPhase > 0)
        {
            VersusAnim.GetComponent<Animator>().SetTrigger("UserStart");
        }
        else
        {
            VersusAnim.GetComponent<Animator>().SetTrigger("RivalStart");
        }

        VersusAnim.GetComponent<Animator>().enabled = true;

        yield return new WaitForSeconds(4.5f);

        VersusAnim.SetActive(false);



        StartMulligan(turnPhase);
    }

    public string GetRivalName()
    {
        return netManager.GetRivalName();
    }
}

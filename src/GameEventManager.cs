/*
 * Acts as a global, static publish-and-subscribe hub for match events: card play, attacks, damage,
 * goals, turns and halves, mulligan steps, match results, connection loss and illegal-action
 * notices. Each event has a public static raise method that takes the event's delegate into a
 * local, checks it for null and invokes it with the caller's arguments, so firing an event with no
 * subscribers does nothing. No instance state is kept, so the raise methods and subscriptions work
 * without any instance of this component in the scene. The class itself imposes no order on
 * events; it only forwards what callers pass in.
 */
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// Every member is static. A static event holds a reference to each subscribed handler's target
/// object until it is removed with -=, so subscribers must unsubscribe or they stay reachable after
/// they are no longer used.
/// </summary>
public class GameEventManager : MonoBehaviour {

    /// <summary>
    /// The defaults on target and isRemote only apply when a caller invokes a delegate of this type
    /// directly. PlayCardEvent below always passes all four values explicitly.
    /// </summary>
    public delegate void PlayCardEventHandler(Card c, Cell cell, PlayerToken target = null, bool isRemote = false);
    public delegate void AttackPlayerEventHandler(PlayerToken attacker, PlayerToken defender);
    public delegate void AttackKeeperEventHandler(PlayerToken attacker, Keeper keeper);
    public delegate void EndTurnEventHandler(Player playerEndingTurn, int newTurnNumber);
    public delegate void LastTurnEventHandler();
    public delegate void TokenSpawnEventHandler(PlayerToken token, Vector3 spawnPos);
    public delegate void CardSelectedHandler(Card c);
	public delegate void TokenSelectedHandler(PlayerToken token);
	public delegate void KeeperResetHandler(Keeper keeper);
	public delegate void SecondHalfStartEventHandler();
	public delegate void SearchOppenentEventHandler();
	public delegate void MagicAnimFinishedEventHandler();
    /// <summary>
    /// The second parameter is a Vector3 position, despite its name, so handlers get a location
    /// rather than a token object.
    /// </summary>
    public delegate void CardSkillTriggeredHandler(StateEffectBase type, Vector3 token);
	public delegate void SkillPlayedHandler(Vector3 fromPos, Vector3 toPos, Color col);
    public delegate void PlayerSkillPlayedHandler(Skill target);
    public delegate void CanEndTurnEventHandler();
    public delegate void StoreMatchResultHandler();
	/// <summary>
	/// A boxReward of null is allowed, and it is the default when StoreMatchResultDidCallBackEvent
	/// is called without a reward.
	/// </summary>
	public delegate void StoreMatchResultDidCallBackHandler (GameResult res, int cash, BoxData boxReward = null);

    /// <summary>
    /// Because these are C# events, code outside this class can only add or remove handlers. Firing
    /// them is possible only through the static raise methods further down.
    /// </summary>
    public static event PlayCardEventHandler PlayedCard;
    public static event AttackPlayerEventHandler AttackPlayer;
    public static event AttackKeeperEventHandler AttackKeeper;
    public static event EndTurnEventHandler EndTurn;
    public static event LastTurnEventHandler LastTurn;
    public static event TokenSpawnEventHandler TokenSpawned;
    public static event CardSelectedHandler CardSelected;
    /// <summary>
    /// CardSelected, CardUnselected and PopUpBigCard share one handler type, so a single method
    /// with a Card parameter can subscribe to any of the three.
    /// </summary>
    public static event CardSelectedHandler CardUnselected;
    public static event TokenSelectedHandler TokenSelected;
    public static event TokenSelectedHandler TokenUnselected;
    public static event CardSelectedHandler PopUpBigCard;
    public static event TokenSelectedHandler EnemyTokenPressed;
    public static event KeeperResetHandler KeeperReset;
	public static event SecondHalfStartEventHandler SecondHalfStart;
	public static event SearchOppenentEventHandler SearchOppenent;
	public static event MagicAnimFinishedEventHandler MagicAnimFinished;
    public static event CardSkillTriggeredHandler CardSkillTriggered;
	public static event SkillPlayedHandler SkillPlayed;
    public static event PlayerSkillPlayedHandler PlayerSkillPlayed;
    public static event CanEndTurnEventHandler CanEndTurn;

    /// <summary>
    /// StoreMatchResultDidFinish and StoreMatchStarttDidFinish share StoreMatchResultHandler.
    /// StoreMatchResultDidCallBack is a separate event that carries the result, cash and optional
    /// box.
    /// </summary>
    public static event StoreMatchResultHandler StoreMatchResultDidFinish;
	public static event StoreMatchResultDidCallBackHandler StoreMatchResultDidCallBack;
	public static event StoreMatchResultHandler StoreMatchStarttDidFinish;

    /// <summary>
    /// The delegate type may be declared after the event that uses it. C# resolves member types
    /// regardless of the order they are declared in.
    /// </summary>
    public static event DamageToPlayerEventHandler DamageToPlayer;
    public delegate void DamageToPlayerEventHandler(PlayerToken target, int amount);

    public static event DamageToKeeperEventHandler DamageToKeeper;
    public delegate void DamageToKeeperEventHandler(Keeper target, int amount);

    public static event PlayerDeathEventHandler PlayerDeath;
    public delegate void PlayerDeathEventHandler(PlayerToken target);

    public static event GoalEventHandler Goal;
    public delegate void GoalEventHandler(Player playerScoring);

    public static event HalfEndEventHandler HalfEnd;
    public delegate void HalfEndEventHandler();

    public static event GameStartEventHandler GameStart;
    public delegate void GameStartEventHandler(int turnPhase);

    public static event GameEndEventHandler GameEnd;
    public delegate void GameEndEventHandler();

    public static event TurnTimeoutEventHandler TurnTimeout;
    /// <summary>
    /// TurnTimeout, FinalSeconds and HurryUp all use the parameterless TurnTimeoutEventHandler, so
    /// each one only signals that its moment happened.
    /// </summary>
    public static event TurnTimeoutEventHandler FinalSeconds;
    public delegate void TurnTimeoutEventHandler();

    public static event MulliganEventHandler MulliganStarted;
    public static event MulliganEventHandler MulliganEnded;
    public static event MulliganEventHandler RivalMulliganEnded;
    public delegate void MulliganEventHandler();

    /// <summary>
    /// The win, draw and loss events share one signature. The third value is forwarded unchanged
    /// from whatever the raise method receives.
    /// </summary>
    public static event GameEndWithResultEventHandler GameWin;
    public static event GameEndWithResultEventHandler GameDraw;
    public static event GameEndWithResultEventHandler GameLost;
    public delegate void GameEndWithResultEventHandler(int homeScore, int rivalScore, int stars);

	/// <summary>
	/// RivalDisconnected, RivalSurrendered, UserSurrendered, ConnectionLost and BotGameStarted
	/// reuse the parameterless GameEndEventHandler, though each is a separate event with its own
	/// subscriber list.
	/// </summary>
	public static event GameEndEventHandler RivalDisconnected;
	public static event GameEndEventHandler RivalSurrendered;
	public static event GameEndEventHandler UserSurrendered;
    public static event GameEndEventHandler ConnectionLost;

    public static event CancelLookingForOpponentHandler CancelLookingForOpponent;
    public delegate void CancelLookingForOpponentHandler(bool error);

    public static event VersusEventHandler VersusAnimStarted;
    public delegate void VersusEventHandler();

    public static event GameEndEventHandler BotGameStarted;

    /// <summary>
    /// These three events take no arguments. A listener learns which rule blocked the attack only
    /// from which event fired.
    /// </summary>
    public static event PlayerActionIllegalHandler CantAttackDizzy;
    public static event PlayerActionIllegalHandler CantAttackAlreadyAttacked;
    public static event PlayerActionIllegalHandler CantAttackTaunt;
    public delegate void PlayerActionIllegalHandler();

    public static event TurnTimeoutEventHandler HurryUp;

    public static event MulliganEventHandler MulliganCardSwap;
    public static event MulliganEventHandler MulliganCardSelected;
    public static event MulliganEventHandler MulliganConfirmChange;

    /// <summary>
    /// Each raise method follows the same pattern. It reads the event once into a local, and only
    /// invokes it if at least one handler is attached. Handlers run synchronously on the caller's
    /// thread, in the order they were added. An exception thrown by one handler propagates to the
    /// caller and stops the handlers after it.
    /// </summary>
    public static void CanEndTurnEvent()
    {
        // Copying to a local first means that a handler removed between the null check and the
        // call cannot turn the event null mid-call. The invocation list seen at the check is the
        // one that runs.
        CanEndTurnEventHandler tmp = CanEndTurn;
        if (tmp != null)
            tmp();
    }

    public static void MulliganCardSwapEvent() {
        MulliganEventHandler tmp = MulliganCardSwap;
        if (tmp != null)
            tmp();
    }

    public static void MulliganCardSelectedEvent() {
        MulliganEventHandler tmp = MulliganCardSelected;
        if (tmp != null)
            tmp();
    }

    public static void MulliganConfirmChangeEvent() {
        MulliganEventHandler tmp = MulliganConfirmChange;
        if (tmp != null)
            tmp();
    }

    /// <summary>
    /// Raises PlayedCard, not an event named PlayCard. Callers may omit target and isRemote, which
    /// then reach handlers as null and false.
    /// </summary>
    public static void PlayCardEvent(Card c, Cell cell, PlayerToken target = null, bool isRemote = false)
    {
        PlayCardEventHandler tmp = PlayedCard;
        if (tmp != null)
            tmp(c, cell, target, isRemote);
    }

    public static void LastTurnEvent()
    {
        LastTurnEventHandler tmp = LastTurn;
        if (tmp != null)
            tmp();
    }

	public static void MagicAnimFinishedEvent()
	{
		MagicAnimFinishedEventHandler tmp = MagicAnimFinished;
		if(tmp != null)
			tmp();
	}

	public static void KeeperResetEvent(Keeper keeper)
	{
		KeeperResetHandler tmp = KeeperReset;
		if(tmp != null)
			tmp(keeper);
	}
	
    /// <summary>
    /// Raises TokenSpawned. The token and spawnPos values are passed straight through without
    /// checks, so a null token reaches handlers as null.
    /// </summary>
    public static void SpawnTokenEvent(PlayerToken token, Vector3 spawnPos)
    {
        TokenSpawnEventHandler tmp = TokenSpawned;
        if (tmp != null)
            tmp(token, spawnPos);
    }

    public static void AttackPlayerEvent(PlayerToken attacker, PlayerToken defender)
    {
        AttackPlayerEventHandler tmp = AttackPlayer;
        if (tmp != null)
            tmp(attacker, defender);
    }

   


    public static void AttackKeeperEvent(PlayerToken attacker, Keeper keeper)
    {
        AttackKeeperEventHandler tmp = AttackKeeper;
        if (tmp != null)
            tmp(attacker, keeper);
    }

    public static void CardSelectedEvent(Card c)
    {
        CardSelectedHandler tmp = CardSelected;
        if (tmp != null)
            tmp(c);
    }

    public static void PopUpBigCardEvent(Card c)
    {
        CardSelectedHandler tmp = PopUpBigCard;
        if (tmp != null)
            tmp(c);
    }

    public static void CardUnSelectedEvent(Card c)
    {
        CardSelectedHandler tmp = CardUnselected;
        if (tmp != null)
            tmp(c);
    }

    public static void TokenSelectedEvent(PlayerToken t)
    {
        TokenSelectedHandler tmp = TokenSelected;
        if (tmp != null)
            tmp(t);
    }

	public static void EnemyTokenPressedEvent(PlayerToken t)
	{
		TokenSelectedHandler tmp = EnemyTokenPressed;
		if (tmp != null)
			tmp(t);
	}

    public static void TokenUnselectedEvent(PlayerToken t)
    {
        TokenSelectedHandler tmp = TokenUnselected;
        if (tmp != null)
            tmp(t);
    }

    /// <summary>
    /// Forwards the player ending the turn and the new turn number as given. No turn counter is
    /// kept or checked here.
    /// </summary>
    public static void EndTurnEvent(Player playerEndingTurn, int newTurnNumber)
    {
        EndTurnEventHandler tmp = EndTurn;
        if (tmp != null)
            tmp(playerEndingTurn, newTurnNumber);
    }

    /// <summary>
    /// The amount is forwarded unchanged, with no clamping or sign check, so handlers decide how
    /// zero or negative values are treated.
    /// </summary>
    public static void DamageToPlayerEvent(PlayerToken target, int amount)
    {
        DamageToPlayerEventHandler tmp = DamageToPlayer;
        if (tmp != null)
            tmp(target, amount);
    }

    public static void DamageToKeeperEvent(Keeper target, int amount)
    {
        DamageToKeeperEventHandler tmp = DamageToKeeper;
        if (tmp != null)
            tmp(target, amount);
    }

    public static void PlayerDeathEvent(PlayerToken target)
    {
        PlayerDeathEventHandler tmp = PlayerDeath;
        if (tmp != null)
            tmp(target);
    }

    public static void GoalEvent(Player playerScoring)
    {
        GoalEventHandler tmp = Goal;
        if (tmp != null)
            tmp(playerScoring);
    }

    public static void MulliganStartEvent()
    {
        MulliganEventHandler tmp = MulliganStarted;
        if (tmp != null)
            tmp();
    }

    public static void VersusAnimStartedEvent() {
        VersusEventHandler tmp = VersusAnimStarted;
        if (tmp != null)
            tmp();
    }

    public static void MulliganEndEvent()
    {
        MulliganEventHandler tmp = MulliganEnded;
        if (tmp != null)
            tmp();
    }

    public static void RivalMulliganEndEvent()
    {
        MulliganEventHandler tmp = RivalMulliganEnded;
        if (tmp != null)
            tmp();
    }

    public static void HalfEndEvent()
    {
        HalfEndEventHandler tmp = HalfEnd;
        if (tmp != null)
            tmp();
    }

	public static void SecondHalfStartEvent()
	{
		SecondHalfStartEventHandler tmp = SecondHalfStart;
		if (tmp != null)
			tmp();
	}

	/// <summary>
	/// The turnPhase integer is passed through as-is. Its meaning is defined by whoever raises and
	/// handles it.
	/// </summary>
	public static void GameStartEvent(int turnPhase)
    {
        GameStartEventHandler tmp = GameStart;
        if (tmp != null)
            tmp(turnPhase);
    }

    public static void GameEndEvent()
    {
        GameEndEventHandler tmp = GameEnd;
        if (tmp != null)
            tmp();
    }

	/// <summary>
	/// Raises StoreMatchResultDidFinish, whose name differs from this method's.
	/// </summary>
	public static void StoreMatchResultEvent()
	{
		StoreMatchResultHandler tmp = StoreMatchResultDidFinish;
		if (tmp != null)
			tmp();
	}

	/// <summary>
	/// Callers that omit boxReward send null to every StoreMatchResultDidCallBack handler.
	/// </summary>
	public static void StoreMatchResultDidCallBackEvent(GameResult res, int cash, BoxData boxReward = null)
	{
		StoreMatchResultDidCallBackHandler tmp = StoreMatchResultDidCallBack;
		if (tmp != null)
			tmp(res, cash, boxReward);
	}

	/// <summary>
	/// Raises StoreMatchStarttDidFinish. When subscribing, use that exact event name.
	/// </summary>
	public static void StoreMatchStartEvent()
	{
		StoreMatchResultHandler tmp = StoreMatchStarttDidFinish;
		if (tmp != null)
			tmp();
	}

    /// <summary>
    /// The starsWon argument becomes the handler's stars parameter. For example, GameWinEvent(2, 1,
    /// 3) calls each GameWin handler with (2, 1, 3).
    /// </summary>
    public static void GameWinEvent(int homeScore, int rivalScore, int starsWon)
    {
        GameEndWithResultEventHandler tmp = GameWin;
        if (tmp != null)
            tmp(homeScore, rivalScore, starsWon);
    }

    public static void GameDrawEvent(int homeScore, int rivalScore, int stars)
    {
        GameEndWithResultEventHandler tmp = GameDraw;
        if (tmp != null)
            tmp(homeScore, rivalScore, stars);
    }

    /// <summary>
    /// Raises GameLost. starsLost reaches handlers as their stars parameter, unchanged.
    /// </summary>
    public static void GameLoseEvent(int homeScore, int rivalScore, int starsLost)
    {
        GameEndWithResultEventHandler tmp = GameLost;
        if (tmp != null)
            tmp(homeScore, rivalScore, starsLost);
    }

	public static void RivalDisconnectedEvent()
	{
		GameEndEventHandler tmp = RivalDisconnected;
		if(tmp != null)
			tmp();
	}

    public static void ConnectionLostEvent()
    {
        GameEndEventHandler tmp = ConnectionLost;
        if (tmp != null)
            tmp();
    }

    public static void RivalSurrenderedEvent()
    {
        GameEndEventHandler tmp = RivalSurrendered;
        if (tmp != null)
            tmp();
    }

    public static void UserSurrenderedEvent()
    {
        GameEndEventHandler tmp = UserSurrendered;
        if (tmp != null)
            tmp();
    }

    public static void TurnTimeoutEvent()
    {
        TurnTimeoutEventHandler tmp = TurnTimeout;
        if (tmp != null)
            tmp();
    }

    public static void FinalSecondsEvent()
    {
        TurnTimeoutEventHandler tmp = FinalSeconds;
        if (tmp != null)
            tmp();
    }

    /// <summary>
    /// The error flag is forwarded as given, so the same event serves both a cancel with an error
    /// and one without.
    /// </summary>
    public static void CancelLookingForOpponentEvent(bool error)
    {
        CancelLookingForOpponentHandler tmp = CancelLookingForOpponent;
        if (tmp != null)
            tmp(error);
    }

    public static void BotGameStartedEvent()
    {
        GameEndEventHandler tmp = BotGameStarted;
        if (tmp != null)
            tmp();
    }

    public static void CantAttackDizzyEvent()
    {
        PlayerActionIllegalHandler tmp = CantAttackDizzy;
        if (tmp != null)
            tmp();
    }

    public static void CantAttackAlreadyAttackedEvent()
    {
        PlayerActionIllegalHandler tmp = CantAttackAlreadyAttacked;
        if (tmp != null)
            tmp();
    }

    public static void CantAttackTauntEvent()
    {
        PlayerActionIllegalHandler tmp = CantAttackTaunt;
        if (tmp != null)
            tmp();
    }

    public static void HurryUpEvent()
    {
        TurnTimeoutEventHandler tmp = HurryUp;
        if (tmp != null)
            tmp();
    }

	/// <summary>
	/// Raises SearchOppenent, which takes no arguments, so handlers receive no search details from
	/// this call.
	/// </summary>
	public static void SearchOppenentEvent()
	{
		SearchOppenentEventHandler tmp = SearchOppenent;
		if(tmp != null)
			tmp();
	}

    /// <summary>
    /// Forwards the effect and a world-space position. A Vector3 is a struct, so each handler
    /// receives its own copy of the position.
    /// </summary>
    public static void CardSkillTriggeredEvent(StateEffectBase type, Vector3 token) {
       CardSkillTriggeredHandler tmp = CardSkillTriggered;
        if (tmp != null)
            tmp(type, token);
    }

	/// <summary>
	/// Passes the start and end positions and a colour to SkillPlayed handlers. Nothing here checks
	/// that the two positions differ.
	/// </summary>
	public static void SkillPlayedEvent(Vector3 fromPos, Vector3 toPos, Color c) {
		SkillPlayedHandler tmp = SkillPlayed;
		if (tmp != null)
			tmp(fromPos, toPos, c);
	}

    /// <summary>
    /// Forwards the Skill reference to PlayerSkillPlayed handlers, which all receive the same
    /// object.
    /// </summary>
    public static void PlayerSkillPlayedEvent(Skill target) {
        PlayerSkillPlayedHandler tmp = PlayerSkillPlayed;
        if (tmp != null)
            tmp(target);
    }

}

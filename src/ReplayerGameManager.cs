/*
 * Replaces the normal match rules for replays. Players are counted as bots and only the user
 * keeper comes from local data. Skill plays do nothing, and surrendering simply goes back to
 * "Home". Turn counting follows the tutorial settings: the game ends after maxTurns*2 turns, or
 * after maxTurns*4+1 when Config.tutorialHasSecondHalf is set. Attacks and card plays update state
 * and raise events, but the replayed order of events comes from ReplayManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;

public class ReplayerGameManager : GameManager {
	
	// Use this for initialization
	void Start () {
		// A turn time of 9999 seconds.
		turnTime = 9999.0f;
		maxTurns = Config.maxTurns;
		// Both sides start with the same turn allowance; EndTurn spends one for whichever side
		// just played.
		userTurnsLeft = remoteTurnsLeft = maxTurns;
		InitKeepers();
		AnalyticScreensEventManager.BoardEvent();
		gameStarted = false;
		gameEnded = false;
		nextTokenId = 0;
		services = FindObjectOfType<GameServices>();
		isBotGame = true;
	}

	/// <summary>
	/// Starts the game. Id est, it starts the turn timer.
	/// </summary>
	public override void StartGame() {
		gameStarted = true;
		turnTimeStartedAt = Time.realtimeSinceStartup;
		GameEventManager.GameStartEvent(turn);
		AnalyticGameEventManager.BeginGameEvent(User.userDivision,User.userLevel,User.coins,User.cash);
		if (isSecondHalfStarted) {
			GameEventManager.SecondHalfStartEvent();
		}
	}
	protected override void InitKeepers() {
		// Only the user keeper is set here; ReplayManager loads both keepers from the recording.
		userKeeper.InitWithData(User.keeper);
	}
	/// <summary>
	/// Plays the card received. Trigger's card event.
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="cell">Cell.</param>
	/// <param name="target">Target.</param>
	public override void PlayCard(Card card, Cell cell, PlayerToken target = null) {
		// Mana is spent before the event is raised, so listeners already see the reduced value.
		card.owner.SetCurrentMana(card.owner.GetCurrentMana() - card.GetManaCost());
		GameEventManager.PlayCardEvent(card,cell,target,false);
		// A magic card is used up as soon as it is played: it is recorded and removed from the
		// hand. A player card is only recorded, and only for the user.
		if (card is CardMagic) {
			CardMagic cardMagic = ((CardMagic)card);
			handManager.RegisterUsedMagic(cardMagic.data.id);
			handManager.DestroyCard(card);
		}
		if (card.owner.Equals(userPlayer)) {
			handManager.RegisterUsedCard(card.data.id);
		}
	}
	public override void PlaySkill(CardData skillHolder,PlayerToken target = null) {
	}
	
	/// <summary>
	/// Surrender this instance.
	/// </summary>
	public override void Surrender() {
		EventManager.SceneLoadingStartedEvent();
		SceneManager.LoadScene("Home");
	}
	/// <summary>
	/// Ends the turn. Trigger's end turn event
	/// </summary>
	public override void EndTurn() {
		// The endingTurn flag blocks re-entry if EndTurn is called again while a turn change is in
		// progress.
		if (!endingTurn) {
			endingTurn = true;
			turnNumber++;
			// The side is checked before ChangeTurn, so the spent turn and the event go to the
			// player who just played.
			if (IsPlayerTurn(userPlayer)) {
				userTurnsLeft --;
				GameEventManager.EndTurnEvent(userPlayer,turnNumber);
			}
			else {
				remoteTurnsLeft --;
				GameEventManager.EndTurnEvent(remotePlayer,turnNumber);
			}
			ChangeTurn();
			OutlinePlayersAndCards();
			finalseconds = false;
			endingTurn = false;
		}
	}
	public override bool ShouldStartSecondHalf() {
		if (!Config.tutorialHasSecondHalf) {
			return false;
		}
		// With maxTurns 10 and the second half enabled, the second half starts at turn 20.
		return turnNumber == maxTurns*2;
	}
	protected override bool ShouldEndGame() {
		if (!Config.tutorialHasSecondHalf) {
			return turnNumber == maxTurns*2;
		}
		// With maxTurns 10, the game ends at turn 20 without a second half, or at turn 41 with
		// one.
		return turnNumber == ((maxTurns * 4) + 1);
	}
	/// <summary>
	/// Fight the specified attacker and defender. Trigger's attack event.
	/// </summary>
	/// <param name="attacker">Attacker.</param>
	/// <param name="defender">Defender.</param>
	public override void Fight(PlayerToken attacker,PlayerToken defender) {
		attacker.SetCanAttack(false);
		attacker.SetAttackedThisTurn(true);
		GameEventManager.AttackPlayerEvent(attacker,defender);
	}
	/// <summary>
	/// Attacks the keeper. Trigger's attackKeeper event.
	/// </summary>
	/// <param name="attacker">Attacker.</param>
	public override void AttackKeeper(PlayerToken attacker) {
		// A null attacker does nothing. Otherwise the remote keeper takes damage equal to the
		// attacker's attack, and the animation shows the same value as a negative number.
		if(attacker != null) {
			GameEventManager.AttackKeeperEvent(attacker,remoteKeeper);
			remoteKeeper.ReceiveDamage(attacker.data.attack);
			StartCoroutine(UpdateInterfaceRoutine(remoteKeeper));
			attacker.AnimateAttack(remoteKeeper.transform.position,attacker.data.attack * -1);
			attacker.SetCanAttack(false);
			attacker.SetAttackedThisTurn(true);
		}
	}
	protected override IEnumerator ShowSecondHalfOverlay() {
		// The overlay stays up for 3 seconds, and the mulligan step ends half a second after it is
		// hidden.
		yield return new WaitForSeconds(3.0f);
		secondHalfOverlay.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		OnMulliganEnded();
	}
	/// <summary>
	/// Ends the game. Trigger's endGame event.
	/// </summary>
	public override void EndGame() {
		// Reports the score as "user-remote", for example "2-1".
		OnboardingEventManager.GameTutorialResultEvent(userPlayer.score + "-" + remotePlayer.score);
		gameEnded = true;
		GameEventManager.GameEndEvent();
	}
	protected override void OutlinePlayersAndCards() {
		// On the rival's turn the outline is only cleared. At the half boundary (turn maxTurns*2)
		// neither branch grows mana or enables attacks.
		if (turn < 0 && turnNumber != (maxTurns * 2)) {
			FindObjectOfType<HandManager>().DisableOutline();
		}
		else {
			if (turnNumber != (maxTurns * 2)) {
				// Mana grows and attacks are enabled only when the turn passes to the user.
				userPlayer.IncreaseMaxMana();
				FindObjectOfType<HandManager>().DisableOutline();
				FindObjectOfType<HandManager>().OutlinePlayableCards();
				board.SetCanAttackToPlayerTokens();
			}
		}
	}
}

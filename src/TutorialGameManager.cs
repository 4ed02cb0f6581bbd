/*
 * Runs a scripted bot match for the tutorial. Start fixes a huge turn time, sets up keepers, loads
 * the tutorial lineup and hands control to the sequence manager. While a tutorial step is active,
 * the user cannot end a turn unless the step is an EndTurn one. Plays only spend mana and raise
 * events, fights and keeper attacks only mark the attacker, and skills do nothing. Ending the game
 * reports the score to onboarding and stores the match result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGameManager : GameManager {
	private TutorialSequenceManager ts;

	void Start () {
		// A very large turn time so the tutorial turn does not run out while the user reads.
		turnTime = 9999;
		FindObjectOfType<UserChat>().SetUserName(I18NDictionary.Get ("info", "you", "YOU"));
		userTurnsLeft = remoteTurnsLeft = maxTurns;
		
		InitKeepers ();

		CollectionManager cm = FindObjectOfType<CollectionManager> ();
		cm.LoadTutorialLineup ();

		AnalyticScreensEventManager.BoardEvent ();

		gameStarted = false;
		gameEnded = false;
		nextTokenId = 0;
		services = FindObjectOfType<GameServices> ();
		isBotGame = true;

		ts = FindObjectOfType<TutorialSequenceManager> ();
		// Starts the sequence chain last, after the lineup, services and flags are set up.
		ts.StartFirstSequence ();
	}

	public override void StartGame(){
		gameStarted = true;
		
		turnTimeStartedAt = Time.realtimeSinceStartup;
		GameEventManager.GameStartEvent (turn);
		
		AnalyticGameEventManager.BeginGameEvent (User.userDivision, User.userLevel, User.coins, User.cash);

		if(isSecondHalfStarted){
			GameEventManager.SecondHalfStartEvent();
		}
	}

	protected override void InitKeepers () {
		userKeeper.InitWithData(User.keeper);
		remoteKeeper.InitWithData(new KeeperData(2, "TutorialKeeper", 3));
	}

	public override void ReceivedAFKSignal(){}

	/// <summary>
	/// Deducts the card's mana cost and raises the play event. Magic cards are also registered as
	/// used and removed from the hand, and every card played by the user is registered as used.
	/// </summary>
	public override void PlayCard(Card card, Cell cell, PlayerToken target=null){
		card.owner.SetCurrentMana(card.owner.GetCurrentMana() - card.GetManaCost());
		
		GameEventManager.PlayCardEvent(card, cell, target);
		
		if(card is CardMagic){
			CardMagic m = (CardMagic)card;
			handManager.RegisterUsedMagic(m.data.id);
			handManager.DestroyCard(card);
		}
		if(card.owner.Equals(userPlayer)){
			handManager.RegisterUsedCard(card.data.id);
		}
	}

	public override void PlaySkill(CardData skillHolder, PlayerToken target=null){
	}

	/// <summary>
	/// Blocks the user from ending a turn while a tutorial step is active unless that step is
	/// EndTurn. The endingTurn flag guards against re-entry and is reset on the early return when
	/// the game hasn't started or a play is in progress.
	/// </summary>
	public override void EndTurn(){
		if (IsPlayerTurn (userPlayer) && ts.IsTutorialInProgress ()
		    && ts.GetCurrentSquenceType () != TutorialSequenceType.EndTurn) {
			return;	
		}

		if(!endingTurn){
			endingTurn = true;
			if(!gameStarted || isPlayInProgress){
				endingTurn = false;
				return;
			}
			
			turnNumber++;
			
			if(IsPlayerTurn(userPlayer)){
				userTurnsLeft--;
				GameEventManager.EndTurnEvent(userPlayer, turnNumber);
			} else {
				remoteTurnsLeft--;
				GameEventManager.EndTurnEvent(remotePlayer, turnNumber);
			}
			ChangeTurn();
			
			OutlinePlayersAndCards();
			turnTimeStartedAt = Time.realtimeSinceStartup;
			board.OutlineTokensAbleToAttack();
			
			// The second-half check runs before the end check. With maxTurns 5, the second half
			// starts at turnNumber 10 and the game ends at 21. Without a second half, the game
			// ends at 10.
			if(ShouldStartSecondHalf()){
				StartSecondHalf();
			}
			if(ShouldEndGame()){
				EndGame();
			}
			finalseconds = false;
			endingTurn = false;
		}
	}

	public override bool ShouldStartSecondHalf(){
		if (!Config.tutorialHasSecondHalf) {
			return false;		
		}
		return turnNumber == maxTurns * 2;
	}

	protected override bool ShouldEndGame(){
		if (!Config.tutorialHasSecondHalf) {
			return (turnNumber == maxTurns * 2);
		}
		return (turnNumber == maxTurns * 4 + 1);
	}

	public override void Fight(PlayerToken attacker, PlayerToken defender){
		attacker.SetCanAttack(false);
		attacker.SetAttackedThisTurn(true);
		GameEventManager.AttackPlayerEvent(attacker, defender);
	}

	public override void AttackKeeper(PlayerToken token){
		token.SetCanAttack(false);
		token.SetAttackedThisTurn(true);
		GameEventManager.AttackKeeperEvent(token, remoteKeeper);
	}

	/// <summary>
	/// Announces the SecondHalf step and leaves the overlay up for three seconds. After another
	/// half second it ends the mulligan and deals the second-half hand.
	/// </summary>
	protected override IEnumerator ShowSecondHalfOverlay(){
		TutorialEventManager.TutorialSequenceStartedEvent (TutorialSequenceType.SecondHalf, TutorialSequenceManager.currentSequenceId);
		
		yield return new WaitForSeconds(3);
		secondHalfOverlay.SetActive(false);
		yield return new WaitForSeconds(.5f);

		OnMulliganEnded();
		((TutorialHandManager)handManager).DrawSecondHalf();
	}

	/// <summary>
	/// Raises the tutorial-ended event before the game-end event. The score goes to onboarding as a
	/// text such as "3-1", and the result is stored with the fixed id "-1".
	/// </summary>
	public override void EndGame(){
		TutorialEventManager.TutorialEndedEvent ();

		OnboardingEventManager.GameTutorialResultEvent (userPlayer.score+"-"+remotePlayer.score);

		gameEnded = true;
		GameEventManager.GameEndEvent();

		GameResult res = GetGameResult ();
		services.StoreMatchResult (res, userPlayer.score, remotePlayer.score, "-1");
	}

	public void BlockUserKeeper(bool block = true){
		userKeeper.SetBlocked (block);
	}

	public void BlockRivalKeeper(bool block = true){
		remoteKeeper.SetBlocked (block);
	}
}

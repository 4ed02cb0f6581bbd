/*
 * Replays a recorded match from the JSON in the static dataRaw, which must be set before this
 * component starts. Start loads both lineups, player names, levels, keepers and the stadium, and
 * reads the result. It then sets who moves first and starts a coroutine that fires each recorded
 * event after its recorded delay. Events are "owner,type,arg,arg" strings separated by ';'. An
 * owner of "-1" stands for the rival, and each event is dispatched to the GameManager,
 * BoardManager or HandManager. After the last event, FinishGame raises the win, draw or lose event
 * stored in the recording.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ReplayManager : MonoBehaviour {
	public string userLineupPlayers;
	public string userLineupMagicCards;
	public string rivalLineupPlayers;
	public string rivalLineupMagicCards;
	/// <summary>
	/// Parallel to waitList: entry i of waitList is the delay in seconds before eventList[i] is
	/// played.
	/// </summary>
	public string[] eventList;
	public string[] waitList;
	public static JSONNode dataRaw;
	GameManager gm;
	BoardManager bm;
	private HandManager hm;
	CollectionManager cm;
	public GameResult result;
	/// <summary>
	/// Read before each wait, so switching speed takes effect from the next event onward.
	/// </summary>
	public bool isFastForward;
	public GameObject fastForwardButton;
	public GameObject backToNormalButton;
	protected bool isFirstTurn = true;

	public void ActivateFastForward() {
		isFastForward = true;
		backToNormalButton.SetActive(true);
		fastForwardButton.SetActive(false);
	}
	public void DisableFastForward() {
		isFastForward = false;
		backToNormalButton.SetActive(false);
		fastForwardButton.SetActive(true);
	}
	void Start () {
		gm = FindObjectOfType<GameManager>();
		cm = FindObjectOfType<CollectionManager>();
		bm = FindObjectOfType<BoardManager>();
		hm = FindObjectOfType<HandManager>();
		// Must run before SetFirstTurn and EventReproducer, because both read eventList.
		BuildLineups();
		SetUsersInfo();
		ParseGameResult();
		SetFirstTurn();
		GameEventManager.GameStartEvent(-1);
		StartCoroutine(EventReproducer());
	}
	void BuildLineups() {
		Debug.Log(dataRaw.Count);
		CollectionManager cm = FindObjectOfType<CollectionManager>();
		cm.LoadRivalCards(dataRaw["rivalPlayers"],dataRaw["rivalMagics"]);
		cm.LoadReplayUserCards(dataRaw["userPlayers"],dataRaw["userMagics"]);
		BuildEventList(dataRaw["events"].Value);
		BuildWaitList(dataRaw["waitTimers"].Value);
	}
	void BuildEventList(string eventsNodeString) {
		// Splits the recording into events, then reorders skill/play pairs before anything reads
		// the list.
		eventList = eventsNodeString.Split(';');
		SkillOrderFixer();
	}
	void BuildWaitList(string waitNodeString) {
		waitList = waitNodeString.Split(';');
	}
	void ParseGameResult() {
		// The number is cast straight to GameResult; a value outside Win, Draw and Lose raises
		// only GameEndEvent at the end.
		result = (GameResult)int.Parse(dataRaw["result"].Value);
	}
	void SetUsersInfo() {
		FindObjectOfType<UserChat>().userName.text = dataRaw["userName"].Value;
		FindObjectOfType<RivalChat>().userName.text = dataRaw["rivalName"].Value;
		FindObjectOfType<UserChat>().userLevel.text = I18NDictionary.Get("info","user_level","Level").ToUpper() + " " + dataRaw["userLevel"].Value;
		FindObjectOfType<RivalChat>().userLevel.text = I18NDictionary.Get("info","user_level","Level").ToUpper() + " " + dataRaw["rivalLevel"].Value;
		// Both keepers are built from the recorded id and hp, because the replay game manager
		// initialises only the user keeper itself.
		gm.remoteKeeper.InitWithData(new KeeperData(int.Parse(dataRaw["remoteKeeperId"].Value),"TutorialKeeper",int.Parse(dataRaw["remoteKeeperHp"].Value)));
		gm.userKeeper.InitWithData(new KeeperData(int.Parse(dataRaw["userKeeperId"].Value),"TutorialKeeper",int.Parse(dataRaw["userKeeperHp"].Value)));
		FindObjectOfType<StadiumBackgroundManager>().LoadStadium(int.Parse(dataRaw["division"].Value));
	}
	IEnumerator EventReproducer() {
		for (int i = 0; i < eventList.Length; i ++) {
			if (!isFastForward) {
				// Delays are parsed with the invariant culture, so "1.5" means 1.5 seconds on
				// every device locale. waitList needs at least as many entries as eventList.
				yield return new WaitForSeconds(float.Parse(waitList[i], System.Globalization.CultureInfo.InvariantCulture));
			}
			else {
				yield return new WaitForSeconds(0.5f);
			}
			ReproduceEvent(eventList[i]);
		}
		FinishGame();
	}
	void FinishGame() {
		GameEventManager.GameEndEvent();
		switch (result) {
			case GameResult.Win: 
				GameEventManager.GameWinEvent(gm.userPlayer.score,gm.remotePlayer.score,0);
			break;
			case GameResult.Draw: 
				GameEventManager.GameDrawEvent(gm.userPlayer.score,gm.remotePlayer.score,0);
			break;
			case GameResult.Lose: 
				GameEventManager.GameLoseEvent(gm.userPlayer.score,gm.remotePlayer.score,0);
			break;
		}
	}
	void ReproduceEvent(string eventRaw) {
		string[] eventArray = eventRaw.Split(',');
		// Any owner other than "-1" counts as the user. For example, "-1,5,3,7" is a rival attack
		// from token 3 on token 7.
		bool isUser = eventArray[0] != "-1";
		switch ((byte)int.Parse(eventArray[1])) {
			case 10:
				EvDrawCard(eventArray,isUser);
			break;
			case 11:
				EvDestroyCard(eventArray,isUser);
			break;
			case 1: //Play Card
				EvPlayCard(eventArray,isUser);
			break;
			case 8: // Magic Card
				EventMagicCard(eventArray,isUser);
			break;
			case 9: // Skill
				EventSkill(eventArray,isUser);
			break;
			case 5: // Attack
				EventAttackPlayer(eventArray,isUser);
			break;
			case 7:
				EventAttackKeeper(eventArray,isUser);
			break;
			case 6: // End turn
				EndTurn(isUser);
			break;
			// These event types are read but produce no action during playback, and unknown types
			// are ignored too.
			case 101:
			break;
			case 103:
			break;
			case 102:
			break;
			case 3:
			break;
			case 4:
			break;
			case 100:
			break;
			default:
			break;
		}
	}
	protected void EvDrawCard(string[] eventArray, bool isUser) {
		int type;
		int id;
		type = int.Parse(eventArray[2]);
		id = int.Parse(eventArray[3]);
		// Field 2 picks the deck: 1 draws a player card and any other value draws a magic card.
		// Both go to the hand with the id in field 3.
		if (type == 1) {
			hm.DrawCardReplay(id);
		}
		else {
			hm.DrawMagicCardReplay(id);
		}
	}
	protected void EvDestroyCard(string[] eventArray, bool isUser) {
		int id = int.Parse(eventArray[2]);
		hm.DestroyCardReplay(id);
	}
	protected void EvPlayCard(string[] eventArray, bool isUser) {
		int cardId;
		int cellId = 0;
		cardId = int.Parse(eventArray[2]);
		// A missing or non-numeric cell leaves cellId at 0. The rival's card is always played with
		// cell 0.
		int.TryParse (eventArray[3], out cellId);
		CardData card;
		if (!isUser) {
			card = cm.GetRivalPlayerById(cardId);
			gm.RemotelyPlayCard(card,0);
		}
		else {
			card = cm.GetReplayPlayerById(cardId);
			((UserPlayer)gm.userPlayer).PlayCardRemotely(card,cellId);
		}
	}
	protected void EventMagicCard(string[] eventArray, bool isUser) {
		int cardId;
		int targetId = 0;
		cardId = int.Parse(eventArray[2]);
		int.TryParse (eventArray[3], out targetId);
		if (!isUser) {
			gm.RemotelyPlayMagicCard(cardId,targetId);
		}
		else {
			((UserPlayer)gm.userPlayer).PlayCardMagicRemotely(cardId,targetId);
		}
	}
	protected void EventAttackKeeper(string[] eventArray, bool isUser) {
		int attackerId = int.Parse(eventArray[2]);
		if (!isUser) {
			gm.AttackKeeperFromRemote(attackerId);
		}
		else {
			gm.AttackKeeper(bm.GetTokenById(attackerId));
		}
	}
	protected void EventAttackPlayer(string[] eventArray, bool isUser) {
		int attackerId;
		int defenderId = 0;
		attackerId = int.Parse(eventArray[2]);
		// Unlike the skill and magic events, the defender must be a number here, or int.Parse
		// throws.
		defenderId = int.Parse(eventArray[3]);
		if (!isUser) {
			gm.AttackFromRemote(attackerId,defenderId);
		}
		else {
			// A user attack is applied through the board directly, while a rival attack goes
			// through the game manager.
			bm.Fight(bm.GetTokenById(attackerId),bm.GetTokenById(defenderId),false);
		}
	}
	protected void EventSkill(string[] eventArray, bool isUser) {
		int skillId = int.Parse(eventArray[2]);
		int targetId;
		// A skill without a target gets targetId 0, because TryParse writes 0 when it fails.
		int.TryParse (eventArray[3], out targetId);
		if (!isUser) {
			gm.RemotelyPlaySkill(skillId,targetId);
		}
		else {
			((UserPlayer)gm.userPlayer).PlaySkillRemotely(skillId,targetId);
		}
	}
	protected void EndTurn(bool isUser) {
		gm.EndTurn();
	}
	protected void SetFirstTurn() {
		// Only the first end-turn event (type 6) is used. Its owner started the match, so "-1"
		// gives the rival the opening turn (turn -1) and any other owner gives it to the user
		// (turn 1). Without an end-turn event, gm.turn keeps its value.
		for (int i = 0; i < eventList.Length; i ++) {
			string[] eventArray = eventList[i].Split(',');
			if ((byte)int.Parse(eventArray[1]) == 6) {
				if (eventArray[0] == "-1") {
					gm.turn = -1;
				}
				else {
					gm.turn = 1;
				}
				break;
			}
		}
	}
	protected void SkillOrderFixer() {
		// if a player activates a skill and chooses a target before playing the card we need to fix the order
		// so he first plays the card then activate skill and target.
		for (int i = 0; i < eventList.Length; i ++) {
			string[] eventArray = eventList[i].Split(',');
			try {
				// Example: "1,9,42,5;1,1,42,3" becomes "1,1,42,3;1,9,42,5", so card 42 is played
				// before its skill. The loop then moves to the skill in its new slot. An entry
				// that fails to parse is skipped by the empty catch.
				if ((byte)int.Parse(eventArray[1]) == 9) {
					if (i < eventList.Length -1) {
						string[] nextEventArray = eventList[i+1].Split(',');
						if ((byte)int.Parse(nextEventArray[1]) == 1) {
							if (nextEventArray[2] == eventArray[2]) {
								SwapEventsOnArray(i,i+1);
							}
						}
					}
				}
			}
			catch {
				
			}
		}
	}
	protected void SwapEventsOnArray(int fromIndex,int toIndex) {
		string eventAux = string.Empty;
		eventAux = eventList[fromIndex];
		eventList[fromIndex] = eventList[toIndex];
		eventList[toIndex] = eventAux;
	}
}

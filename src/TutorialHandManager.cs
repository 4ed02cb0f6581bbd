/*
 * Gives the tutorial a scripted hand built from the tutorial lineup. It deals player cards by mana
 * cost and fills the magic slots in lineup order. It also answers which card or magic card is
 * playable and which token a magic card can target. Card locking goes through the lock helpers,
 * and each change redraws the outlines.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialHandManager : HandManager {
	protected override void Start () {
		base.Start ();
		gm = FindObjectOfType<TutorialGameManager> ();
		
		CheckFirstDraw ();
	}

	/// <summary>
	/// Expects at least maxMagicCards lined-up magic cards, one for each slot. Each card's parent
	/// object is moved into an empty slot and reset to zero local position and unit scale.
	/// </summary>
	protected override void DrawFromMulligan(){
		DestroyAllCards ();
		List<CardData> cardsInHand = cm.GetLinedUpMagicCards();

		GetInitialCards ();

		for (int i = 0; i < maxMagicCards; i++) {
			magicCards[i] = CreateMagicFromData(cardsInHand[i], gm.userPlayer);
			Slot s = GetEmptyMagicSlot().GetComponent<Slot>();
			magicCards[i].gameObject.transform.parent.SetParent(s.transform);
			s.SetCard(magicCards[i].gameObject);
			magicCards[i].transform.parent.transform.localPosition = Vector3.zero;
			magicCards[i].transform.parent.transform.localScale = Vector3.one;
		}
	}

	public void DrawSecondHalf(){
		CheckFirstDraw ();
	}

	/// <summary>
	/// Slot i gets the first lineup card costing at most i + 1, with no check against cards already
	/// dealt. For example, if the first lineup card costs 1, every slot gets a copy of it.
	/// </summary>
	void GetInitialCards(){
		List<CardData> allLinedUpCards = cm.GetLinedUpPlayerCards();
		
		for (int i = 0; i < maxCards; i++) {
			for (int j = 0; j < allLinedUpCards.Count; j++) {
				if(allLinedUpCards[j].mana <= i + 1){
					cards[i] = CreateCardFromData(allLinedUpCards[j]);
					break;
				}
			}
		}
	}

	public Card GetPlayableCard(){
		foreach (Card c in cards) {
			if (c	!= null && c.CanBePlayed(gm.userPlayer) && c.HasEnoughMana()) {
				return c;
			}
		}
		return null;
	}

	public Card GetPlayableMagic(){
		foreach (CardMagic c in magicCards) {
			if (c	!= null && c.CanBePlayed(gm.userPlayer) && c.HasEnoughMana()) {
				return c;
			}
		}

		return null;
	}

	/// <summary>
	/// Looks through playable magic cards in order, checking the user's tokens before the rival's.
	/// It returns the first token any of them can target, so the target may belong to a later card
	/// than the one GetPlayableMagic returns.
	/// </summary>
	public PlayerToken GetTargetForMagic(){
		foreach (CardMagic c in magicCards) {
			if (c	!= null && c.CanBePlayed(gm.userPlayer) && c.HasEnoughMana()) {
				foreach(PlayerToken t in bm.GetUserTokens()){
					if(c.CanTarget(t)){
						return t;
					}
				}
				foreach(PlayerToken t in bm.GetRivalTokens()){
					if(c.CanTarget(t)){
						return t;
					}
				}
			}
		}
		return null;
	}

	public void BlockAllCards(){
		foreach (Card c in cards) {
			if (c != null) {
				c.SetBlocked (true);
			}
		}
		foreach (CardMagic c in magicCards) {
			if(c != null){
				c.SetBlocked(true);
			}
		}
		RefreshOutlines ();
	}

	public void UnBlockAllCards(){
		foreach (Card c in cards) {
			if (c != null) {
				c.SetBlocked (false);
			}
		}
		foreach (CardMagic c in magicCards) {
			if(c != null){
				c.SetBlocked(false);
			}
		}
		RefreshOutlines ();
	}

	/// <summary>
	/// Matches by reference in both the player and magic arrays, so a card that isn't in the hand
	/// unblocks nothing.
	/// </summary>
	public void UnBlockCard(Card c){
		foreach (Card card in cards) {
			if (card != null && card == c) {
				card.SetBlocked (false);
			}
		}
		foreach (CardMagic m in magicCards) {
			if(m != null && m == c){
				m.SetBlocked(false);
			}
		}
		RefreshOutlines ();
	}

	public void RefreshOutlines(){
		OutlinePlayableCards ();
	}
}

/*
 * Drives the tutorial opponent. It builds a small hand from the rival lineup on every query and
 * plays the best-rated card repeatedly until nothing rates above zero. It keeps attacking only
 * while the user leads by two or more. Skills are never played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBotAI : BotAI {
	protected override void Start(){
		base.Start();
		gm = FindObjectOfType<TutorialGameManager>();
	}

	/// <summary>
	/// Rebuilds the hand on each call. Slot i takes the first lineup card costing at most i + 1
	/// that isn't already taken or on the field, so the hand holds up to three cards. For example,
	/// with costs 2, 1, 3 the slots get the cost-1 card, then the cost-2 card, then the cost-3
	/// card.
	/// </summary>
	protected override List<CardData> GetCardsInHand(){
		List<CardData> cardsInHand = new List<CardData> ();
		CardData[] allLinedUpCards = new CardData[8];
		cm.rivalLineupCards.Values.CopyTo (allLinedUpCards, 0);

		for (int i = 0; i < 3; i++) {
			foreach (CardData cd in allLinedUpCards){
				if (cd != null && cd.mana <= i + 1 && !cardsInHand.Contains (cd) && !IsPlayerOnField (cd.id)) {
					cardsInHand.Add (cd);
					break;
				}
			}
		}
		return cardsInHand;
	}

	protected override IEnumerator MakeCardPlays(){
		makingPlays = true;

		CardData cd = ChoosePlay ();
		while (cd != null) {
			if (cd != null) {
				if (cd.isPlayer) {
					gm.RemotelyPlayCard (cd, 0);
					RemoveCardFromHand (cd);
				} else {
					// Rating the magic play fills targetForMagic, and a target id of -1 is passed
					// when no target was found.
					RateMagicCardPlay(cd, true);
					
					int id = -1;
					if(targetForMagic != null){
						id = targetForMagic.id;
					}
					
					gm.RemotelyPlayMagicCard (cd.id, id);
					RemoveCardFromHand (cd);
				}
				mana -= cd.mana;
			}
			yield return new WaitForSeconds (timeBetweenPlays);
			cd = ChoosePlay ();
		}

		makingPlays = false;
	}

	protected override void PlaySkill(Skill s){
	}

	/// <summary>
	/// Only ratings strictly above zero are chosen, and ties keep the earlier card. A chosen player
	/// card is returned as a new CardData built from it, while magic cards are returned as the same
	/// object.
	/// </summary>
	public override CardData ChoosePlay(){
		List<CardData> cardsInHand = GetCardsInHand ();

		float maxRating = 0f;
		float rating = -1f;
		CardData chosenElement = null;
		foreach (CardData cd in cardsInHand) {
			rating = RateCardPlay (cd);
			if (rating > maxRating) {
				maxRating = rating;
				chosenElement = cd;
			}
		}

		if (chosenElement != null) {
			if (chosenElement.isPlayer) {
				return new CardData(chosenElement);
			}
			return chosenElement;
		}
		return null;
	}

	/// <summary>
	/// The first attack always runs. Further attacks need the last one to succeed and the user's
	/// score minus one to exceed the bot's: 3 to 1 continues (2 &gt; 1), but 2 to 1 stops (1 &gt; 1
	/// is false).
	/// </summary>
	protected override IEnumerator MakeAttacks(){
		makingPlays = true;

		bool didAttack = true;
		didAttack = DoAttackMovement ();
		while (didAttack && gm.userPlayer.score - 1 > gm.remotePlayer.score) {
			yield return new WaitForSeconds (timeBetweenPlays);
			didAttack = DoAttackMovement ();
		}
		
		makingPlays = false;
	}
}

/*
 * Runs the tutorial step that asks the user to pick a card not yet in the lineup. It shows an
 * overlay, blocks every card, unblocks the card the lineup manager returns as not lined up and
 * points the tutorial hand at it. A click on an unblocked card ends the step, and unselecting a
 * card sets the prompt and pointer up again.
 */
using UnityEngine;
using System.Collections;
using AssemblyCSharp;

public class SelectNotLinedUpCardSequence : LineupSequenceBase {

	private UIOverlayPRINOTRA overlay;
	private LineUpManager lm;

	void Start(){
		lm = FindObjectOfType<LineUpManager>();
	}

	void OnEnable(){
		LineUpEventManager.ClickCard += OnClickCard;
		LineUpEventManager.UnselectCard += OnUnselectedCard;
	}

	void OnDisable(){
		LineUpEventManager.ClickCard -= OnClickCard;
		LineUpEventManager.UnselectCard -= OnUnselectedCard;
	}

	public override void StartSequence(){
		StartCoroutine(StartSelectSequence());
	}

	public override LineupTutorialSequenceType GetSequenceType(){
		return LineupTutorialSequenceType.SelectCard;
	}

	private IEnumerator StartSelectSequence(){
		if(overlay == null){
			overlay = UIOverlayManager.CreateLineupInfoPopupTutorial(I18NDictionary.Get("lineup_tutorial", "select_not_linedup", "Select the card you want to use."));
		}
		yield return new WaitForSeconds(0.1f);

		// Blocking runs before the chosen card is unblocked, so that card is the only one left
		// clickable.
		BlockAllCards();
		LineupCard card = SelectCardNotLinedUp();
		TutorialPointerHand.LerpToPosition(card.transform.position, card.transform.position, 1, true);
	}

	public void BlockAllCards(){
		lm.SetBlockCards(true);
	}

	public LineupCard SelectCardNotLinedUp(){
		LineupCard card = lm.GetNotLinedUpCard();
		card.blocked = false;
		return card;
	}

	public void OnClickCard(GameObject c, int pos){
		// Clicks on blocked cards are ignored, so only the highlighted card ends the step.
		if(c.GetComponent<LineupCard>().blocked)
			return;
		TutorialPointerHand.Stop();
		overlay.Close();
		EndSequence();
	}

	public void OnUnselectedCard(){
		StartCoroutine(StartSelectSequence());
	}
}

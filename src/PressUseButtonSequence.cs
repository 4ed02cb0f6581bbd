/*
 * Runs the tutorial step that asks the user to press a card's use button. It shows an overlay
 * message, disables the info button of the card the lineup manager reports as unblocked, and moves
 * the tutorial hand onto that card's use button. Any card change event then stops the hand, closes
 * the overlay and ends the step; the handler is subscribed only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using AssemblyCSharp;
using UnityEngine.UI;

public class PressUseButtonSequence : LineupSequenceBase {

	private UIOverlayPRINOTRA overlay;
	private LineUpManager lm;

	void Start(){
		lm = FindObjectOfType<LineUpManager>();
	}

	void OnEnable(){
		LineUpEventManager.ChangeCard += OnChangingCard;
	}

	void OnDisable(){
		LineUpEventManager.ChangeCard -= OnChangingCard;
	}

	public override void StartSequence(){
		StartCoroutine(StartSelectSequence());
	}

	public override LineupTutorialSequenceType GetSequenceType(){
		return LineupTutorialSequenceType.SelectUseButton;
	}

	private IEnumerator StartSelectSequence(){
		// The overlay is created once and reused if the sequence starts again.
		if(overlay == null){
			overlay = UIOverlayManager.CreateLineupInfoPopupTutorial(I18NDictionary.Get("lineup_tutorial", "press_use_button", "Press the use button."));
		}
		// The 0.1 second wait comes after the overlay is created and before the card lookup.
		yield return new WaitForSeconds(0.1f);

		LineupCard c =  lm.GetUnblockedCard();
		// With the info button disabled, the use button is the card's only active control.
		c.infoButton.GetComponent<Button>().enabled = false;
		TutorialPointerHand.LerpToPosition(c.useButton.transform.position, c.useButton.transform.position, 1, true);
	}

	public void BlockAllCards(){
		lm.SetBlockCards(true);
	}

	public void OnChangingCard(GameObject c, int pos){
		TutorialPointerHand.Stop();
		overlay.Close();
		EndSequence();
	}
}

/*
 * Opens the tutorial with a welcome popup while the hand and the end-turn button are locked.
 * Closing the popup starts the game, ends the mulligan phase and raises the sequence-ended event.
 */
using UnityEngine;

public class WelcomeSequence : SequenceBase {
	public override TutorialSequenceType GetSequenceType(){
		return TutorialSequenceType.Welcome;
	}

	public override void StartSequence(){
		FindObjectOfType<TutorialHandManager> ().BlockAllCards ();
		BlockEndTurnButton ();

		UIOverlayManager.CreateInfoPopupWithAnimatedSpeaker(I18NDictionary.Get ("tutorial", "welcome_title", "Welcome to TOP STARS!"), I18NDictionary.Get ("tutorial", "welcome_message", "Hey! Let me explain the basics so that you can become the best coach ever."), ClosedOverlay);

		TutorialEventManager.TutorialSequenceStartedEvent (GetSequenceType (), TutorialSequenceManager.currentSequenceId);
	}

	public void ClosedOverlay(){
		// Any exception from starting the game is swallowed, so EndSequence still runs and the
		// tutorial moves on.
		try{
			TutorialGameManager gm = FindObjectOfType<TutorialGameManager>();
			gm.gameStarted = true;
			gm.OnMulliganEnded();

			TutorialEventManager.TutorialSequenceEndedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
		} catch{
		}
		EndSequence ();
	}

	private void BlockEndTurnButton(){
		EndTurnButton btn = FindObjectOfType<EndTurnButton> ();
		btn.SetEnabled (false);
	}
}

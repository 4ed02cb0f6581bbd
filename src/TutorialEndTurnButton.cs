/*
 * Keeps the end-turn button unusable during the tutorial except when a sequence asks for it. The
 * start of an EndTurn sequence forces the ready look. The start of a PlayerFree sequence marks the
 * tutorial over and re-runs the normal readiness check after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialEndTurnButton : EndTurnButton {
	/// <summary>
	/// Starts true and is cleared only by OnTutorialEnded, which this class reaches only through a
	/// PlayerFree sequence start.
	/// </summary>
	protected bool isTutorialInProgress = true;

	protected override void OnEnable() {
		base.OnEnable();
		TutorialEventManager.TutorialSequenceStarted += OnTutorialSequenceStarted;
	}

	protected override void OnDisable() {
		base.OnDisable();
		TutorialEventManager.TutorialSequenceStarted -= OnTutorialSequenceStarted;
	}

	protected void OnTutorialEnded(){
		isTutorialInProgress = false;
		StartCoroutine(CheckButtonRoutine());
	}

	/// <summary>
	/// Waits 0.1 seconds before checking, giving the board and hand a moment to settle after the
	/// tutorial ends.
	/// </summary>
	IEnumerator CheckButtonRoutine(){
		yield return new WaitForSeconds (0.1f);
		CheckSetEndTurnButtonAsReady ();
	}

	/// <summary>
	/// While the tutorial runs, the button is disabled and no ready visuals are shown. Afterwards
	/// it stays clickable and shows the ready sprite, glow and outline only after turn 0, and only
	/// when the board has no move left and the hand can't play.
	/// </summary>
	public override void CheckSetEndTurnButtonAsReady(){
		if (isTutorialInProgress) {
			UnityEngine.UI.Button button = endTurnButton.GetComponent<UnityEngine.UI.Button> ();
			button.interactable = false;
		} else {
			UnityEngine.UI.Button button = endTurnButton.GetComponent<UnityEngine.UI.Button> ();
			button.interactable = true;
			if (FindObjectOfType<GameManager>().turn > 0 && !board.CanMakeAMove () && !hand.CanPlayCard ()) {
				UnityEngine.UI.Button button2 = endTurnButton.GetComponent<UnityEngine.UI.Button> ();
				button2.interactable = true;
		
				readySprite.SetActive (true);
				readyGlow.SetActive (true);
				ChangeOutlineColor (readyColor);
			}
		}
	}

	protected void SetButtonAsReady(){
		UnityEngine.UI.Button button = endTurnButton.GetComponent<UnityEngine.UI.Button> ();
		button.interactable = true;
		
		readySprite.SetActive (true);
		readyGlow.SetActive (true);
		ChangeOutlineColor (readyColor);
	}

	protected void OnTutorialSequenceStarted(TutorialSequenceType type, int number){
		if (type == TutorialSequenceType.EndTurn) {
			SetButtonAsReady();
		} else if (type == TutorialSequenceType.PlayerFree) {
			OnTutorialEnded();
		}
	}
}

/*
 * Runs the tutorial step where the user plays a card from the hand. All cards and tokens are
 * locked, and only one playable card is left usable while a pointer loops from it toward the
 * board. Selecting a card hides the pointer and dropping it brings the pointer back. A spawned
 * token closes the popup, unlocks everything, raises the sequence-ended event and ends the step.
 * If no card is playable at start, the step finishes at once without raising the started event.
 */
using UnityEngine;
using System.Collections;

public class PlayCardSequence : SequenceBase {
	private UIOverlayPRINOTRA overlay;
	private TutorialHandManager hm;

	/// <summary>
	/// Holds the pointer coroutine started after the opening delay, so it can be stopped once the
	/// token spawns or the step finishes.
	/// </summary>
	private IEnumerator routine;

	public override TutorialSequenceType GetSequenceType(){
		return TutorialSequenceType.PlayCard;
	}

	/// <summary>
	/// The handlers listen to static events only while the component is enabled, and unsubscribing
	/// on disable stops those events from reaching this sequence.
	/// </summary>
	void OnEnable()
	{
		GameEventManager.CardSelected += OnCardSelected;
		GameEventManager.CardUnselected += OnCardUnselected;
		GameEventManager.TokenSpawned += OnTokenSpawned;
	}

	void OnDisable()
	{
		GameEventManager.CardSelected -= OnCardSelected;
		GameEventManager.CardUnselected -= OnCardUnselected;
		GameEventManager.TokenSpawned -= OnTokenSpawned;
	}

	void OnCardSelected(Card c){
		TutorialPointerHand.Stop();
	}

	void OnCardUnselected(Card c){
		StopCoroutine(routine);
		StartCoroutine(LerpHandRoutine());
	}

	void OnTokenSpawned(PlayerToken t, Vector3 pos){
		overlay.Close();
		hm.UnBlockAllCards();
		if (routine != null) {
			StopCoroutine(routine);
		}
		FindObjectOfType<TutorialBoardManager> ().UnblockAllTokens ();
		TutorialPointerHand.Stop();

		TutorialEventManager.TutorialSequenceEndedEvent (GetSequenceType (), TutorialSequenceManager.currentSequenceId);

		EndSequence ();
	}

	public override void StartSequence(){
		hm = FindObjectOfType<TutorialHandManager> ();

		// The readiness check leaves every card unblocked, so the blocking further down is what
		// locks the hand again when the step goes ahead.
		if (!IsSequenceCompletionPossible ()) {
			Finish ();
			return;
		}
			
		TutorialEventManager.TutorialSequenceStartedEvent (GetSequenceType (), TutorialSequenceManager.currentSequenceId);

		BlockEndTurnButton ();

		overlay = UIOverlayManager.CreateInfoPopupTutorial (I18NDictionary.Get ("tutorial", "play_card", "Drag a card to the field to play it."));

		hm.BlockAllCards ();
		FindObjectOfType<TutorialBoardManager> ().BlockAllTokens ();

		StartCoroutine(StartDragDropAnimation());
	}

	/// <summary>
	/// Looks up the playable card while everything is unblocked, then locks the hand and frees only
	/// that card; a null card matches no slot. After half a second the pointer moves from the card
	/// to the world origin, keeping the card's depth.
	/// </summary>
	IEnumerator LerpHandRoutine(){
		hm.UnBlockAllCards ();

		Card c = hm.GetPlayableCard ();

		hm.BlockAllCards ();
		hm.UnBlockCard (c);

		yield return new WaitForSeconds (0.5f);
		if (c != null) {
			TutorialPointerHand.LerpToPosition (c.transform.position, new Vector3(0,0,c.transform.position.z), 1f);
		}
	}

	IEnumerator StartDragDropAnimation(){
		yield return new WaitForSeconds (0.5f);

		routine = LerpHandRoutine();
		StartCoroutine (routine);
	}

	private void BlockEndTurnButton(){
		EndTurnButton btn = FindObjectOfType<EndTurnButton> ();
		btn.SetEnabled (false);
	}

	public bool IsSequenceCompletionPossible(){
		hm.UnBlockAllCards ();
		Card c = hm.GetPlayableCard ();
		return (c != null);
	}

	private void Finish(){
		if (overlay != null) {
			overlay.Close ();
		}
		if (routine != null) {
			StopCoroutine (routine);
		}
		TutorialPointerHand.Stop();

		EndSequence ();
	}
}

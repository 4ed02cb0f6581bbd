/*
 * Runs the tutorial step where the user plays a skill (magic) card. All cards and tokens are
 * locked, and only the first playable magic card and one suitable target are freed while the
 * pointer loops from card to target. Any played card, not only a magic one, ends the step: the
 * popup closes, cards and tokens unlock and the sequence-ended event is raised. If no magic card
 * is playable at start, the step finishes silently. Selecting a card hides the pointer, and
 * unselecting restarts the pointer routine.
 */
using UnityEngine;
using System.Collections;

public class PlayMagicSequence : SequenceBase {
	private UIOverlayPRINOTRA overlay;
	private TutorialHandManager hm;

	/// <summary>
	/// Only one pointer routine may run at a time; each restart stops the stored one before
	/// replacing it.
	/// </summary>
	private IEnumerator routine;

	public override TutorialSequenceType GetSequenceType(){
		return TutorialSequenceType.PlayMagic;
	}

	void OnEnable()
	{
		GameEventManager.CardSelected += OnCardSelected;
		GameEventManager.CardUnselected += OnCardUnselected;
		// The handler is named for tokens but is bound to the played-card event, so it receives
		// the card, cell, token and a remote flag.
		GameEventManager.PlayedCard += OnTokenSpawned;
	}

	void OnDisable()
	{
		GameEventManager.CardSelected -= OnCardSelected;
		GameEventManager.CardUnselected -= OnCardUnselected;
		GameEventManager.PlayedCard -= OnTokenSpawned;
	}

	void OnCardSelected(Card c){
		TutorialPointerHand.Stop();
	}

	void OnCardUnselected(Card c){
		StopCoroutine(routine);

		if (routine != null) {
			StopCoroutine(routine);
		}

		routine = LerpHandRoutine ();
		StartCoroutine(routine);
	}

	void OnTokenSpawned(Card c, Cell ce, PlayerToken t, bool isRemote){
		overlay.Close();
		hm.UnBlockAllCards();
		if (routine != null) {
			StopCoroutine(routine);
		}
		TutorialPointerHand.Stop();

		FindObjectOfType<TutorialBoardManager> ().UnblockAllTokens ();

		TutorialEventManager.TutorialSequenceEndedEvent (GetSequenceType (), TutorialSequenceManager.currentSequenceId);

		EndSequence ();
	}

	public override void StartSequence(){
		hm = FindObjectOfType<TutorialHandManager> ();

		if (!IsSequenceCompletionPossible ()) {
			Finish ();
			return;
		}

		TutorialEventManager.TutorialSequenceStartedEvent (GetSequenceType (), TutorialSequenceManager.currentSequenceId);

		BlockEndTurnButton ();

		FindObjectOfType<TutorialBoardManager> ().BlockAllTokens ();
		hm.BlockAllCards ();

		overlay = UIOverlayManager.CreateInfoPopupTutorial (I18NDictionary.Get ("tutorial", "play_magic", "Play a skill card to improve your players on the field or weaken your rival's."));

		if (routine != null) {
			StopCoroutine(routine);
		}
		routine = LerpHandRoutine();
		StartCoroutine (routine);
	}

	/// <summary>
	/// Tokens are unblocked just while the target is searched, then all are blocked again and only
	/// the chosen target is freed. Without a target the pointer aims at the world origin at the
	/// card's depth; otherwise it aims at the target's position after the half-second wait.
	/// </summary>
	IEnumerator LerpHandRoutine(){
		hm.UnBlockAllCards ();

		Card c = hm.GetPlayableMagic ();

		hm.BlockAllCards ();
		hm.UnBlockCard (c);

		FindObjectOfType<TutorialBoardManager> ().UnblockAllTokens ();
		PlayerToken target = hm.GetTargetForMagic ();
		Vector3 targetPos = new Vector3 (0, 0, c.transform.position.z);
		FindObjectOfType<TutorialBoardManager> ().BlockAllTokens ();

		if (target != null) {
			targetPos = target.transform.position;
			target.SetBlocked (false);
		}

		yield return new WaitForSeconds (0.5f);
		TutorialPointerHand.LerpToPosition (c.transform.position, targetPos, 1f);
	}

	IEnumerator StartDragDropAnimation(){
		yield return new WaitForSeconds (0.5f);
		if (routine != null) {
			StopCoroutine(routine);
		}
		routine = LerpHandRoutine();
		StartCoroutine (routine);
	}

	private void BlockEndTurnButton(){
		EndTurnButton btn = FindObjectOfType<EndTurnButton> ();
		btn.SetEnabled (false);
	}

	/// <summary>
	/// Unblocks both cards and tokens before the query, and StartSequence locks them again
	/// afterwards.
	/// </summary>
	public bool IsSequenceCompletionPossible(){
		hm.UnBlockAllCards ();
		FindObjectOfType<TutorialBoardManager> ().UnblockAllTokens ();
		Card c = hm.GetPlayableMagic ();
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

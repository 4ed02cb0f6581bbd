/*
 * Waits for the next end of a turn from either side, then raises the sequence-ended event and ends
 * itself. Starting it only announces the step.
 */
using UnityEngine;

public class WaitForTurnStartSequence : SequenceBase {
	public override TutorialSequenceType GetSequenceType(){
		return TutorialSequenceType.WaitForTurnStart;
	}

	void OnEnable(){
		GameEventManager.EndTurn += OnTurnEnded;
	}

	void OnDisable(){
		GameEventManager.EndTurn -= OnTurnEnded;
	}

	void OnTurnEnded(Player p, int turn){
		TutorialEventManager.TutorialSequenceEndedEvent (GetSequenceType (), TutorialSequenceManager.currentSequenceId);
		EndSequence ();
	}

	public override void StartSequence(){
		TutorialEventManager.TutorialSequenceStartedEvent (GetSequenceType (), TutorialSequenceManager.currentSequenceId);
	}
}

/*
 * Exposes static events that announce when the tutorial and each of its sequences start and end.
 * The raise methods check for subscribers first, so raising an event nobody listens to does
 * nothing. Sequences raise the sequence events, and components such as the end-turn button listen
 * to them.
 */
using UnityEngine;

public class TutorialEventManager : MonoBehaviour {
	public static event TutorialStartHandler TutorialStarted;

	public static event TutorialStartHandler TutorialEnded;

	public static event TutorialSequenceHandler TutorialSequenceStarted;

	public static event TutorialSequenceHandler TutorialSequenceEnded;

	public static void TutorialStartedEvent(){
		if (TutorialStarted != null) {
			TutorialStarted();
		}
	}

	public static void TutorialEndedEvent(){
		if (TutorialEnded != null) {
			TutorialEnded();
		}
	}

	public static void TutorialSequenceStartedEvent(TutorialSequenceType type, int sequenceNumber){
		if (TutorialSequenceStarted != null) {
			TutorialSequenceStarted (type, sequenceNumber);
		}
	}

	public static void TutorialSequenceEndedEvent(TutorialSequenceType type, int sequenceNumber){
		if (TutorialSequenceEnded != null) {
			TutorialSequenceEnded (type, sequenceNumber);
		}
	}

	public delegate void TutorialStartHandler();

	/// <summary>
	/// Sequence handlers receive the sequence type and the running sequence id.
	/// </summary>
	public delegate void TutorialSequenceHandler(TutorialSequenceType type, int sequenceNumber);
}

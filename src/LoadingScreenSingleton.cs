/*
 * Handles the cancel button of the opponent search screen.
 */
using UnityEngine;

public class LoadingScreenSingleton : MonoBehaviour
{
	public void CancelButton() {
		LookingOpponentAnim animations = FindObjectOfType<LookingOpponentAnim>();
		GameManager game = FindObjectOfType<GameManager>();
		// Assumes a LookingOpponentAnim is present. Unity's bool test on game is false for a
		// missing object, and then the cancel event is raised directly. false marks a cancel
		// without error, so no error overlay is shown.
		animations.GetComponent<Animator>().SetTrigger("CancelSearch");
		if (game) {
			game.CancelLookingForOpponent(false);
		} else {
			GameEventManager.CancelLookingForOpponentEvent(false);
		}
	}
}

/*
 * Adds tutorial helpers to the board: it finds the first usable token on each side and locks or
 * unlocks every token on both sides. After each lock change it redraws the outlines. Sequences
 * call these helpers to control which tokens the user may touch.
 */
using UnityEngine;

public class TutorialBoardManager : BoardManager {
	void Start(){
		gameManager = FindObjectOfType<TutorialGameManager> ();
	}

	/// <summary>
	/// Returns the first token on the user's side that can attack, or null if none can.
	/// </summary>
	public PlayerToken GetAvailablePlayer(){
		foreach (PlayerToken pl in userCell.GetTokens()) {
			if (pl != null && pl.CanAttack ()) {
				return pl;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first non-null rival token, with no other condition; null when the rival side is
	/// empty.
	/// </summary>
	public PlayerToken GetTargetablePlayer(){
		foreach (PlayerToken pl in rivalCell.GetTokens()) {
			if (pl != null) {
				return pl;
			}
		}

		return null;
	}

	public void UnblockAllTokens(){
		foreach (PlayerToken pl in userCell.GetTokens()) {
			if (pl != null) {
				pl.SetBlocked (false);
			}
		}

		foreach (PlayerToken pl in rivalCell.GetTokens()) {
			if (pl != null) {
				pl.SetBlocked (false);
			}
		}

		RefreshOutlines ();
	}

	public void BlockAllTokens(){
		foreach (PlayerToken pl in userCell.GetTokens()) {
			if (pl != null) {
				pl.SetBlocked (true);
			}
		}

		foreach (PlayerToken pl in rivalCell.GetTokens()) {
			if (pl != null) {
				pl.SetBlocked (true);
			}
		}

		RefreshOutlines ();
	}

	protected override void CheckIfPlayerHasSkill(CardData cd){
		//Overridden so that skill effects don't apply in the tutorial.
	}
}

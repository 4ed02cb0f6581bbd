/*
 * Cycles the lineup sort order through level, mana, rarity and type, raising the sort event and
 * relabelling the button. order holds the next order to apply while the label names the one just
 * applied. Start sorts by level, shows sort_level and leaves order at mana, so the first click
 * sorts by mana.
 */
using UnityEngine;
using TMPro;

public class SortingButton : MonoBehaviour {

	string order;
	TextMeshProUGUI text;
	public GameObject grid;

	void Start () {
		this.order = "level";
		this.text = this.GetComponentInChildren <TextMeshProUGUI> ();
		LineUpEventManager.SortCardEvent (this.order);
		ChangeText ();
	}

	public void click () {
		// Clicks are ignored while the lineup tutorial runs, so the order and label stay
		// unchanged.
		if (LineupTutorialManager.isTutorialInProgress) {
			return;
		}
		LineUpEventManager.SortCardEvent (this.order);
		LineUpEventManager.DeactivatePanelEvent ();
		ChangeText ();
	}

	private void ChangeText () {
		// Each case sets the label for the order just applied, then moves order on to the next one
		// in the cycle.
		switch (this.order) {
			case "type":
				this.text.GetComponent <I18N> ().setKey ("sort_type");
				this.order = "level";
				break;
			case "level":
				this.text.GetComponent <I18N> ().setKey ("sort_level");
				this.order = "mana";
				break;
			case "mana":
				this.text.GetComponent <I18N> ().setKey ("sort_energy");
				this.order = "rarity";
				break;
			case "rarity":
				this.text.GetComponent <I18N> ().setKey ("sort_rarity");
				this.order = "type";
				break;
		}
	}
}

using System.Collections.Generic;
using AssemblyCSharp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pop-up that explains a skill's effects in the card progression, one row per effect with its
/// icon and text, shown at the height of the row that was pressed. LineUpManager shows and hides
/// the pop-up on the ShowPopUp and HidePopUp events and hides it when a panel closes, so this
/// component must not sit on the pop-up itself: FindObjectOfType has to find it while it is hidden.
/// </summary>
public class SkillInfoPopUp : MonoBehaviour {

	// The pop-up shown and hidden
	public GameObject popUp;

	// Parent of the rows
	public Transform elementsHolder;

	// A row: an Image for the effect's icon (below the row's root when the root has a background
	// Image) and a TextMeshProUGUI for its text
	public GameObject elementPrefab;

	private List<GameObject> elementList = new List<GameObject>();

	/// <summary>
	/// Moves the pop-up to the given world height, keeping its x and z.
	/// </summary>
	public void SetPositionY(float y) {
		Transform t = popUp != null ? popUp.transform : transform;
		Vector3 position = t.position;
		position.y = y;
		t.position = position;
	}

	/// <summary>
	/// Adds a row for the effect and shows the pop-up. A pop-up that was hidden starts over with no
	/// rows, since it may have been closed without RemoveAllElements.
	/// </summary>
	public void CreateElementForLineupPopup(StateEffectBase effect) {
		if (effect == null) {
			return;
		}

		if (popUp != null && !popUp.activeSelf) {
			ClearElements();
		}

		if (elementPrefab != null) {
			Transform holder = elementsHolder != null ? elementsHolder : (popUp != null ? popUp.transform : transform);
			GameObject element = Instantiate(elementPrefab, holder);
			element.transform.localScale = Vector3.one;

			Image icon = GetIconImage(element);
			if (icon != null) {
				icon.sprite = CardImageHelper.GetEffectIcon(effect);
			}

			TextMeshProUGUI text = element.GetComponentInChildren<TextMeshProUGUI>();
			if (text != null) {
				text.text = GetEffectText(effect);
			}

			element.SetActive(true);
			elementList.Add(element);
		}

		if (popUp != null) {
			popUp.SetActive(true);
			LineUpEventManager.ShowPopUpEvent(popUp);
		}
	}

	/// <summary>
	/// Removes every row and hides the pop-up.
	/// </summary>
	public void RemoveAllElements() {
		ClearElements();

		if (popUp != null) {
			LineUpEventManager.HidePopUpEvent(popUp);
			popUp.SetActive(false);
		}
	}

	// The row's icon: an Image below the row's root, or the root's own Image when it has no other.
	private Image GetIconImage(GameObject element) {
		Image[] images = element.GetComponentsInChildren<Image>();
		foreach (Image image in images) {
			if (image.gameObject != element) {
				return image;
			}
		}
		return images.Length > 0 ? images[0] : null;
	}

	private void ClearElements() {
		foreach (GameObject element in elementList) {
			if (element != null) {
				Destroy(element);
			}
		}
		elementList.Clear();
	}

	/// <summary>
	/// The effect's text from section "lineups" (key "skill_" + the skill's server name), followed by
	/// its amount when it has one, e.g. "Attack boost +2".
	/// </summary>
	private string GetEffectText(StateEffectBase effect) {
		string text;

		if (effect is SilenceEffect) {
			text = I18NDictionary.Get("lineups", "skill_silence", "Silence: removes the boosts and skills of the player");
		} else if (effect is DoubleStrikeEffect) {
			text = I18NDictionary.Get("lineups", "skill_doublestrike", "Double strike: the player attacks twice per turn");
		} else if (effect is TauntEffect) {
			text = I18NDictionary.Get("lineups", "skill_taunt", "Taunt: rivals must attack this player first");
		} else if (effect is HasteEffect) {
			text = I18NDictionary.Get("lineups", "skill_haste", "Haste: the player can attack the turn it is played");
		} else if (effect is AttackBoostEffect) {
			text = I18NDictionary.Get("lineups", "skill_attack", "Attack boost");
		} else if (effect is DefenseBoostEffect) {
			text = I18NDictionary.Get("lineups", "skill_defense", "Defense boost");
		} else if (effect is DamageEffect) {
			text = I18NDictionary.Get("lineups", "skill_damage", "Damage");
		} else if (effect is HealEffect) {
			text = I18NDictionary.Get("lineups", "skill_heal", "Heal");
		} else if (effect is FreezeEffect) {
			text = I18NDictionary.Get("lineups", "skill_freeze", "Freeze: the player can't attack");
		} else if (effect is AttackOvertimeEffect) {
			text = I18NDictionary.Get("lineups", "skill_attack_overtime", "Attack boost every turn");
		} else if (effect is DefenseOvertimeEffect) {
			text = I18NDictionary.Get("lineups", "skill_defense_overtime", "Defense boost every turn");
		} else {
			text = string.Empty;
		}

		if (effect.GetAmount() > 0) {
			text = text + " +" + effect.GetAmount();
		}

		return text;
	}
}

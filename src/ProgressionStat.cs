/*
 * Shows a stat row going from the current value to the next-level value, with the attack or
 * defense background icon on both sides.
 */
using UnityEngine;
using AssemblyCSharp;
using UnityEngine.UI;
using TMPro;

public class ProgressionStat : MonoBehaviour {

	public Image currentBgIcon;
	public TextMeshProUGUI numberText;
	public Image newBgIcon;
	public TextMeshProUGUI newNumberText;

	public void Init(bool isAttack, int current, int nextAmount){
		currentBgIcon.sprite = CardImageHelper.GetStatBgImage(isAttack);
		numberText.text = current.ToString();
		newBgIcon.sprite = CardImageHelper.GetStatBgImage(isAttack);
		newNumberText.text = nextAmount.ToString();
	}
}

/*
 * Shows a skill's current and next-level effect side by side, each as an icon and a +amount. It
 * keeps the next effect so a tap can open the shared SkillInfoPopUp about it, so Init must run
 * before OpenEffectInfo.
 */
using AssemblyCSharp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionExistingSkill : MonoBehaviour {

	public Image skillIcon;
	public TextMeshProUGUI numberText;
	public Image newSkillIcon;
	public TextMeshProUGUI newNumberText;

	StateEffectBase effectForInfo;

	public void Init (StateEffectBase currentEffect, StateEffectBase nextEffect) {
		this.skillIcon.sprite = CardImageHelper.GetEffectIcon (currentEffect);
		this.numberText.text = "+" + currentEffect.GetAmount ();

		this.newSkillIcon.sprite = CardImageHelper.GetEffectIcon (nextEffect);
		this.newNumberText.text = "+" + nextEffect.GetAmount ();

		effectForInfo = nextEffect;
	}

	public void OpenEffectInfo () {
		// Takes the first active SkillInfoPopUp in the scene. If there is none, SetPositionY is
		// called on null and throws.
		SkillInfoPopUp skillInfoPopUp = GameObject.FindObjectOfType<SkillInfoPopUp>();
		Debug.Log (skillInfoPopUp);
		skillInfoPopUp.SetPositionY (this.transform.position.y);
		skillInfoPopUp.CreateElementForLineupPopup (effectForInfo);
	}

	public void CloseEffectInfo () {
		GameObject.FindObjectOfType<SkillInfoPopUp>().RemoveAllElements ();
	}
}

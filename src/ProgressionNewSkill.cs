/*
 * Shows one skill effect a card gains at its next level: its icon plus either a target marker or a
 * "+amount" number. It also opens or clears the skill info popup for that effect, and Init must
 * run first to store it.
 */
using UnityEngine;
using AssemblyCSharp;
using UnityEngine.UI;
using TMPro;

public class ProgressionNewSkill : MonoBehaviour {

	public Image skillIcon;
	public GameObject targetObject;
	public TextMeshProUGUI numberText;
	private StateEffectBase effectForInfo;

	public void Init(StateEffectBase s, TargetType target){
		skillIcon.sprite =  CardImageHelper.GetEffectIcon(s);
		// Taunt, haste and double strike show the target marker instead of the number unless they
		// target the card itself.
		if(s is TauntEffect ||s is HasteEffect ||s is DoubleStrikeEffect){
			if(target != TargetType.Self){
				targetObject.SetActive(true);
				numberText.gameObject.SetActive(false);
			}
			else{
				targetObject.SetActive(false);
				numberText.gameObject.SetActive(true);
			}
		}
		else{
			targetObject.SetActive(false);
			numberText.gameObject.SetActive(true);
		}
		// Only positive amounts get text, so amount 2 gives "+2" and zero leaves the text empty.
		if(s.GetAmount() > 0){
			numberText.text = "+" + s.GetAmount().ToString();
		}
		else{
			numberText.text = string.Empty;
		}
		effectForInfo = s;
	}

	public void OpenEffectInfo(){
		SkillInfoPopUp sky = FindObjectOfType<SkillInfoPopUp>();
		sky.SetPositionY(transform.position.y);
		sky.CreateElementForLineupPopup(effectForInfo);
	}

	public void CloseEffectInfo(){
		FindObjectOfType<SkillInfoPopUp>().RemoveAllElements();
	}

}

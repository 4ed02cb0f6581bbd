/*
 * Fills a card view for a card the user does not own yet. It shows either a player portrait or a
 * magic image, plus the division at which the card unlocks, and passes a tap on to the lineup
 * screen's info popup. One of the two init methods must run first, because it stores the card data
 * that OpenInfo later passes on.
 */
using UnityEngine;
using AssemblyCSharp;
using UnityEngine.UI;
using TMPro;

public class LockedCards : MonoBehaviour {

	public Image attack;
	public Image defense;
	public Image shirt;
	public Image bgRarity;
	public Image bg;
	public Image magicImage;
	public TextMeshProUGUI unlockDivision;
	public Image face;
	public CardData cd;

	public void InitCard(CardData cd){
		Sprite sp = CardImageHelper.GetPlayerSprite(cd.id);
		// Player cards show the face and hide the magic image. InitMagicCard does the reverse and
		// also hides the stats, shirt and backgrounds.
		magicImage.enabled = false;
		face.enabled = true;
		face.sprite = sp;
		this.cd = cd;
		// The label is the localized word for division, with "Division" as the fallback, then the
		// number; for example, unlockDivision 3 gives "Division 3".
		unlockDivision.text = I18NDictionary.Get("info", "user_division", "Division") + " " + cd.unlockDivision.ToString();
	}

	public void InitMagicCard(CardData cd){
		Sprite sp = CardImageHelper.GetMagicImage(cd.id);
		magicImage.enabled = true;
		magicImage.sprite = sp;
		face.enabled = false;
		shirt.gameObject.SetActive(false);
		attack.transform.gameObject.SetActive(false);
		defense.transform.gameObject.SetActive(false);
		bg.transform.gameObject.SetActive(false);
		bgRarity.transform.gameObject.SetActive(false);
		unlockDivision.text = I18NDictionary.Get("info", "user_division", "Division") + " " + cd.unlockDivision.ToString();
		this.cd = cd;
	}

	private string GetMagicCardName(string name){
		switch(name){
		case "Taunt":
			return "card_special_taunt";
		case "Shock":
			return "card_special_damage";
		case "Area Magic":
			return "card_special_damage_all";
		default:
			return "card_special_heal";
		}
	}

	public void OpenInfo(){
		LineUpManager lm = FindObjectOfType<LineUpManager>();
		// Nothing happens when no LineUpManager is in the scene.
		if(lm != null){
			lm.popUpBlackBg.SetActive(true);
			lm.OpenInfoNotOwned(cd);
		}
	}

}

/*
 * Fills the end-of-game reward panel. The box image and name are always made visible, showing the
 * given box or, when no box is passed, a default sprite with a localized "not enough slot" label.
 * The cash icon and its "x" count are shown only for a positive amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameAnimation : MonoBehaviour {
    //Reward
    public Image cashImage;
    public Image boxImage;
    public Text cashText;
    public Text boxName;
    public Sprite default_box;
    public void SetReward(int amountCash, BoxData bd = null)
    {
        if (bd != null) {
            this.boxImage.gameObject.SetActive(true);
            this.boxName.gameObject.SetActive(true);
            this.boxName.text = bd.name;
            this.boxImage.sprite = CardImageHelper.GetBox(bd.type);
        } else {
            this.boxImage.sprite = default_box;
            this.boxName.text = I18NDictionary.Get("endgame", "no_slot", "Not enough slot");
            this.boxImage.gameObject.SetActive(true);
            this.boxName.gameObject.SetActive(true);
        }
        // The count text is written even when the checks below then hide it.
        this.cashText.text = "x" + amountCash.ToString();
        if (amountCash <= 0) {
            this.cashImage.gameObject.SetActive(false);
            this.cashText.gameObject.SetActive(false);
        } else { 
            this.cashImage.gameObject.SetActive(true);
            this.cashText.gameObject.SetActive(true);
        }
    }
}

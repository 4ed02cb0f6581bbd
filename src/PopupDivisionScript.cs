/*
 * Fills the division info popup with a localized title, cash per day, the daily cash cap, and one
 * card-count text and box sprite per box type. Boxes fill the UI slots in the dictionary's key
 * enumeration order.
 */
using System;

using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupDivisionScript : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI cashValue;
    public TextMeshProUGUI cashMaxValue;
    public List<Image> boxImages;
    public List<TextMeshProUGUI> boxCardNumberTexts;

    public void setPopupData(Dictionary<BoxType, int> divCardData, int cash, int cashMax, int division)
    {
        title.text = I18NDictionary.Get("info", "user_division", "Division") + " " + division;
        cashValue.text = cash + "";
        cashMaxValue.text = cashMax + " " + I18NDictionary.Get("division", "cash_max", "per day");
        int pos = 0;
        // pos advances only after both the text and the sprite are set. If a box has no slot, the
        // exception is logged and later boxes keep failing at the same index instead of stopping
        // the loop.
        foreach (BoxType box in divCardData.Keys)
        {
            try
            {
                boxCardNumberTexts[pos].text = divCardData[box] + "";
                boxImages[pos].sprite = CardImageHelper.GetBox(box);
                pos++;
            }
            catch (Exception e)
            {
                Debug.Log("Error: " + e);
            }
        }
    }
}

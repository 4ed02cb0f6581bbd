/*
 * Hides its own GameObject when closeDivision is called, closing the overlay.
 */
using SimpleJSON;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DivisionOverlayScript : MonoBehaviour
{

   public void closeDivision() {
        gameObject.SetActive(false);
    }
}

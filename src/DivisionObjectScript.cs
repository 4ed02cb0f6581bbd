/*
 * Shows one division's stadium and the cards that belong to that division. createStadium gets a
 * stadium object, moves it under stadiumParent and fills its name, division label and star value.
 * It does this by comparing the division with User.userDivision. createCards starts a coroutine
 * that builds one lineup card per division card, one each frame. It can also collect those cards
 * into DivisionSectionManager.cardstoCarry, and inCardRoutine is true while it runs.
 * clearOldValues keeps the stadium by reparenting it, while destroyAll destroys it. clearOldValues
 * needs a stadium from createStadium, since it moves stadiumObject.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class DivisionObjectScript : MonoBehaviour {

    [Header("Parent for cards")]
    public GameObject cardParent;
    [Header("Parent for base stadium")]
    public GameObject stadiumParent;
    [Header("Parent for other stadiums")]
    public GameObject extraStadiumsParent;
    [Header("Parent for main stadiums")]
    public GameObject mainStadium;
    [Header("Stadium for your actual division")]
    public GameObject actualStadium;
    [Header("Stadium for your locked divisions")]
    public GameObject lockedStadium;
    [Header("Name of the Stadium")]
    public TextMeshProUGUI stadiumName;
    [Header("Number of division")]
    public TextMeshProUGUI stadiumDivision;
    [Header("Value of stars")]
    public TextMeshProUGUI stadiumStarValue;
    [Header("Instance of current stadium")]
    public GameObject stadiumObject;

    public GameObject cardLineupPrefab;
    public GameObject cardLineupLockedPrefab;
    public GameObject cardPositioningParent;

    /// <summary>
    /// True from the start of createCardsCoroutine until its last card is built; other code can
    /// read it to know cards are still being added.
    /// </summary>
    public bool inCardRoutine=false;




    void OnDisable()
    {
        destroyAll();
    }

    public void destroyAll() {
        // Destroy takes effect at the end of the frame, so childCount stays the same during the
        // loop and every child is reached by index.
        for (int i = 0; i < cardParent.transform.childCount; i++)
        {
            Destroy(cardParent.transform.GetChild(i).gameObject);
        }

        if (stadiumObject != null) {
            Destroy(stadiumObject);
        }
    }

    /// <summary>
    /// carry true moves the stadium under mainStadium; false parks it hidden under
    /// extraStadiumsParent. Either way findStadium can find it again by name instead of loading a
    /// new copy.
    /// </summary>
    public void clearOldValues(bool carry) {

        for (int i = 0; i < cardParent.transform.childCount; i++)
        {
            Destroy(cardParent.transform.GetChild(i).gameObject);
        }

        if (carry)
        {
            stadiumObject.transform.SetParent(mainStadium.transform);
        }
        else {
            stadiumObject.transform.SetParent(extraStadiumsParent.transform);
            stadiumObject.SetActive(false);
        }
        // Dropping the reference stops destroyAll from later destroying a stadium that was kept.
        stadiumObject = null;
    }


    public void createStadium(int division)
    {

        // Reuses an existing stadium object when one is found; setting it active comes last, after
        // its parent, texts and position are set.
        stadiumObject = findStadium(division);
        stadiumObject.transform.SetParent(stadiumParent.transform);
        fillDetails(division);
        stadiumObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        stadiumObject.SetActive(true);
    }

    /// <summary>
    /// Lower division numbers rank higher. The user's own division is marked current; a division
    /// numbered below the user's shows lockedStadium; one numbered above shows neither marker.
    /// </summary>
    void fillDetails(int division)
    {
        Color newCol = new Color();
        if (User.userDivision == division)
        {
            stadiumDivision.text = I18NDictionary.Get("info", "user_division", "Division") + " " + division + " (" + I18NDictionary.Get("info", "division_actual", "Current") + ")";
            actualStadium.SetActive(true);
            lockedStadium.SetActive(false);
            stadiumStarValue.color = Color.white;
            ColorUtility.TryParseHtmlString("#ffd43e", out newCol);
            stadiumName.color = newCol;
        }
        else if (User.userDivision > division)
        {
            stadiumDivision.text = I18NDictionary.Get("info", "user_division", "Division") + " " + division;
            actualStadium.SetActive(false);
            lockedStadium.SetActive(true);
            ColorUtility.TryParseHtmlString("#D53B55", out newCol);
            stadiumStarValue.color = newCol;
            ColorUtility.TryParseHtmlString("#cecece", out newCol);
            stadiumName.color = newCol;
        }
        else if (User.userDivision < division)
        {
            stadiumDivision.text = I18NDictionary.Get("info", "user_division", "Division") + " " + division;
            actualStadium.SetActive(false);
            lockedStadium.SetActive(false);
            stadiumStarValue.color = Color.white;
            ColorUtility.TryParseHtmlString("#1ddeff", out newCol);
            stadiumName.color = newCol;
        }

        stadiumName.text = I18NDictionary.Get("stadium", "stadium_" + division, "Stadium");
        // Division 9 always shows 0 stars; the others read starPoints[8 - division], so division 8
        // uses index 0 and division 1 uses index 7.
        if (division == 9)
        {
            stadiumStarValue.text = "0";
        }
        else {
            stadiumStarValue.text = string.Empty+User.starPoints[8 - division];
        }
    }

    /// <summary>
    /// Looks first under mainStadium, then under extraStadiumsParent, then loads the prefab.
    /// Instantiate adds "(Clone)" to the name, which is why the search matches "Stadium_N(Clone)".
    /// </summary>
    GameObject findStadium(int division)
    {
        for (int i = 0; i < mainStadium.transform.childCount; i++)
        {
            if (mainStadium.transform.GetChild(i).name == "Stadium_" + division + "(Clone)")
            {
                return mainStadium.transform.GetChild(i).gameObject;
            }
        }
        for (int i = 0; i < extraStadiumsParent.transform.childCount; i++)
        {
            if (extraStadiumsParent.transform.GetChild(i).name == "Stadium_" + division + "(Clone)")
            {
                return extraStadiumsParent.transform.GetChild(i).gameObject;
            }
        }
        try
        {
            Debug.Log("StadiumPrefabs/Stadium_" + division);
            GameObject obj = Instantiate(Resources.Load<GameObject>("StadiumPrefabs/Stadium_" + division), extraStadiumsParent.transform, false);
            return obj;
        }
        catch (UnityException e)
        {
            Debug.LogError("StadiumPrefabs/Stadium_" + division + " - " + e.ToString());
            return null;
        }

    }

    public void createCards(int division,bool fillList)
    {
        StartCoroutine(createCardsCoroutine(division,fillList));
    }

    /// <summary>
    /// Only the y of the anchored position changes. The caller passes (cards − 1) / 4, giving 1–4
    /// cards → 0 (y −50), 5–8 → 1 (−25), 9–12 → 2 (−15), 13–16 → 3 (0) and 17 or more → 25. With no
    /// cards, (−1) / 4 truncates to 0.
    /// </summary>
    public void setCardsPosition(int position) {
        if (position == 0)
        {
            Vector3 pos = cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D;
            pos.y = -50;
            cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }
        else if (position == 1)
        {
            Vector3 pos = cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D;
            pos.y = -25;
            cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }
        else if (position == 2)
        {
            Vector3 pos = cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D;
            pos.y = -15;
            cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }
        else if (position == 3)
        {
            Vector3 pos = cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D;
            pos.y = 0;
            cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }
        else if (position > 3)
        {
            Vector3 pos = cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D;
            pos.y = 25;
            cardPositioningParent.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }
        cardPositioningParent.SetActive(true);
    }

    /// <summary>
    /// Each card is built from the locked prefab unless it is owned, and is then set up as a player
    /// or magic card. WaitForEndOfFrame spreads the building over frames, one card per frame.
    /// </summary>
    IEnumerator createCardsCoroutine(int division,bool fillList)
    {
        List<CardData> divisionCards = FindObjectOfType<CollectionManager>().GetAllDivisionCards(division);
        DivisionSectionManager dsm = FindObjectOfType<DivisionSectionManager>();
        inCardRoutine = true;
        setCardsPosition((divisionCards.Count-1) / 4);
        dsm.setFirstPanelCardPos((divisionCards.Count-1) / 4);
        if (fillList)
        {
            // A new list replaces the old one, so cardstoCarry only holds the cards from this run.
            dsm.cardstoCarry = new List<GameObject>();
        }

        foreach (CardData newCard in divisionCards)
        {
            GameObject newObj = null;
            if (newCard.owned)
            {
                newObj = Instantiate(cardLineupPrefab, Vector3.zero, Quaternion.identity);
                newObj.transform.SetParent(cardParent.transform, false);
                LineupCard cInfo = newObj.GetComponent<LineupCard>();
                if (newCard.isPlayer)
                {
                    cInfo.InitCard(newCard);
                }
                else if (!newCard.isPlayer)
                {
                    cInfo.InitMagicCard(newCard);
                }
            }
            else
            {
                newObj = Instantiate(cardLineupLockedPrefab,Vector3.zero,Quaternion.identity);
                newObj.transform.SetParent(cardParent.transform, false);
                LineupCard cInfo = newObj.GetComponent<LineupCard>();
                if (newCard.isPlayer)
                {
                    cInfo.InitCard(newCard);
                }
                else if (!newCard.isPlayer)
                {
                    cInfo.InitMagicCard(newCard);
                }
            }
            if (fillList)
            {
                dsm.cardstoCarry.Add(newObj);
            }
            yield return new WaitForEndOfFrame();
        }
        inCardRoutine = false;
        yield return null;
    }

}

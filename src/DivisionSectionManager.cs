/*
 * Runs the swipeable division browser with two panels: dos shows the current division, and dos2 is
 * built for the division being swiped to. A move first builds dos2's stadium and cards.
 * settingsAfterMove must then be called: it waits for dos2's card routine, moves the carried cards
 * onto cardParent, clears both panels, rebuilds dos for the new division, and then restores the
 * neighbour stadiums and arrows. Static dictionaries filled by InitDivisionData supply the
 * per-division box, coin and coin-cap figures shown in the info popup.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DivisionSectionManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by JSON array position, not by division number; openDivisionInfoCo converts with
    /// min_division - current_division.
    /// </summary>
    public static Dictionary<int, Dictionary<BoxType, int>> divCardData;
    public static Dictionary<int, int> divCoinData;
    public static Dictionary<int, int> divCoinMaxData;

    public GameObject mypanel;
    public GameObject mypanel2;
    public GameObject extraStadiumsParent;
    public GameObject cardParent;
    public GameObject arrowsParent;
    public GameObject popUpPlayerInfo;
    public GameObject popUpPlayerInfoParent;
    public GameObject popUpDivisionInfo;
    public GameObject closeButton;
    public GameObject closeButtonChat;
    public GameObject divOverlay;

    public DivisionSection divSection;

    private int current_division;

    private DivisionObjectScript dos;
    private DivisionObjectScript dos2;

    /// <summary>
    /// Division numbers run backwards: 1 is the top (max_division) and 9 the bottom (min_division),
    /// so MoveLeft's increment moves toward division 9.
    /// </summary>
    int max_division = 1;
    int min_division = 9;

    protected float swipeSensitivity = 100;

    public List<GameObject> cardstoCarry;

    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;

    /// <summary>
    /// Set false while a popup is open and back to true by closePopUp or MoveOut.
    /// </summary>
    [HideInInspector]
    public bool canSwipe;

    void Start()
    {
        canSwipe = true;

        dos = mypanel.GetComponent<DivisionObjectScript>();
        dos2 = mypanel2.GetComponent<DivisionObjectScript>();
    }

    public void MoveLeft()
    {
        current_division++;

        dos2.createStadium(current_division);
        // The panel swap itself happens later, in settingsAfterMove; here only the incoming panel
        // is populated.
        StartCoroutine(LateMove());
        closeArrows();
    }

    public void MoveRight()
    {
        current_division--;

        dos2.createStadium(current_division);
        StartCoroutine(LateMove());
        closeArrows();
    }

    public void MoveIn()
    {
        StartCoroutine(LateMoveIn());
    }

    private IEnumerator LateMoveIn()
    {
        // Waits one frame before reading User.userDivision, then waits another after the stadium
        // is built before creating cards on the visible panel with the flag false.
        yield return new WaitForEndOfFrame();
        current_division = User.userDivision;
        dos.createStadium(current_division);
        createExtraStadiums();
        openArrows();
        yield return new WaitForEndOfFrame();
        dos.createCards(current_division, false);
    }

    private IEnumerator LateMove()
    {
        // The swipe event is raised before the one-frame wait, so listeners are notified before
        // dos2 gets its cards.
        HomeEventManager.SwipeEvent();
        yield return new WaitForEndOfFrame();
        dos2.createCards(current_division, true);
    }

    public void MoveOut()
    {
        closeArrows();
        canSwipe = true;
    }
    
    public void settingsAfterMove()
    {
        StartCoroutine(settingsAfterMoveCoroutine());
    }

    private IEnumerator settingsAfterMoveCoroutine()
    {
        // Proceeding early would clear and reparent cards that dos2's card routine is still
        // producing.
        yield return new WaitUntil(() => !dos2.inCardRoutine);
        
        dos.clearOldValues(false);
        // Cards must move to cardParent between the two clear calls. Each card is reparented, and
        // the list is then replaced with a new empty one, so a card is carried only once.
        carryCards();
        dos2.clearOldValues(true);
        dos.createStadium(current_division);
        // divSection.moving stays true until three more frames have passed, after the neighbour
        // stadiums and arrows are restored.
        divSection.setIdle();
        yield return new WaitForEndOfFrame();
        createExtraStadiums();
        yield return new WaitForEndOfFrame();
        openArrows();
        yield return new WaitForEndOfFrame();
        divSection.moving = false;
    }

    public void setFirstPanelCardPos(int pos)
    {
        dos.setCardsPosition(pos);
    }

    private void carryCards()
    {
        
        for (int a = 0; a < cardstoCarry.Count; a++)
        {
            cardstoCarry[a].transform.SetParent(cardParent.transform);
        }

        cardstoCarry = new List<GameObject>();
    }

    private void createExtraStadiums()
    {
        // Removes neighbours left over from the previous division before checking which of the two
        // new neighbours already exist.
        cleanUnnecessaryStadiums();

        bool upperAboveInUse = false;
        bool lowerBelowInUse = false;

        for (int a = 0; a < extraStadiumsParent.transform.childCount; a++)
        {
            if (extraStadiumsParent.transform.GetChild(a).name == ("Stadium_" + (current_division - 1) + "(Clone)"))
            {
                upperAboveInUse = true;
            }else if (extraStadiumsParent.transform.GetChild(a).name == ("Stadium_" + (current_division + 1) + "(Clone)"))
            {
                lowerBelowInUse = true;
            }
        }
        
        // Neighbours are current - 1 and current + 1, skipping past the ends. For example, at
        // division 1 only Stadium_2 is loaded, and at division 9 only Stadium_8.
        if (!upperAboveInUse && current_division != max_division)
        {
           
            GameObject tmp = Instantiate(Resources.Load<GameObject>("StadiumPrefabs/Stadium_" + (current_division - 1)), extraStadiumsParent.transform, false);
        }

        if (!lowerBelowInUse && current_division != min_division)
        {

            GameObject tmp = Instantiate(Resources.Load<GameObject>("StadiumPrefabs/Stadium_" + (current_division + 1)), extraStadiumsParent.transform, false);
        }
    }

    private void cleanUnnecessaryStadiums()
    {
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // stable while this loop runs.
        for (int a = 0; a < extraStadiumsParent.transform.childCount; a++)
        {
            string stadStr = extraStadiumsParent.transform.GetChild(a).name;
            if (stadStr == ("Stadium_" + (current_division - 1) + "(Clone)") || stadStr == ("Stadium_" + (current_division + 1) + "(Clone)"))
            {
                continue;
            }
            else
            {
                Destroy(extraStadiumsParent.transform.GetChild(a).gameObject);
            }
        }
    }

    private void closeArrows()
    {
        arrowsParent.SetActive(false);
    }

    public void openArrows()
    {
        // At division 9, child 0 is hidden; at division 1, child 1 is hidden. Everywhere else both
        // are shown before the parent is reactivated.
        if (current_division == min_division)
        {
            arrowsParent.transform.GetChild(0).gameObject.SetActive(false);
            arrowsParent.transform.GetChild(1).gameObject.SetActive(true);
        }
        else if (current_division == max_division)
        {
            arrowsParent.transform.GetChild(1).gameObject.SetActive(false);
            arrowsParent.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            arrowsParent.transform.GetChild(0).gameObject.SetActive(true);
            arrowsParent.transform.GetChild(1).gameObject.SetActive(true);
        }

        arrowsParent.SetActive(true);
    }

    public void openPlayerInfo(CardData cd)
    {
        canSwipe = false;
        popUpPlayerInfo.GetComponent<PopUpPlayerShop>().Init(cd);
        popUpPlayerInfo.SetActive(true);
        closeButton.SetActive(true);
        closeButtonChat.SetActive(false);
        popUpPlayerInfoParent.SetActive(true);
    }

    public void openDivisionInfo()
    {
        canSwipe = false;
        StartCoroutine(openDivisionInfoCo());
    }

    public IEnumerator openDivisionInfoCo()
    {
        
        AnalyticScreensEventManager.DivisioninfoEvent();
        popUpDivisionInfo.SetActive(true);
        popUpPlayerInfoParent.SetActive(true);
        // The frame wait lets the popup become active, because FindObjectOfType finds only active
        // objects.
        yield return new WaitForEndOfFrame();
        // Division 9 maps to key 0 and division 1 to key 8, so the JSON needs nine entries. Any
        // missing key throws KeyNotFoundException.
        FindObjectOfType<PopupDivisionScript>().setPopupData(divCardData[min_division - current_division], divCoinData[min_division - current_division], divCoinMaxData[min_division - current_division], current_division);
    }

    /// <summary>
    /// Replaces all three static dictionaries, so calling it again discards earlier data.
    /// rawData[0] ends up describing division 9.
    /// </summary>
    public static void InitDivisionData(JSONNode rawData)
    {
        divCardData = new Dictionary<int, Dictionary<BoxType, int>>();
        divCoinData = new Dictionary<int, int>();
        divCoinMaxData = new Dictionary<int, int>();

        for (int a = 0; a < rawData.Count; a++)
        {
            divCardData[a] = new Dictionary<BoxType, int>();

            for (int b = 0; b < rawData[a]["boxes"].Count; b++)
            {
                // Add throws if one division lists the same box id twice.
                divCardData[a].Add((BoxType)rawData[a]["boxes"][b]["id"].AsInt, rawData[a]["boxes"][b]["num_cards"].AsInt);
            }

            divCoinData.Add(a, rawData[a]["coins"].AsInt);
            divCoinMaxData.Add(a, rawData[a]["coinsMax"].AsInt);
        }
    }

    public void closePopUp()
    {

        canSwipe = true;
        // Only one popup is closed per call, with player info checked first, but the shared parent
        // is always hidden.
        if (popUpPlayerInfo.GetActive())
        {
            popUpPlayerInfo.SetActive(false);
        }
        else if (popUpDivisionInfo.GetActive())
        {
            popUpDivisionInfo.SetActive(false);
        }
        popUpPlayerInfoParent.SetActive(false);
    }
}

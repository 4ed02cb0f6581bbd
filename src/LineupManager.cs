/*
 * Builds and manages a card lineup screen in a Unity scene. On start it creates one card object
 * per collection entry and places it in a grid for the lineup, the owned-but-unused (unlocked)
 * cards, or the not-owned (locked) cards. Static events from LineUpEventManager, ShopEventManager
 * and EventManager drive adding, swapping, improving, sorting and refreshing cards, as well as the
 * popups. A swap takes two clicks: the first records a card in firstCardToChange, and the second
 * finishes the swap in ChangePositions. Open button panels are tracked through the static
 * lastPanelActivated, which Update and deactivateLastPanel close. Lineup edits set lineupChanged,
 * and the lineup is saved when the lineup section unloads.
 */
using UnityEngine;

using UnityEngine.UI;


using System.Collections.Generic;

using UnityEngine.EventSystems;

using TMPro;

using Random = UnityEngine.Random;



public class LineUpManager : MonoBehaviour {
    public static Vector3 inputHitPos;
    public GameObject CardPressed;
    public TextMeshProUGUI numberOfCards;
    public TextMeshProUGUI energy;
    public static bool shaking = false;

    /// <summary>
    /// Swap state: FirstCardPos, SecondCardPos and FirstCardPlayer record where each card sat and
    /// which kind (player or magic) the pending swap is for.
    /// </summary>
    private int FirstCardPos;
    private int SecondCardPos;
    private bool FirstCardPlayer;
    /// <summary>
    /// Last sort key passed to SortCardBy. It is reused after swaps and improvements, so the
    /// unlocked grid keeps the user's chosen order. Until a sort event arrives it is null, and then
    /// only the lineup grids are re-sorted.
    /// </summary>
    private string Order;
    public LineupCard cardSelected;
    /// <summary>
    /// Capacity of the player lineup and the magic lineup. ChangingCards adds a card directly only
    /// while the collection's lineup list is below these counts.
    /// </summary>
    private const int MaxPlayerCards = 8;
    private const int MaxMagicCards = 4;
    public Color[] colors = new Color[MaxPlayerCards];

    public GameObject cardLineup;
    public GameObject cardLocked;


    public GameObject lineupGrid;
    public GameObject lineupMagicGrid;
    public GameObject unlockedGrid;
    public GameObject lockedGrid;

    /// <summary>
    /// Static, so the open button panel is shared by all instances. activeButtons sets it, and
    /// deactivateLastPanel, Addcard and Update close it.
    /// </summary>
    public static GameObject lastPanelActivated;


    public static LineUpManager instance = null;

    private GameObject firstCardToChange;
    private GameObject secondCardToChange;
    protected CollectionManager cm;
    protected SectionManager sm;
    public LineupPlayerPopUp playerInfoPopUp;
    public GameObject popUpBlackBg;
    public GameObject playerInfoNotOwned;

    /// <summary>
    /// Count is the number of owned cards, Total is all cards, and Energy is the summed mana of
    /// lined-up cards. createCards adds to these values and does not reset them.
    /// </summary>
    private int Count = 0;
    private int Total = 0;
    private float Energy = 0;
    private GameObject skillInfoPopUp;

    private LineupServices servicesLineup;
    public GameObject notEnoughCashPopUp;

    public ScrollRect scroll;

    /// <summary>
    /// Dirty flag, set by Addcard and ChangePositions. It is cleared on Start and after
    /// OnSectionUnLoaded saves the lineup.
    /// </summary>
    bool lineupChanged;

    private GameObject ObjectPressed;



    /// <summary>
    /// Only the first instance claims the static instance slot and caches the collection, section
    /// and services references. A later instance returns early and leaves those references unset.
    /// </summary>
    void Awake () {
        if (!instance)
            instance = this;
        else
            return;

        cm = FindObjectOfType<CollectionManager>();
        sm = FindObjectOfType<SectionManager>();
        servicesLineup = FindObjectOfType<LineupServices>();
    }


    /// <summary>
    /// createCards needs cm from Awake. OrderLockedByArena then sorts the freshly created locked
    /// cards. The flag is cleared last, so building the cards does not count as a user change.
    /// </summary>
    void Start () {

        createCards();
        OrderLockedByArena();
        UpdateText();
        lineupChanged = false;
    }


    /// <summary>
    /// Re-enables section swiping, which OpenPopUpResources turned off. It then opens the cash
    /// purchase screen through HeaderMenu and closes the open panel and the popup.
    /// </summary>
    public void ClosePopUpAndGoShop () {
        SectionManager.canSwipeSection = true;
        Debug.Log("Enabled swipe");

        FindObjectOfType<HeaderMenu>().GoToBuyCash();
        deactivateLastPanel();
        notEnoughCashPopUp.SetActive(false);
    }


    public void ClosePopUpResources () {
        SectionManager.canSwipeSection = true;
        Debug.Log("Enabled swipe");

        notEnoughCashPopUp.SetActive(false);
    }

    /// <summary>
    /// Shown when an improvement costs more than User.cash. Swiping between sections stays off
    /// until one of the close methods runs.
    /// </summary>
    public void OpenPopUpResources () {
        SectionManager.canSwipeSection = false;
        Debug.Log("Disabled swipe");
        notEnoughCashPopUp.SetActive(true);
    }

    /// <summary>
    /// Subscriptions are made here and removed in OnDisable. A delegate built with new for the same
    /// target and method compares equal, so the -= calls remove the handlers added here.
    /// </summary>
    void OnEnable () {
        LineUpEventManager.SortCard += new LineUpEventManager.SortCardsEventHandler (SortCardBy);
        LineUpEventManager.ChangeCard += new LineUpEventManager.ChangeCardEventHandler (ChangingCards);
        LineUpEventManager.ImproveCard += new LineUpEventManager.ImproveCardEventHandler (ImprovingCards);
        LineUpEventManager.ClickCard += new LineUpEventManager.ClickCardeventHandler (OnClickCard);
        LineUpEventManager.ShowPopUp += new LineUpEventManager.SkillInfoPopUpEventHandler (ShowingPopUp);
        LineUpEventManager.HidePopUp += new LineUpEventManager.SkillInfoPopUpEventHandler (HidingPopUp);
        LineUpEventManager.DeactivatePanel += new LineUpEventManager.DeactivatePanelEventHandler (deactivateLastPanel);

        EventManager.SectionUnLoaded += new EventManager.SectionLoadedHandler (OnSectionUnLoaded);
        LineUpEventManager.ImproveCardDidFinish += new LineUpEventManager.ImproveCardDidFinishEventHandler (OnCardLevelUpDidFinish);
        ShopEventManager.CardBought += new ShopEventManager.CardBoughtHandler (OnCardUpdateDidFinish);
        ShopEventManager.CardDonated += new ShopEventManager.CardDonatedHandler (OnCardDonatedDidFinish);
        ShopEventManager.CardReceivedDonation += new ShopEventManager.CardReceivedDonationHandler (OnCardDonationReceivedDidFinish);
        LineUpEventManager.CardReceivedDidFinish += new LineUpEventManager.CardReceivedDidFinishEventHandler (OnCardUpdateDidFinish);
        EventManager.SectionLoaded += new EventManager.SectionLoadedHandler (OnSectionLoaded);
    }

    void OnDisable () {
        LineUpEventManager.SortCard -= new LineUpEventManager.SortCardsEventHandler (SortCardBy);
        LineUpEventManager.ChangeCard -= new LineUpEventManager.ChangeCardEventHandler (ChangingCards);
        LineUpEventManager.ImproveCard -= new LineUpEventManager.ImproveCardEventHandler (ImprovingCards);
        LineUpEventManager.ClickCard -= new LineUpEventManager.ClickCardeventHandler (OnClickCard);
        LineUpEventManager.ShowPopUp -= new LineUpEventManager.SkillInfoPopUpEventHandler (ShowingPopUp);
        LineUpEventManager.HidePopUp -= new LineUpEventManager.SkillInfoPopUpEventHandler (HidingPopUp);
        LineUpEventManager.DeactivatePanel -= new LineUpEventManager.DeactivatePanelEventHandler (deactivateLastPanel);

        EventManager.SectionUnLoaded -= new EventManager.SectionLoadedHandler (OnSectionUnLoaded);
        LineUpEventManager.ImproveCardDidFinish -= new LineUpEventManager.ImproveCardDidFinishEventHandler (OnCardLevelUpDidFinish);
        ShopEventManager.CardBought -= new ShopEventManager.CardBoughtHandler (OnCardUpdateDidFinish);
        ShopEventManager.CardDonated -= new ShopEventManager.CardDonatedHandler (OnCardDonatedDidFinish);
        ShopEventManager.CardReceivedDonation -= new ShopEventManager.CardReceivedDonationHandler (OnCardDonationReceivedDidFinish);
        LineUpEventManager.CardReceivedDidFinish -= new LineUpEventManager.CardReceivedDidFinishEventHandler (OnCardUpdateDidFinish);
        EventManager.SectionLoaded -= new EventManager.SectionLoadedHandler (OnSectionLoaded);
    }

    /// <summary>
    /// Entering any section closes the open card panel, the popups and the not-owned card popup.
    /// </summary>
    private void OnSectionLoaded (MenuSection s) {
        deactivateLastPanel();
        playerInfoNotOwned.GetComponent<PopUpPlayerShop>().CloseThis();
    }

    /// <summary>
    /// Re-initialises the matching card view with the updated data, using the player or magic
    /// initialiser. Cards that are not found, such as locked ones, are skipped.
    /// </summary>
    private void OnCardLevelUpDidFinish (CardData cd, int exp) {
        LineupCard card = GetCardById(cd.id);

        if (card != null) {
            if (cd.isPlayer) {
                card.InitCard(cd);
            } else {
                card.InitMagicCard(cd);
            }
        }

    }

    /// <summary>
    /// Same refresh as OnCardLevelUpDidFinish, but for bought or received cards. It also calls
    /// UpdateText, because the owned count shown in the "owned/total" text may have changed.
    /// </summary>
    private void OnCardUpdateDidFinish (CardData cd) {
        LineupCard card = GetCardById(cd.id);

        if (card != null) {
            if (cd.isPlayer) {
                card.InitCard(cd);
            } else {
                card.InitMagicCard(cd);
            }
        }

        UpdateText();
    }

    private void OnCardDonatedDidFinish (CardData cd, int cash, int exp) {
        LineupCard card = GetCardById(cd.id);

        if (card != null) {
            if (cd.isPlayer) {
                card.InitCard(cd);
            } else {
                card.InitMagicCard(cd);
            }
        }
    }

    private void OnCardDonationReceivedDidFinish (CardData cd, int amount) {
        LineupCard card = GetCardById(cd.id);

        if (card != null) {
            if (cd.isPlayer) {
                card.InitCard(cd);
            } else {
                card.InitMagicCard(cd);
            }
        }
    }

    /// <summary>
    /// The reference is kept so that deactivateLastPanel can hide the skill popup later through
    /// HidePopUpEvent.
    /// </summary>
    void ShowingPopUp (GameObject skillInfo) {
        skillInfo.SetActive(true);
        skillInfoPopUp = skillInfo;
    }

    void HidingPopUp (GameObject skillInfo) {
        skillInfo.SetActive(false);
        skillInfoPopUp = null;
    }

    /// <summary>
    /// Saves only when leaving the lineup section after an edit. CheckLineup currently returns true
    /// in every case, so the flag alone decides.
    /// </summary>
    private void OnSectionUnLoaded (MenuSection section) {
        if (section is LineupSection && lineupChanged && CheckLineup()) {
            servicesLineup.StoreLineup();
            lineupChanged = false;
        }
    }

    bool CheckLineup () {
        return true;
    }

    /// <summary>
    /// Sums the mana of at most the first 8 player children and 4 magic children, storing it in
    /// Energy. The text that UpdateText shows comes from GetEnergyAverage, which recomputes its
    /// value from the collection's linedUp flags.
    /// </summary>
    void CalculateEnergy () {
        Energy = 0;
        for (int i = 0; i < MaxPlayerCards; i++) {
            if (i < lineupGrid.transform.childCount) {
                Energy += lineupGrid.transform.GetChild(i).GetComponent<LineupCard>().cd.mana;
            }
        }

        for (int i = 0; i < MaxMagicCards; i++) {
            if (i < lineupMagicGrid.transform.childCount) {
                Energy += lineupMagicGrid.transform.GetChild(i).GetComponent<LineupCard>().cd.mana;
            }
        }
        UpdateText();
    }

    /// <summary>
    /// A click finishes a swap only when a first card is pending, the clicked card is in the
    /// lineup, and both cards are the same kind (player or magic). Otherwise the click opens the
    /// clicked card's button panel. After a swap, the pending references are cleared and the
    /// panel-closed and swap-done events fire.
    /// </summary>
    void OnClickCard (GameObject card, int position) {
        if (firstCardToChange != null && card.GetComponentInChildren<LineupCard>().cd.linedUp && (card.GetComponentInChildren<LineupCard>().cd.isPlayer == FirstCardPlayer)) {
            secondCardToChange = card;
            SecondCardPos = position;
            ChangePositions (FirstCardPos, SecondCardPos, FirstCardPlayer);
            CalculateEnergy ();
            firstCardToChange = null;
            secondCardToChange = null;
            LineUpEventManager.DeactivatePanelEvent ();
            LineUpEventManager.CardSwapDoneEvent ();
        }
        else {
            activeButtons (card.GetComponentInChildren<LineupCard>());
        }
    }

    /// <summary>
    /// Handles the "use" action on a card. The card is added straight to its lineup while the
    /// matching collection list has room (under 8 players or 4 magics). With a full lineup, a card
    /// not yet lined up becomes the first card of a swap, and the lineup cards of its kind are
    /// flagged to shake until the user picks one.
    /// </summary>
    void ChangingCards (GameObject card, int position) {
        if (card == null || card.GetComponent<LineupCard>() == null || card.GetComponent<LineupCard>().cd == null) {
            return;
        }

        if (card.GetComponent<LineupCard>().cd.isPlayer && cm.lineupCards.Count < MaxPlayerCards) {
            Addcard (card);
            return;
        }
        if (!card.GetComponent<LineupCard>().cd.isPlayer && cm.lineupMagicCards.Count < MaxMagicCards) {
            Addcard (card);
            return;
        }

        if (!card.GetComponent<LineupCard>().cd.linedUp) {
            firstCardToChange = card;
            FirstCardPos = position;
            FirstCardPlayer = card.GetComponent<LineupCard>().cd.isPlayer;
            if (FirstCardPlayer) {
                for (int i = 0; i < cm.lineupCards.Count; i++) {
                    if (i < lineupGrid.transform.childCount) {
                        lineupGrid.transform.GetChild(i).GetComponent<LineupCard>().shake = true;
                    }
                }
            } else {
                for (int i = 0; i < cm.lineupMagicCards.Count; i++) {
                    if (i < lineupMagicGrid.transform.childCount) {
                        lineupMagicGrid.transform.GetChild(i).GetComponent<LineupCard>().shake = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the card into the player or magic lineup grid and marks it lined up. It expects
    /// lastPanelActivated to be set, as it is while the card's button panel is open, and then
    /// closes that panel.
    /// </summary>
    void Addcard (GameObject card) {
        if (card.GetComponent<LineupCard>().cd.isPlayer) {
            card.transform.SetParent(lineupGrid.transform);
        } else {
            card.transform.SetParent(lineupMagicGrid.transform);
        }

        card.GetComponent<LineupCard>().cd.linedUp = true;
        lastPanelActivated.SetActive(false);
        lastPanelActivated = null;
        CalculateEnergy();
        lineupChanged = true;
    }

    /// <summary>
    /// Exchanges the two cards across grids. For example, if the first card sat at unlocked index 3
    /// and the second at lineup index 1, the first card goes to lineup index 1 and the second card
    /// goes to unlocked index 3. The collection is told of both changes, then the grids are
    /// re-sorted with the stored key.
    /// </summary>
    void ChangePositions (int firstPos, int secondPos, bool isPlayer) {

        if (isPlayer) {
            firstCardToChange.transform.SetParent(lineupGrid.transform);
        } else {
            firstCardToChange.transform.SetParent(lineupMagicGrid.transform);
        }

        // The first card takes the second card's lineup slot, and the second card takes the first
        // card's old slot in the unlocked grid.
        firstCardToChange.transform.SetSiblingIndex(secondPos);
        firstCardToChange.GetComponent<LineupCard>().cd.linedUp = true;

        secondCardToChange.transform.SetParent(unlockedGrid.transform);
        secondCardToChange.transform.SetSiblingIndex(firstPos);
        secondCardToChange.GetComponent<LineupCard>().cd.linedUp = false;

        cm.SetCardAsLinedUp(firstCardToChange.GetComponent<LineupCard>().cd, secondCardToChange.GetComponent<LineupCard>().cd);

        lineupChanged = true;

        SortCardBy(Order);
    }

    /// <summary>
    /// Checks the cost against User.cash locally before calling the service. If the player cannot
    /// afford it, the resources popup is shown instead. The analytics event uses the card's values
    /// before the upgrade.
    /// </summary>
    void ImprovingCards (LineupCard card) {
        if (card.cd.improveCost <= User.cash) {
            CardType type;
            if (card.cd.isPlayer) {
                type = CardType.Player;
                AnalyticOthersEventManager.IncreasePlayerEvent(card.cd.lvl, User.userDivision, User.userLevel, card.cd.improveCost,card.cd.improveExp);
            } else {
                type = CardType.Magic;
                AnalyticOthersEventManager.IncreaseSkillEvent(card.cd.lvl, User.userDivision, User.userLevel, card.cd.improveCost,card.cd.improveExp);
            }
            servicesLineup.ImproveCard(card.cd.id,type,card.cd.improveExp);
            deactivateLastPanel();
        }
        else {
            OpenPopUpResources();
        }

        // Cards outside the lineup are re-sorted, since a level change can move them under the
        // current key.
        if (!card.cd.linedUp) {
            SortCardBy(Order);
        }
    }

    /// <summary>
    /// The lineup grids are always sorted by mana first. An unknown or null key leaves the unlocked
    /// grid's order unchanged.
    /// </summary>
    void SortCardBy (string order) {

        OrderLineup();

        Order = order;

        switch (Order) {
            case "type":
                OrderByType();
                break;
            case "level":
                OrderByLevel();
                break;
            case "mana":
                OrderByMana();
                break;
            case "rarity":
                OrderByRarity();
                break;

        }
    }

    /// <summary>
    /// The average is printed with one decimal (for example, 3.4666 becomes "3.5"). The count is
    /// owned magic plus owned player cards over all cards of both kinds, such as "12/40".
    /// </summary>
    void UpdateText () {
        energy.text = GetEnergyAverage().ToString ("F1");
        numberOfCards.text = (cm.GetNumOwnedMagics() + cm.GetNumOwnedPlayers()) + "/" + (cm.GetAllPlayers().Count + cm.GetAllMagicCards().Count);
    }

    /// <summary>
    /// Averages mana over lined-up cards in both collections. For example, mana values 3, 4 and 5
    /// give 12 / 3 = 4. With no lined-up cards the float division is 0/0, which yields NaN.
    /// </summary>
    float GetEnergyAverage () {
        int count = 0;
        float averageEnergy = 0;

        foreach (KeyValuePair<int, CardData> pair in cm.collectionCards) {
            CardData currentCard = pair.Value;

            if (currentCard.linedUp) {
                averageEnergy += currentCard.mana;
                count++;
            }
        }

        foreach (KeyValuePair<int, CardData> pair in cm.collectionMagicCards) {
            CardData currentCard = pair.Value;

            if (currentCard.linedUp) {
                averageEnergy += currentCard.mana;
                count++;
            }
        }

        return averageEnergy / count;
    }

    /// <summary>
    /// Places each player card, then each magic card. Owned lined-up cards go to a lineup grid,
    /// other owned cards go to the unlocked grid, and cards that are not owned use the locked
    /// prefab in the locked grid. Passing false to SetParent keeps the prefab's local layout values
    /// under the new parent.
    /// </summary>
    public void createCards () {
        foreach (KeyValuePair<int, CardData> pair in cm.collectionCards) {
            CardData currentCard = pair.Value;
            GameObject newCard = null;;

            if (currentCard.owned) {
                if (currentCard.linedUp) {

                    newCard = (GameObject) GameObject.Instantiate (cardLineup, Vector3.zero, Quaternion.identity);
                    newCard.transform.SetParent(lineupGrid.transform, false);

                    LineupCard card = newCard.GetComponent<LineupCard>();
                    card.InitCard (currentCard);
                    Energy += currentCard.mana;
                } else {
                    newCard = (GameObject) GameObject.Instantiate (cardLineup, Vector3.zero, Quaternion.identity);
                    newCard.transform.SetParent(unlockedGrid.transform, false);

                    LineupCard card = newCard.GetComponent<LineupCard>();
                    card.InitCard (currentCard);
                }

                Count++;

            } else {
                newCard = (GameObject) GameObject.Instantiate (cardLocked, Vector3.zero, Quaternion.identity);

                newCard.transform.SetParent(lockedGrid.transform, false);

                LockedCards _card = newCard.GetComponent<LockedCards>();
                _card.InitCard (currentCard);
            }

            Total++;

        }
        foreach (KeyValuePair<int, CardData> pair in cm.collectionMagicCards) {
            CardData currentCard = pair.Value;
            GameObject newCard = null;

            if (currentCard.owned) {

                if (currentCard.linedUp) {
                    newCard = (GameObject) GameObject.Instantiate (cardLineup, Vector3.zero, Quaternion.identity);

                    newCard.transform.SetParent(lineupMagicGrid.transform, false);

                    LineupCard card = newCard.GetComponent<LineupCard>();
                    card.InitMagicCard (currentCard);
                    Energy += currentCard.mana;

                } else {
                    newCard = (GameObject) GameObject.Instantiate (cardLineup, Vector3.zero, Quaternion.identity);
                    newCard.transform.SetParent(unlockedGrid.transform, false);

                    LineupCard card = newCard.GetComponent<LineupCard>();
                    card.InitMagicCard (currentCard);
                }

                Count++;
            } else {
                newCard = (GameObject) GameObject.Instantiate (cardLocked, Vector3.zero, Quaternion.identity);
                newCard.transform.SetParent(lockedGrid.transform, false);

                LockedCards _card = newCard.GetComponent<LockedCards>();
                _card.InitMagicCard (currentCard);
            }

            Total++;

        }
    }

    /// <summary>
    /// Sorts both lineup grids by ascending mana using pairwise exchanges. Each SetSiblingIndex
    /// pair swaps the two children and leaves those between them in place. For example, mana
    /// [5,2,3] becomes [2,5,3], then [2,3,5].
    /// </summary>
    void OrderLineup () {
        GameObject firstCard = null,
            secondCard = null;

        for (int i = 0, end = lineupGrid.transform.childCount; i < end - 1; ++i) {
            for (int j = i + 1; j < end; ++j) {
                firstCard = lineupGrid.transform.GetChild(i).gameObject;
                secondCard = lineupGrid.transform.GetChild(j).gameObject;

                if (firstCard.GetComponent<LineupCard>().cd.mana > secondCard.GetComponent<LineupCard>().cd.mana) {
                    secondCard.transform.SetSiblingIndex (firstCard.transform.GetSiblingIndex());
                    firstCard.transform.SetSiblingIndex (j);
                }
            }
        }
        for (int i = 0, end = lineupMagicGrid.transform.childCount; i < end - 1; ++i) {
            for (int j = i + 1; j < end; ++j) {
                firstCard = lineupMagicGrid.transform.GetChild(i).gameObject;
                secondCard = lineupMagicGrid.transform.GetChild(j).gameObject;

                if (firstCard.GetComponent<LineupCard>().cd.mana > secondCard.GetComponent<LineupCard>().cd.mana) {
                    secondCard.transform.SetSiblingIndex (firstCard.transform.GetSiblingIndex());
                    firstCard.transform.SetSiblingIndex (j);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every card object in all four grids and rebuilds them from the collection data. The
    /// unlocked grid is not re-sorted with the stored key here.
    /// </summary>
    public void RefreshLineup () {
        foreach (LineupCard card in lineupGrid.GetComponentsInChildren<LineupCard>(true)) {
            Destroy (card.gameObject);
        }
        foreach (LineupCard card in unlockedGrid.GetComponentsInChildren<LineupCard>(true)) {
            Destroy (card.gameObject);
        }
        foreach (LineupCard card in lineupMagicGrid.GetComponentsInChildren<LineupCard>(true)) {
            Destroy (card.gameObject);
        }
        foreach (LockedCards card in lockedGrid.GetComponentsInChildren<LockedCards>(true)) {
            Destroy (card.gameObject);
        }

        createCards();
        OrderLineup();
        OrderLockedByArena();
    }

    /// <summary>
    /// Closes everything a card interaction may have opened. A pending swap is cancelled only when
    /// a panel was open. The skill popup is hidden through the event, so HidingPopUp also clears
    /// skillInfoPopUp.
    /// </summary>
    public void deactivateLastPanel () {
        popUpBlackBg.SetActive(false);

        if (lastPanelActivated != null) {
            lastPanelActivated.SetActive (false);
            lastPanelActivated = null;
            if (firstCardToChange != null) {
                firstCardToChange = null;
            }
        }
        if (playerInfoPopUp.gameObject.GetActive()) {
            playerInfoPopUp.gameObject.SetActive(false);
            popUpBlackBg.SetActive (false);
        }

        if(skillInfoPopUp != null)
        {
            LineUpEventManager.HidePopUpEvent(skillInfoPopUp);
        }

    }

    /// <summary>
    /// Blocked cards ignore clicks. Opening a panel first closes the previous one, so only one
    /// panel is open at a time. The use button appears only for cards outside the lineup.
    /// </summary>
    public void activeButtons (LineupCard card) {
        if (card != null)
        {
            if (card.blocked)
                return;
        }
            
        if (lastPanelActivated != null) {
            lastPanelActivated.SetActive (false);
        }

        card.panelButtons.SetActive(true);
        if (card.cd.linedUp) {
            card.useButton.SetActive(false);
        } else {
            card.useButton.SetActive(true);
        }
        if (card.cd.isPlayer){

            // The improve button shows when the collection's repeat count reaches the amount
            // needed and none of cost, experience or needed count is -1. For example, a count of 4
            // with 3 needed, cost 100 and experience 20 shows it; a needed count of -1 hides it.
            if(cm.collectionCards[card.cd.id].repeatedCount >= card.cd.repeatedNeededNextLevel &&  card.cd.improveCost != -1 && card.cd.improveExp != -1 && card.cd.repeatedNeededNextLevel != -1)
                card.improveButton.SetActive(true);
            else
                card.improveButton.SetActive(false);
        }
        else{
            if(cm.collectionMagicCards[card.cd.id].repeatedCount >= card.cd.repeatedNeededNextLevel && card.cd.improveCost != -1 && card.cd.improveExp != -1 && card.cd.repeatedNeededNextLevel != -1)
                card.improveButton.SetActive(true);
            else
                card.improveButton.SetActive(false);
        }

        lastPanelActivated = card.panelButtons;
    }

    /// <summary>
    /// Searches the unlocked grid, then the player lineup, then the magic lineup, and returns the
    /// first card with a matching id. The locked grid holds LockedCards and is not searched, so
    /// null means "not found".
    /// </summary>
    private LineupCard GetCardById (int id) {
        GameObject card = null;
        int lenght = unlockedGrid.transform.childCount;

        for (int i = 0; i < lenght; i++) {
            card = unlockedGrid.transform.GetChild(i).gameObject;
            if (card.GetComponent<LineupCard>().cd.id == id) {
                return card.GetComponent<LineupCard>();
            }
        }

        lenght = lineupGrid.transform.childCount;

        for (int i = 0; i < lenght; i++) {
            card = lineupGrid.transform.GetChild(i).gameObject;
            if (card.GetComponent<LineupCard>().cd.id == id) {
                return card.GetComponent<LineupCard>();
            }
        }

        lenght = lineupMagicGrid.transform.childCount;

        for (int i = 0; i < lenght; i++) {
            card = lineupMagicGrid.transform.GetChild(i).gameObject;
            if (card.GetComponent<LineupCard>().cd.id == id) {
                return card.GetComponent<LineupCard>();
            }
        }

        return null;
    }

    /// <summary>
    /// Sorts the unlocked grid by descending level, breaking ties by ascending mana, using the same
    /// swap pattern as OrderLineup.
    /// </summary>
    private void OrderByLevel () {

        GameObject firstCard = null,
            secondCard = null;

        for (int i = unlockedGrid.transform.childCount, j = 0; j < i - 1; ++j) {
            for (int k = j + 1; k < i; ++k) {
                firstCard = unlockedGrid.transform.GetChild(j).gameObject;
                secondCard = unlockedGrid.transform.GetChild(k).gameObject;

                if (firstCard.GetComponent<LineupCard>().cd.lvl < secondCard.GetComponent<LineupCard>().cd.lvl || (firstCard.GetComponent<LineupCard>().cd.lvl == secondCard.GetComponent<LineupCard>().cd.lvl && firstCard.GetComponent<LineupCard>().cd.mana > secondCard.GetComponent<LineupCard>().cd.mana)) {
                    secondCard.transform.SetSiblingIndex (firstCard.transform.GetSiblingIndex());
                    firstCard.transform.SetSiblingIndex (k);
                }
            }
        }
    }

    /// <summary>
    /// Sorts by descending rarity enum value, then by ascending mana.
    /// </summary>
    private void OrderByRarity () {
        GameObject firstCard = null,
            secondCard = null;

        for (int i = unlockedGrid.transform.childCount, j = 0; j < i - 1; ++j) {
            for (int k = j + 1; k < i; ++k) {
                firstCard = unlockedGrid.transform.GetChild(j).gameObject;
                secondCard = unlockedGrid.transform.GetChild(k).gameObject;

                if ((int) firstCard.GetComponent<LineupCard>().cd.rarity < (int) secondCard.GetComponent<LineupCard>().cd.rarity || (firstCard.GetComponent<LineupCard>().cd.rarity == secondCard.GetComponent<LineupCard>().cd.rarity && firstCard.GetComponent<LineupCard>().cd.mana > secondCard.GetComponent<LineupCard>().cd.mana)) {
                    secondCard.transform.SetSiblingIndex (firstCard.transform.GetSiblingIndex());
                    firstCard.transform.SetSiblingIndex (k);
                }
            }
        }

    }

    /// <summary>
    /// Sorts by ascending mana with no tie-breaker. The initial value of secondCard is overwritten
    /// before it is used.
    /// </summary>
    private void OrderByMana () {
        GameObject firstCard = null,
            secondCard = unlockedGrid;

        for (int i = unlockedGrid.transform.childCount, j = 0; j < i - 1; ++j) {
            for (int k = j + 1; k < i; ++k) {
                firstCard = unlockedGrid.transform.GetChild(j).gameObject;
                secondCard = unlockedGrid.transform.GetChild(k).gameObject;

                if (firstCard.GetComponent<LineupCard>().cd.mana > secondCard.GetComponent<LineupCard>().cd.mana) {
                    secondCard.transform.SetSiblingIndex (firstCard.transform.GetSiblingIndex());
                    firstCard.transform.SetSiblingIndex (k);
                }
            }
        }
    }
    /// <summary>
    /// Sorts the locked cards by descending unlock division, then by ascending mana.
    /// </summary>
    private void OrderLockedByArena () {
        GameObject firstCard = null,
            secondCard = lockedGrid;

        for (int i = lockedGrid.transform.childCount, j = 0; j < i - 1; ++j) {
            for (int k = j + 1; k < i; ++k) {
                firstCard = lockedGrid.transform.GetChild(j).gameObject;
                secondCard = lockedGrid.transform.GetChild(k).gameObject;

                if (firstCard.GetComponent<LockedCards>().cd.unlockDivision < secondCard.GetComponent<LockedCards>().cd.unlockDivision || (firstCard.GetComponent<LockedCards>().cd.unlockDivision == secondCard.GetComponent<LockedCards>().cd.unlockDivision &&
                        firstCard.GetComponent<LockedCards>().cd.mana > secondCard.GetComponent<LockedCards>().cd.mana)) {

                    secondCard.transform.SetSiblingIndex (firstCard.transform.GetSiblingIndex());
                    firstCard.transform.SetSiblingIndex (k);
                }
            }
        }
    }

    /// <summary>
    /// After the mana sort, each magic card is moved to the end. j stays put when a card moves
    /// away, because the next card slides into that index. The loop runs exactly end times, so
    /// every card is examined once. For example, [M1,P1,M2,P2] becomes [P1,M1,M2,P2] after M1
    /// moves... and the final order is [P1,P2,M1,M2], with players first and each group still in
    /// mana order.
    /// </summary>
    private void OrderByType () {

        OrderByMana();
        GameObject card = null;
        int end = unlockedGrid.transform.childCount;

        for (int i = 0, j = 0; i != end; ++i) {
            card = unlockedGrid.transform.GetChild(j).gameObject;
            if (!card.GetComponent<LineupCard>().cd.isPlayer) {
                card.transform.SetAsLastSibling();
            } else {
                j++;
            }
        }
    }



    /// <summary>
    /// Index 0 of GetWorldCorners is the bottom-left corner and index 2 is the top-right. The mouse
    /// position is projected to world space at the canvas plane distance, then tested against that
    /// box, edges included.
    /// </summary>
    private bool IsOver (GameObject go) {
        Vector3[] NewCoord = new Vector3[4];

        go.GetComponent<RectTransform>().GetWorldCorners(NewCoord);

        Vector2 touchPos = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, this.GetComponentInParent<Canvas>().planeDistance));

        if (touchPos.x >= NewCoord[0].x && touchPos.y >= NewCoord[0].y && touchPos.x <= NewCoord[2].x && touchPos.y <= NewCoord[2].y) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// During the tutorial the scroll view is held at normalized position (1,1). Otherwise, a press
    /// outside the open panel closes it and deselects the card, unless the selected object is
    /// tagged "Card". Presses are ignored while the player info popup is open.
    /// </summary>
    void Update () {
        if (LineupTutorialManager.isTutorialInProgress) {
            scroll.normalizedPosition = Vector2.one;
        } else {
            if (playerInfoPopUp.gameObject.GetActive() && Input.GetMouseButtonDown(0)) {
                return;
            }

            if (lastPanelActivated != null && Input.GetMouseButtonDown(0)) {
                if (IsOver(lastPanelActivated)) {

                } else {
                    if (EventSystem.current.currentSelectedGameObject==null || !EventSystem.current.currentSelectedGameObject.CompareTag("Card")) {
                        LineUpEventManager.UnselectCardEvent();
                        LineUpEventManager.DeactivatePanelEvent();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the blocked flag on the lineup cards (up to the collection's lineup list counts) and on
    /// every unlocked card. activeButtons then ignores clicks on blocked cards.
    /// </summary>
    public void SetBlockCards(bool blocked=true)
    {
        for (int i=0; i< cm.lineupCards.Count; i++)
        {
             if (i < lineupGrid.transform.childCount)
                    lineupGrid.transform.GetChild(i).GetComponent<LineupCard>().blocked=blocked;
        }
        for (int i=0; i< cm.lineupMagicCards.Count; i++)
        {
            if (i < lineupMagicGrid.transform.childCount)
                lineupMagicGrid.transform.GetChild(i).GetComponent<LineupCard>().blocked=blocked;
        }
        int lenght = unlockedGrid.transform.childCount;
        LineupCard card = null;
        for (int i = 0; i < lenght; i++)
        {
            card = unlockedGrid.transform.GetChild(i).GetComponent<LineupCard>();
            card.blocked=blocked;
        }
    }

    /// <summary>
    /// Returns the first active card in the unlocked grid, or null if it is empty.
    /// GetComponentsInChildren skips inactive objects here.
    /// </summary>
    public LineupCard GetNotLinedUpCard(){
        foreach(LineupCard card in unlockedGrid.GetComponentsInChildren<LineupCard>()){
            if(card!=null)
                return card;
        }
        return null;
    }

    /// <summary>
    /// Like GetNotLinedUpCard, but it skips cards whose blocked flag is set.
    /// </summary>
    public LineupCard GetUnblockedCard(){
        foreach(LineupCard card in unlockedGrid.GetComponentsInChildren<LineupCard>()){
            if(card!=null && !card.blocked)
                return card;
        }
        return null;
    }

    /// <summary>
    /// Fills the not-owned card popup with the card data before showing it.
    /// </summary>
    public void OpenInfoNotOwned(CardData cd){
        playerInfoNotOwned.GetComponent<PopUpPlayerShop>().Init(cd);
        playerInfoNotOwned.SetActive(true);
    }
}

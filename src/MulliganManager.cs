/*
 * Runs the mulligan phase for the user's opening hand of three creature cards and two magic cards,
 * each kept in a fixed slot. A MulliganStarted event resets the state, deals the hand, starts a
 * countdown and enables clicks. MulliganEnd, called from outside or by the timeout, locks the
 * cards, replaces the discarded ones through a timed coroutine and reports to the GameManager four
 * seconds later. The phase closes, hiding the container and raising MulliganEndEvent, only once
 * isUserEnded and isRivalEnded are both set and no end animation is running; bot games set
 * isRivalEnded at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class MulliganManager : MonoBehaviour
{
    public GameObject mulliganContainer;
    public GameObject continueButton;
    public GameObject waitingForRivalText;
    public GameObject initialHandText;
    public GameObject changeCardText;

    /// <summary>
    /// Both flags must be true for the phase to end; bot games keep isRivalEnded true.
    /// </summary>
    public bool isRivalEnded = false;
    public bool isUserEnded = false;
    private float mulliganStartedTime;
    public float timeMulliganEnded;
    /// <summary>
    /// Seconds of real time before the mulligan ends on its own; the countdown label appears for
    /// the last mulliganShowTimeLeftTime of them.
    /// </summary>
    public float mulliganMaxTime = 10;
    public float mulliganShowTimeLeftTime = 5;
    public TextMeshProUGUI timeLeftLabel;
    public TextMeshProUGUI whoStartsLabel;

    public GameObject cardBigPrefab;
    public GameObject magicCardPrefab;
    public GameManager gm;

    public GameObject cardSlot1;
    public GameObject cardSlot2;
    public GameObject cardSlot3;

    public GameObject magicSlot1;
    public GameObject magicSlot2;

    /// <summary>
    /// Set during the four-second wait in EndMulliganAfterAnim, and it stops CheckMulliganEnd from
    /// closing the phase while cards are still being swapped.
    /// </summary>
    private bool animationInProgress = false;
    private bool isBotGame = false;

    private void OnEnable()
    {
        // The subscriptions are removed in OnDisable, so a disabled manager no longer reacts to
        // these events.
        GameEventManager.MulliganStarted += OnMulliganStarted;
        GameEventManager.RivalMulliganEnded += OnRivalMulliganEnded;
        GameEventManager.GameEnd += OnGameEnded;
        GameEventManager.BotGameStarted += OnBotGameStarted;
    }

    private void OnDisable()
    {
        GameEventManager.MulliganStarted -= OnMulliganStarted;
        GameEventManager.RivalMulliganEnded -= OnRivalMulliganEnded;
        GameEventManager.GameEnd -= OnGameEnded;
        GameEventManager.BotGameStarted -= OnBotGameStarted;
    }

    private void OnBotGameStarted()
    {
        // isBotGame stays set for the rest of this object's life, so every later ResetMulligan
        // also marks the rival as done.
        isBotGame = true;
        isRivalEnded = true;
    }

    private void OnGameEnded()
    {
        mulliganContainer.SetActive(false);
    }

    private void OnMulliganStarted()
    {
        ResetMulligan();
        SetWhoStartsLabel();
        mulliganContainer.SetActive(true);
        StartCoroutine(CheckTimeRoutine());
        // Drawing must come after ResetMulligan has emptied the slots and before
        // SetInteractableAllCards, which reaches the card components through the filled slots.
        DrawCards();
        SetInteractableAllCards(true);
    }

    private void SetWhoStartsLabel()
    {
        if (gm.IsPlayerTurn(this.gm.userPlayer))
        {
            whoStartsLabel.text = I18NDictionary.Get("info", "you_start", "YOU START");
        }
        else
        {
            whoStartsLabel.text = I18NDictionary.Get("info", "rival_starts","RIVAL WILL START");
        }
    }

    private void ResetMulligan()
    {
        mulliganStartedTime = Time.realtimeSinceStartup;
        isUserEnded = false;
        if(!isBotGame)
        {
            isRivalEnded = false;
        }
        else
        {
            isRivalEnded = true;
        }
        // The slots are emptied here so that DrawCards finds free slots; SetCard(null) clears each
        // slot at once, even though Unity only destroys the objects at the end of the frame.
        DestroyAllCards();
        continueButton.SetActive(true);
        waitingForRivalText.SetActive(false);
        initialHandText.SetActive(true);
        changeCardText.SetActive(true);
        timeLeftLabel.gameObject.SetActive(false);
    }

    public void MulliganEnd()
    {
        // Recorded when the user side finishes, whether MulliganEnd is called from outside or by
        // the timeout in CheckTimeRoutine.
        timeMulliganEnded = Time.realtimeSinceStartup;
        isUserEnded = true;
        continueButton.SetActive(false);
        waitingForRivalText.SetActive(true);
        initialHandText.SetActive(false);
        changeCardText.SetActive(false);
        timeLeftLabel.gameObject.SetActive(false);
        SetInteractableAllCards(false);
        // The swap coroutine waits about 1.7 seconds in total, which fits inside the four seconds
        // that EndMulliganAfterAnim waits, so the new hand is in place before the GameManager is
        // told.
        SwapDiscardedCards();
        StartCoroutine(EndMulliganAfterAnim());
    }

    IEnumerator EndMulliganAfterAnim()
    {
        this.animationInProgress = true;
        yield return new WaitForSeconds(4.0f);
        this.animationInProgress = false;

        // CheckMulliganEnd is called again here because a rival end that arrived during the wait
        // was ignored while animationInProgress was true.
        FindObjectOfType<GameManager>().UserMulliganEnded();
        CheckMulliganEnd();
    }

    private void SwapDiscardedCards()
    {
        StartCoroutine(SwapDiscardedCardsRoutine());
    }

    IEnumerator SwapDiscardedCardsRoutine()
    {
        // The same check runs again after the new cards are dealt, and it raises the event a
        // second time if it still finds a discarded card.
        if (AnyCardToDiscard())
        {
            GameEventManager.MulliganCardSwapEvent();
        }

        MoveAwayDiscardedCards();
        // The 1.5 second wait covers the 0.625 second MoveAway slide before the cards are
        // destroyed.
        yield return new WaitForSeconds(1.5f);
        DestroyDiscardedCards();
        DestroyDiscardedMagicCards();
        yield return new WaitForSeconds(0.1f);
        HandManager hm = FindObjectOfType<HandManager>();
        // The discarded magic cards are gone by now, so GetHandMagicTypes lists only the ids of
        // the kept ones; this runs before DrawNewMagicCards creates the replacements.
        hm.ResetMagicsWithException(GetHandMagicTypes());
        yield return new WaitForSeconds(0.1f);
        DrawNewCards();
        DrawNewMagicCards();
        // ResetMagicsUsed runs after the replacements were registered through the AddMagicToUsed
        // call in CreateMagicCard.
        hm.ResetMagicsUsed();

        if (AnyCardToDiscard())
        {
            GameEventManager.MulliganCardSwapEvent();
        }

        yield return null;
    }

    private bool AnyCardToDiscard()
    {
        // Every slot must hold a card here, because a call on a null card throws; both calls
        // happen while all five slots hold cards.
        return this.cardSlot1.GetComponent<Slot>().card.GetComponent<MulliganCard>().isDiscarded ||
               this.cardSlot2.GetComponent<Slot>().card.GetComponent<MulliganCard>().isDiscarded ||
               this.cardSlot3.GetComponent<Slot>().card.GetComponent<MulliganCard>().isDiscarded ||
               this.magicSlot1.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().isDiscarded ||
               this.magicSlot2.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().isDiscarded;
    }

    private void MoveAwayDiscardedCards()
    {
        // MoveAway itself skips kept cards; an exception is logged, and it stops the calls that
        // follow it.
        try
        {
            cardSlot1.GetComponent<Slot>().card.GetComponent<MulliganCard>().MoveAway();
            cardSlot2.GetComponent<Slot>().card.GetComponent<MulliganCard>().MoveAway();
            cardSlot3.GetComponent<Slot>().card.GetComponent<MulliganCard>().MoveAway();
            magicSlot1.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().MoveAway();
            magicSlot2.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().MoveAway();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex);
        }
    }

    private void SetInteractableAllCards(bool interactable)
    {
        try
        {
            // Only the first slot of each group is tested, and the other slots in that group are
            // assumed to match it.
            if (cardSlot1.GetComponent<Slot>().card.GetComponent<MulliganCard>() != null)
            {
                cardSlot1.GetComponent<Slot>().card.GetComponent<MulliganCard>().SetInteractable(interactable);
                cardSlot2.GetComponent<Slot>().card.GetComponent<MulliganCard>().SetInteractable(interactable);
                cardSlot3.GetComponent<Slot>().card.GetComponent<MulliganCard>().SetInteractable(interactable);
            }

            if (magicSlot1.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>() != null)
            {
                magicSlot1.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().SetInteractable(interactable);
                magicSlot2.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().SetInteractable(interactable);
            }
        }
        catch(System.Exception e)
        {
            Debug.Log(e);
        }
    }

    private void OnRivalMulliganEnded()
    {
        isRivalEnded = true;
        CheckMulliganEnd();
    }

    private void CheckMulliganEnd()
    {
        if (isRivalEnded && isUserEnded && !animationInProgress)
        {
            StartCoroutine(EndMulliganWithAnimRoutine());
        }
    }

    IEnumerator EndMulliganWithAnimRoutine()
    {
        // Polls once a second while an end animation is running, then hides the container and
        // announces the end.
        while (this.animationInProgress)
        {
            yield return new WaitForSeconds(1f);
        }

        mulliganContainer.SetActive(false);
        GameEventManager.MulliganEndEvent();
    }

    private void DrawCards()
    {
        // The card pool is started once per deal; DrawNewCards later draws without starting it
        // again.
        this.gm.userPlayer.StartCardPool(TurnData.TurnOwner.HOST);
        CreateCard();
        CreateCard();
        CreateCard();

        CreateMagicCard();
        CreateMagicCard();
    }

    
    IEnumerator CheckTimeRoutine()
    {
        mulliganStartedTime = Time.realtimeSinceStartup;
        // The loop stops when time runs out or the user ends first; the one-second wait between
        // checks runs on scaled time, while elapsed time is read from realtimeSinceStartup.
        while (mulliganStartedTime + mulliganMaxTime > Time.realtimeSinceStartup && !isUserEnded)
        {
            if (Time.realtimeSinceStartup - mulliganStartedTime >= mulliganMaxTime - mulliganShowTimeLeftTime)
            {
                timeLeftLabel.gameObject.SetActive(true);
                // Shows the whole seconds left, rounded down: after 6.3 s of a 10 s limit the
                // label reads 3'.
                timeLeftLabel.text = (int)(mulliganMaxTime - (Time.realtimeSinceStartup - mulliganStartedTime)) + "'";
            }
            yield return new WaitForSeconds(1f);
        }

        // Only a timeout reaches MulliganEnd here; if the user already ended, the routine exits
        // quietly.
        if (!isUserEnded)
        {
            timeLeftLabel.gameObject.SetActive(false);
            MulliganEnd();
        }
    }
    
    public List<CardData> GetHandCards()
    {
        // The cards are returned in slot order, and all three slots must hold a card.
        return new List<CardData>(){
            cardSlot1.GetComponent<Slot>().card.GetComponent<MulliganCard>().cd,
            cardSlot2.GetComponent<Slot>().card.GetComponent<MulliganCard>().cd,
            cardSlot3.GetComponent<Slot>().card.GetComponent<MulliganCard>().cd    
        };
    }

    public List<CardMagic> GetHandMagicCards()
    {
        return new List<CardMagic>() {
            magicSlot1.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().card,
            magicSlot2.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().card
        };
    }

    public List<int> GetHandMagicTypes()
    {
        List<int> ids = new List<int>();

        // Empty slots are skipped: with magicSlot2 just cleared, the list holds only the id of the
        // card in magicSlot1.
        if (magicSlot1.GetComponent<Slot>().card != null)
        {
            ids.Add(magicSlot1.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().card.data.id);
        }

        if (magicSlot2.GetComponent<Slot>().card != null)
        {
            ids.Add(magicSlot2.GetComponent<Slot>().card.GetComponent<MulliganMagicCard>().card.data.id);
        }

        return ids;
    }

    #region Card Creation

    public void CreateCard()
    {
        MulliganCard cd = null;
        GameObject go = null;
        go = (GameObject)GameObject.Instantiate(cardBigPrefab, Vector3.zero, Quaternion.identity);
        // GetEmptySlot returns null when all three slots are full, and calling GetComponent on
        // that null then throws, so a card must be created only when a slot is free.
        Slot slot = GetEmptySlot().GetComponent<Slot>();
        go.transform.SetParent(slot.transform, false);
        cd = go.GetComponent<MulliganCard>();
        slot.SetCard(cd.gameObject);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        CardData card = this.gm.userPlayer.DrawCard(TurnData.TurnOwner.HOST);
        cd.Init(card);
    }

    public void CreateMagicCard()
    {
        HandManager hm = FindObjectOfType<HandManager>();
        // The magic is created before the view so that Init can show it, and its id is passed to
        // AddMagicToUsed afterwards.
        CardMagic magic = hm.CreateRandomMagic(this.gm.userPlayer);

        MulliganMagicCard cd = null;
        GameObject go = null;
        go = (GameObject)GameObject.Instantiate(magicCardPrefab, Vector3.zero, Quaternion.identity);
        Slot slot = GetEmptyMagicSlot().GetComponent<Slot>();
        go.transform.SetParent(slot.transform, false);
        cd = go.GetComponent<MulliganMagicCard>();
        slot.SetCard(cd.gameObject);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(0.48f,0.48f,0.48f);

        cd.Init(magic);
        hm.AddMagicToUsed(magic.data.id);
    }

    public GameObject GetEmptySlot()
    {
        Slot slot = null;

        // Slots are checked in the order 1, 2, 3, so DrawNewCards, which tests the same order,
        // gets its new card in the very slot it found empty.
        slot = this.cardSlot1.GetComponent<Slot>();
        if (slot.card == null)
            return this.cardSlot1;

        slot = this.cardSlot2.GetComponent<Slot>();
        if (slot.card == null)
            return this.cardSlot2;

        slot = this.cardSlot3.GetComponent<Slot>();
        if (slot.card == null)
            return this.cardSlot3;

        return null;
    }

    public void DestroyDiscardedCards()
    {
        Slot slot = null;
        MulliganCard card = null;

        slot = cardSlot1.GetComponent<Slot>();

        if (slot.card != null)
        {
            card = slot.card.GetComponent<MulliganCard>();
            if (card.isDiscarded)
            {
                // The slot is cleared before Destroy so that it reads as empty at once; Unity only
                // removes the object at the end of the frame.
                slot.SetCard(null);
                GameObject.Destroy(card.gameObject);
            }
        }

        slot = cardSlot2.GetComponent<Slot>();

        if (slot.card != null)
        {
            card = slot.card.GetComponent<MulliganCard>();
            if (card.isDiscarded)
            {
                slot.SetCard(null);
                GameObject.Destroy(card.gameObject);
            }
        }

        slot = cardSlot3.GetComponent<Slot>();

        if (slot.card != null)
        {
            card = slot.card.GetComponent<MulliganCard>();
            if (card.isDiscarded)
            {
                slot.SetCard(null);
                GameObject.Destroy(card.gameObject);
            }
        }
    }

    public void DestroyDiscardedMagicCards()
    {
        Slot slot = null;
        MulliganMagicCard card = null;

        slot = magicSlot1.GetComponent<Slot>();

        if (slot.card != null)
        {
            card = slot.card.GetComponent<MulliganMagicCard>();
            if (card.isDiscarded)
            {
                slot.SetCard(null);
                GameObject.Destroy(card.gameObject);
            }
        }

        slot = magicSlot2.GetComponent<Slot>();

        if (slot.card != null)
        {
            card = slot.card.GetComponent<MulliganMagicCard>();
            if (card.isDiscarded)
            {
                slot.SetCard(null);
                GameObject.Destroy(card.gameObject);
            }
        }
    }

    private void DestroyAllCards()
    {
        Slot slot = null;

        slot = cardSlot1.GetComponent<Slot>();

        if (slot.card != null)
        {
            // The order relative to SetCard does not matter here, because Destroy takes effect at
            // the end of the frame.
            GameObject.Destroy(slot.card.gameObject);
            slot.SetCard(null);
        }

        slot = cardSlot2.GetComponent<Slot>();

        if (slot.card != null)
        {
            GameObject.Destroy(slot.card.gameObject);
            slot.SetCard(null);
        }

        slot = cardSlot3.GetComponent<Slot>();

        if (slot.card != null)
        {
            GameObject.Destroy(slot.card.gameObject);
            slot.SetCard(null);
        }

        slot = magicSlot1.GetComponent<Slot>();

        if (slot.card != null)
        {
            GameObject.Destroy(slot.card.gameObject);
            slot.SetCard(null);
        }

        slot = magicSlot2.GetComponent<Slot>();

        if (slot.card != null)
        {
            GameObject.Destroy(slot.card.gameObject);
            slot.SetCard(null);
        }
    }

    public void DrawNewCards()
    {
        Slot slot = null;

        slot = cardSlot1.GetComponent<Slot>();
        if (slot.card == null)
        {
            CreateCard();
            // slot.card now refers to the card that CreateCard just put in this slot, and that
            // card then slides down from 500 units above.
            slot.card.GetComponent<MulliganCard>().MoveIn();
        }

        slot = cardSlot2.GetComponent<Slot>();
        if (slot.card == null)
        {
            CreateCard();
            slot.card.GetComponent<MulliganCard>().MoveIn();
        }

        slot = cardSlot3.GetComponent<Slot>();
        if (slot.card == null)
        {
            CreateCard();
            slot.card.GetComponent<MulliganCard>().MoveIn();
        }
    }

    public void DrawNewMagicCards()
    {
        Slot slot = null;

        slot = magicSlot1.GetComponent<Slot>();
        if (slot.card == null)
        {
            CreateMagicCard();
            slot.card.GetComponent<MulliganMagicCard>().MoveIn();
        }

        slot = magicSlot2.GetComponent<Slot>();
        if (slot.card == null)
        {
            CreateMagicCard();
            slot.card.GetComponent<MulliganMagicCard>().MoveIn();
        }
    }

    public GameObject GetEmptyMagicSlot()
    {
        Slot slot = null;

        // Uses the same first-empty order as GetEmptySlot, for the two magic slots, and returns
        // null when both are full.
        slot = this.magicSlot1.GetComponent<Slot>();
        if (slot.card == null)
            return this.magicSlot1;

        slot = this.magicSlot2.GetComponent<Slot>();
        if (slot.card == null)
            return this.magicSlot2;

        return null;
    }
    #endregion
}

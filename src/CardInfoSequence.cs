/*
 * Tutorial step that teaches the user to long-press a card to open its enlarged view.
 * StartSequence checks that a playable magic card exists, then disables the End Turn button,
 * blocks tokens and all cards, and shows a popup. It then starts a routine that unblocks only that
 * card and holds the pointer hand over it. Any PopUpBigCard event closes the popup, unblocks cards
 * and tokens, and advances to the next sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardInfoSequence : SequenceBase
{
    private UIOverlayPRINOTRA overlay;
    private TutorialHandManager hm;
    private IEnumerator routine;


    public override TutorialSequenceType GetSequenceType()
    {
        return TutorialSequenceType.CardInfo;
    }

    private void OnEnable()
    {
        GameEventManager.PopUpBigCard += OnCardSelected;
    }

    private void OnDisable()
    {
        GameEventManager.PopUpBigCard -= OnCardSelected;
    }

    /// <summary>
    /// Any big-card popup ends the step, because the card argument is not checked.
    /// </summary>
    private void OnCardSelected(Card c)
    {
        if (overlay != null)
        {
            overlay.Close();
        }
        hm.UnBlockAllCards();
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        TutorialPointerHand.Stop();
        FindObjectOfType<TutorialBoardManager>().UnblockAllTokens();
        TutorialEventManager.TutorialSequenceEndedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        EndSequence();
    }

    public override void StartSequence()
    {
        hm = FindObjectOfType<TutorialHandManager>();
        // Without a playable magic card, Finish advances straight to the next sequence and the
        // started event is never raised.
        if (!IsSequenceCompletionPossible())
        {
            Finish();
            return;
        }

        TutorialEventManager.TutorialSequenceStartedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        BlockEndTurnButton();
        FindObjectOfType<TutorialBoardManager>().BlockAllTokens();
        hm.BlockAllCards();
        overlay = UIOverlayManager.CreateInfoPopupTutorial(I18NDictionary.Get("tutorial", "card_info", "Press a card for a while to find out more information about it."));
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        routine = LerpHandRoutine();
        StartCoroutine(routine);
    }

    /// <summary>
    /// The card is chosen before the delay. All cards are unblocked so the lookup sees the whole
    /// hand, then only the chosen card is left unblocked.
    /// </summary>
    private IEnumerator LerpHandRoutine()
    {
        hm.UnBlockAllCards();
        Card c = hm.GetPlayableMagic();
        hm.BlockAllCards();
        hm.UnBlockCard(c);

        yield return new WaitForSeconds(0.5f);
        // Start and end are the same point, so the hand stays over the card for 1 s instead of
        // travelling.
        TutorialPointerHand.LerpToPosition(c.transform.position, c.transform.position, 1f, false);
    }

    private IEnumerator StartDragDropAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        routine = LerpHandRoutine();
        StartCoroutine(routine);
    }

    private void BlockEndTurnButton()
    {
        var endTurnBt = FindObjectOfType<EndTurnButton>();
        endTurnBt.SetEnabled(false);
    }

    /// <summary>
    /// Leaves cards and tokens unblocked as a side effect, and StartSequence blocks them again
    /// right after.
    /// </summary>
    public bool IsSequenceCompletionPossible()
    {
        hm.UnBlockAllCards();
        FindObjectOfType<TutorialBoardManager>().UnblockAllTokens();
        var magic = hm.GetPlayableMagic();

        return (magic != null);
    }

    private void Finish()
    {
        if (overlay != null)
        {
            overlay.Close();
        }
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        TutorialPointerHand.Stop();
        EndSequence();
    }
}

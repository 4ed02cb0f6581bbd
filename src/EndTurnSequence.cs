/*
 * Tutorial step that asks the user to end the turn. StartSequence blocks tokens, cards and both
 * keepers, then shows a popup and enables the End Turn button. A routine then parks the pointer
 * hand just below that button. The EndTurn event closes the popup, raises the ended event and
 * advances to the next sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndTurnSequence : SequenceBase {


    private UIOverlayPRINOTRA overlay;

    public override TutorialSequenceType GetSequenceType()
    {
        return TutorialSequenceType.EndTurn;
    }

    private void OnEnable()
    {
        GameEventManager.EndTurn += OnTurnEnded;
    }

    private void OnDisable()
    {
        GameEventManager.EndTurn -= OnTurnEnded;
    }

    /// <summary>
    /// Ends on any EndTurn event, because the player and turn arguments are not checked.
    /// </summary>
    private void OnTurnEnded(Player p, int turn)
    {
        TutorialPointerHand.Stop();
        overlay.Close();
        TutorialPointerHand.Stop();
        TutorialEventManager.TutorialSequenceEndedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        EndSequence();
    }

    private void StartEndTurn()
    {

        var endTurnBt = FindObjectOfType<EndTurnButton>();
        endTurnBt.SetEnabled(true);
        overlay = UIOverlayManager.CreateInfoPopupTutorial(I18NDictionary.Get("tutorial", "end_turn", "Awesome. Now you can end the turn."));
        StartCoroutine(PointerHandRoutine());
    }

    private IEnumerator PointerHandRoutine()
    {
        // A zero-second wait still moves the pointer setup to a later frame.
        yield return new WaitForSeconds(0.0f);
        UnBlockEndTurnButton();
        var endBt = FindObjectOfType<EndTurnButton>();
        // Aims 5 units below the button. Start and end are equal, so the hand stays there for 1 s.
        Vector3 pos = new Vector3(endBt.endTurnButton.transform.position.x, endBt.endTurnButton.transform.position.y - 5, endBt.endTurnButton.transform.position.z);

        TutorialPointerHand.LerpToPosition(pos, pos, 1f, false);
    }

    /// <summary>
    /// The button is disabled and then enabled again at once by StartEndTurn. Everything else stays
    /// blocked, so ending the turn is the only action offered.
    /// </summary>
    public override void StartSequence()
    {
        BlockEverything();
        BlockEndTurnButton();
        StartEndTurn();        
        TutorialEventManager.TutorialSequenceStartedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
    }

    private void BlockEndTurnButton()
    {
        var endTurnBt = FindObjectOfType<EndTurnButton>();
        endTurnBt.SetEnabled(false);
    }

    private void UnBlockEndTurnButton()
    {
        var endTurnBt = FindObjectOfType<EndTurnButton>();
        endTurnBt.SetEnabled(true);
    }

    /// <summary>
    /// Reverse of BlockEverything: frees tokens, cards and both keepers.
    /// </summary>
    public void UnblockEverything()
    {
        FindObjectOfType<TutorialBoardManager>().UnblockAllTokens();
        FindObjectOfType<TutorialHandManager>().UnBlockAllCards();
        FindObjectOfType<TutorialGameManager>().BlockUserKeeper(false);
        FindObjectOfType<TutorialGameManager>().BlockRivalKeeper(false);
    }

    public void BlockEverything()
    {
        FindObjectOfType<TutorialBoardManager>().BlockAllTokens();
        FindObjectOfType<TutorialHandManager>().BlockAllCards();
        FindObjectOfType<TutorialGameManager>().BlockUserKeeper(true);
        FindObjectOfType<TutorialGameManager>().BlockRivalKeeper(true);
    }
}

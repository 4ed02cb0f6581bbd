/*
 * Tutorial step that teaches the user to attack the rival keeper. StartSequence first checks that
 * the step can be done, then disables the End Turn button, blocks cards and tokens, shows a popup
 * and starts a routine. That routine frees one player token and the rival keeper and animates the
 * pointer hand between them. Selecting a token hides the hand and unselecting it restarts the
 * routine. The AttackKeeper event closes the step, and EndSequence passes control to the next
 * sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackKeeperSequence : SequenceBase {

    private UIOverlayPRINOTRA overlay;
    private IEnumerator routine;
    protected TutorialGameManager gm;
    protected TutorialBoardManager bm;

    public override TutorialSequenceType GetSequenceType()
    {
        return TutorialSequenceType.AttackKeeper;
    }

    /// <summary>
    /// Handlers are attached only while the component is enabled and are removed in OnDisable, so a
    /// disabled sequence stops reacting to game events.
    /// </summary>
    private void OnEnable()
    {
        GameEventManager.AttackKeeper += OnAttackedKeeper;
        GameEventManager.TokenSelected += OnTokenSelected;
        GameEventManager.TokenUnselected += OnTokenUnselected;
    }

    private void OnDisable()
    {
        GameEventManager.AttackKeeper -= OnAttackedKeeper;
        GameEventManager.TokenSelected -= OnTokenSelected;
        GameEventManager.TokenUnselected -= OnTokenUnselected;
    }

    private void OnTokenSelected(PlayerToken token)
    {
        TutorialPointerHand.Stop();
    }

    private void OnTokenUnselected(PlayerToken token)
    {
        StartAttackKeeperPointer();
    }

    /// <summary>
    /// Undoes the token and card blocking but leaves the End Turn button disabled. Finish then
    /// closes the overlay again, stops the routine and advances.
    /// </summary>
    private void OnAttackedKeeper(PlayerToken attacker, Keeper target)
    {
        TutorialPointerHand.Stop();
        overlay.Close();
        bm.UnblockAllTokens();
        FindObjectOfType<TutorialHandManager>().UnBlockAllCards();
        TutorialEventManager.TutorialSequenceEndedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        Finish();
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

    private void StartAttackKeeperPointer()
    {
        // The popup is created once and reused each time an unselect restarts the pointer.
        if (overlay == null)
        {
            overlay = UIOverlayManager.CreateInfoPopupTutorial(I18NDictionary.Get("tutorial", "attack_keeper", "Tell your player to attack the rival's keeper."));
        }

        // Stopping the previous routine keeps a single pointer animation running when selection
        // toggles repeatedly.
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        routine = StartAttackKeeperRoutine();
        StartCoroutine(routine);
    }

    private IEnumerator StartAttackKeeperRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        // All tokens are unblocked first so the lookup runs with nothing blocked. Afterwards
        // everything is blocked again and only the chosen player and the rival keeper are freed.
        bm.UnblockAllTokens();
        var player1 = bm.GetAvailablePlayer();
        bm.BlockAllTokens();
        player1.SetBlocked(false);
        gm.BlockRivalKeeper(false);
        TutorialPointerHand.LerpToPosition(player1.transform.position, gm.remoteKeeper.transform.position, 1.5f, false);
    }

    
    /// <summary>
    /// Leaves every token unblocked as a side effect, and StartSequence blocks them again
    /// afterwards. The step runs only if a player is available and the user's score is still 0.
    /// </summary>
    public bool IsSequenceCompletionPossible()
    {
        var gm = FindObjectOfType<TutorialGameManager>();
        bm.UnblockAllTokens();
        var player1 = bm.GetAvailablePlayer();

        return (player1 != null) && (gm.userPlayer.score == 0);
    }

    public override void StartSequence()
    {
        bm = FindObjectOfType<TutorialBoardManager>();
        gm = FindObjectOfType<TutorialGameManager>();
        // When the step can't be completed, Finish advances to the next sequence without raising
        // the started event.
        if (!IsSequenceCompletionPossible())
        {
            Finish();
            return;
        }

        TutorialEventManager.TutorialSequenceStartedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        BlockEndTurnButton();
        FindObjectOfType<TutorialHandManager>().BlockAllCards();
        bm.BlockAllTokens();
        StartAttackKeeperPointer();
    }

    private void BlockEndTurnButton()
    {
        var endTurnBt = FindObjectOfType<EndTurnButton>();
        endTurnBt.SetEnabled(false);
    }

}

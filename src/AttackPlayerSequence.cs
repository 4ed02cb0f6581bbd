/*
 * Tutorial step that teaches the user to attack a rival player token. After a feasibility check,
 * StartSequence disables the End Turn button, blocks tokens and cards, shows a popup and starts a
 * routine. The routine frees exactly one attacker and one defender and moves the pointer hand from
 * one to the other. Selecting a token hides the hand and unselecting restarts the routine. The
 * AttackPlayer event unblocks tokens and cards, raises the ended event and advances through
 * EndSequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AttackPlayerSequence : SequenceBase {

    private UIOverlayPRINOTRA overlay;
    private IEnumerator routine;
    private TutorialBoardManager bm;
    private TutorialGameManager gm;


    public override TutorialSequenceType GetSequenceType()
    {
        return TutorialSequenceType.AttackPlayer;
    }

    /// <summary>
    /// Subscriptions last only while the component is enabled, and OnDisable removes all three.
    /// </summary>
    private void OnEnable()
    {
        GameEventManager.TokenSelected += OnTokenSelected;
        GameEventManager.TokenUnselected += OnTokenUnselected;
        GameEventManager.AttackPlayer += OnAttackedPlayer;
    }

    private void OnDisable()
    {
        GameEventManager.TokenSelected -= OnTokenSelected;
        GameEventManager.TokenUnselected -= OnTokenUnselected;
        GameEventManager.AttackPlayer -= OnAttackedPlayer;
    }

    private void OnTokenSelected(PlayerToken token)
    {
        TutorialPointerHand.Stop();
    }

    private void OnTokenUnselected(PlayerToken token)
    {
        StartAttackPlayer();
    }

    /// <summary>
    /// Does its own cleanup instead of calling Finish. Finish is used only on the early-exit path
    /// in StartSequence.
    /// </summary>
    private void OnAttackedPlayer(PlayerToken attacker, PlayerToken defender)
    {
        TutorialPointerHand.Stop();
        overlay.Close();
        bm.UnblockAllTokens();
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        FindObjectOfType<TutorialHandManager>().UnBlockAllCards();
        TutorialPointerHand.Stop();
        TutorialEventManager.TutorialSequenceEndedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        EndSequence();
    }

    public override void StartSequence()
    {
        bm = FindObjectOfType<TutorialBoardManager>();
        gm = FindObjectOfType<TutorialGameManager>();
        if (!IsSequenceCompletionPossible())
        {
            Finish();
            return;
        }

        TutorialEventManager.TutorialSequenceStartedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        BlockEndTurnButton();
        bm.BlockAllTokens();
        FindObjectOfType<TutorialHandManager>().BlockAllCards();
        StartAttackPlayer();
    }

    /// <summary>
    /// The popup is created on the first call only, and any running routine is stopped so
    /// unselect/select cycles never stack pointer animations.
    /// </summary>
    private void StartAttackPlayer()
    {
        if (overlay == null)
        {
            overlay = UIOverlayManager.CreateInfoPopupTutorial(I18NDictionary.Get("tutorial", "attack_player", "To defend your keeper its a good idea to attack the rival players and take them off the field."));
        }

        if (routine != null)
        {
            StopCoroutine(routine);
        }

        routine = AttackPlayerRoutine();
        StartCoroutine(routine);
    }

    private IEnumerator AttackPlayerRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        // Candidates are looked up with every token unblocked, then all are blocked again and only
        // the chosen pair is freed.
        bm.UnblockAllTokens();
        var attacker = bm.GetAvailablePlayer();
        var defender = bm.GetTargetablePlayer();
        bm.BlockAllTokens();
        // Blocking the rival keeper leaves the defender as the only target the attacker can pick.
        gm.BlockRivalKeeper(true);
        attacker.SetBlocked(false);
        defender.SetBlocked(false);
        // Outlines are refreshed after the block states change so the highlights match the tokens
        // that can be used.
        bm.RefreshOutlines();
        TutorialPointerHand.LerpToPosition(attacker.transform.position, defender.transform.position, 1.5f, false);
    }

    private void BlockEndTurnButton()
    {
        var endTurnBt = FindObjectOfType<EndTurnButton>();
        endTurnBt.SetEnabled(false);
    }

    /// <summary>
    /// Side effects: all tokens and the rival keeper end up unblocked before the query, and
    /// StartSequence blocks them again. Both an attacker and a target must exist, otherwise the
    /// step is skipped.
    /// </summary>
    public bool IsSequenceCompletionPossible()
    {
        bm.UnblockAllTokens();
        gm.BlockRivalKeeper(false);
        var pl1 = bm.GetAvailablePlayer();
        var pl2 = bm.GetTargetablePlayer();

        return (pl1 != null) && (pl2 != null);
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

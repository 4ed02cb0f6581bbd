/*
 * Runs the tutorial as an ordered chain of SequenceBase children under sequencesHolder, with one
 * active at a time. StartFirstSequence collects them and starts index 0. StartNextSequence blocks
 * the keepers, cards, tokens and end-turn button, waits, then swaps to the next sequence. Past the
 * last one it frees play, unblocks everything and deactivates itself. A user goal shows a popup
 * after two seconds, and its callback may end the game.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class TutorialSequenceManager : MonoBehaviour {

    /// <summary>
    /// Filled by StartFirstSequence, which must run before the other methods index it.
    /// </summary>
    SequenceBase[] sequences;

    public GameObject sequencesHolder;

    public static int currentSequenceId;

    /// <summary>
    /// Seconds the board stays blocked between two sequences.
    /// </summary>
    float sequenceWaitTime = 1f;

    bool isTutorialInProgress = true;



    /// <summary>
    /// Goals are handled only while this object is enabled, so they stop after the tutorial
    /// deactivates it.
    /// </summary>
    private void OnEnable()
    {
        GameEventManager.Goal += OnGoal;
    }

    private void OnDisable()
    {
        GameEventManager.Goal -= OnGoal;
    }

    private void OnGoal(Player p)
    {
        if (p is UserPlayer)
        {
            StartCoroutine(GoalRoutine());
        }
    }

    private IEnumerator GoalRoutine()
    {
        yield return new WaitForSeconds(2f);

        string i18nTitle = I18NDictionary.Get("tutorial", "goal_title", "Goal!!");
        string i18nMessage = I18NDictionary.Get("tutorial", "goal_message", "Great job! I think you are ready to continue on your own. Good luck boss!");
        UIOverlayManager.CreateInfoPopupWithAnimatedSpeaker(i18nTitle, i18nMessage, EndTutorial);
    }

    public void EndTutorial()
    {
        if (Config.tutorialFinishOnGoal)
        {
            FindObjectOfType<TutorialGameManager>().EndGame();
        }
    }


    public void StartFirstSequence()
    {
        TutorialEventManager.TutorialStartedEvent();

        currentSequenceId = 0;
        // Passing true also finds sequences whose objects are inactive in the scene.
        sequences = sequencesHolder.GetComponentsInChildren<SequenceBase>(true);

        sequences[currentSequenceId].gameObject.SetActive(true);
        sequences[currentSequenceId].StartSequence();
    }

    public void StartNextSequence()
    {
        StartCoroutine(NextSequenceRoutine());
    }

    IEnumerator NextSequenceRoutine()
    {
        BlockEverything();

        yield return new WaitForSeconds(sequenceWaitTime);

        sequences[currentSequenceId].gameObject.SetActive(false);
        currentSequenceId++;

        // With three sequences, finishing index 2 gives 3, which is not below Length, so the end
        // branch runs.
        if (currentSequenceId < sequences.Length)
        {
            sequences[currentSequenceId].gameObject.SetActive(true);
            sequences[currentSequenceId].StartSequence();
        }
        else
        {
            Debug.Log("No more sequences. Total sequences played: " + sequences.Length);

            // Reports the index one past the last sequence, such as 3 for three sequences.
            TutorialEventManager.TutorialSequenceStartedEvent(TutorialSequenceType.PlayerFree, currentSequenceId);

            TutorialPointerHand.Stop();

            UnblockEverything();
            gameObject.SetActive(false);
            isTutorialInProgress = false;

            currentSequenceId++;
        }


    }


    public bool IsTutorialInProgress()
    {
        return isTutorialInProgress;
    }


    public TutorialSequenceType GetCurrentSquenceType()
    {
        return sequences[currentSequenceId].GetSequenceType();
    }


    /// <summary>
    /// Finds each object anew on every call, so all four must exist in the scene.
    /// </summary>
    void UnblockEverything()
    {
        TutorialGameManager gameManager = FindObjectOfType<TutorialGameManager>();
        TutorialBoardManager boardBlocker = FindObjectOfType<TutorialBoardManager>();
        TutorialHandManager handBlocker = FindObjectOfType<TutorialHandManager>();
        EndTurnButton endTurnBtn = FindObjectOfType<EndTurnButton>();

        gameManager.BlockUserKeeper(false);
        gameManager.BlockRivalKeeper(false);
        handBlocker.UnBlockAllCards();
        boardBlocker.UnblockAllTokens();
        endTurnBtn.SetEnabled(true);
    }

    void BlockEverything()
    {
        TutorialGameManager gameManager = FindObjectOfType<TutorialGameManager>();
        TutorialBoardManager boardBlocker = FindObjectOfType<TutorialBoardManager>();
        TutorialHandManager handBlocker = FindObjectOfType<TutorialHandManager>();
        EndTurnButton endTurnBtn = FindObjectOfType<EndTurnButton>();

        gameManager.BlockUserKeeper(true);
        gameManager.BlockRivalKeeper(true);
        handBlocker.BlockAllCards();
        boardBlocker.BlockAllTokens();
        endTurnBtn.SetEnabled(false);
    }

}

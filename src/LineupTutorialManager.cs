/*
 * Runs the lineup tutorial as an ordered chain of step components under one holder object. Startup
 * collects the steps and starts the first. Each step calls back through EndSequence, and at the
 * end of that frame the manager deactivates it and starts the next. The static progress flag and
 * step index are shared, and the card info popup stays shut while the flag is set.
 */
using UnityEngine;
using System.Collections;

public class LineupTutorialManager : MonoBehaviour {

    private LineupSequenceBase[] sequences;
    public GameObject sequencesHolder;
    public GameObject headerCover;

    public static bool isTutorialInProgress = false;

    public static LineupTutorialManager instance;



    void Awake() {
        instance = this;
    }

    public void InitTutorial() {
        isTutorialInProgress = true;
        SectionManager.canSwipeSection = false;
        // The tutorial runs at most once: the home flag is consumed here, and when it was unset,
        // swiping and the progress flag are restored at once.
        if(HomeManager.doLineupTutorial) {
            HomeManager.doLineupTutorial = false;
            StartFirstSequence();
        }else {
            SectionManager.canSwipeSection = true;
            isTutorialInProgress = false;
        }      
    }

    public void StartFirstSequence() {
        headerCover.SetActive(true);
        currentSequenceId = 0;
        // Passing true includes inactive children, so steps that start disabled are found, and
        // their hierarchy order sets the play order.
        sequences = sequencesHolder.GetComponentsInChildren<LineupSequenceBase>(true);
        sequences[currentSequenceId].gameObject.SetActive(true);
        sequences[currentSequenceId].StartSequence();
    }

    public void StartNextSequence() {
        StartCoroutine(NextSequenceRoutine());
    }

    IEnumerator NextSequenceRoutine() {
        yield return new WaitForEndOfFrame();
        sequences[currentSequenceId].gameObject.SetActive(false);
        currentSequenceId++;
        if (currentSequenceId < sequences.Length) {
            
            sequences[currentSequenceId].gameObject.SetActive(true);
            sequences[currentSequenceId].StartSequence();
        } else {
            // After the last step, the header cover, pointer hand and card block are released, the
            // component disables itself, and swiping and the progress flag are restored.
            headerCover.SetActive(false);
            Debug.Log("No more sequences. Total sequences played: " + sequences.Length);
            TutorialPointerHand.Stop();
            UnBlockAllCards();
            enabled = false;
            isTutorialInProgress = false;
            currentSequenceId++;
            SectionManager.canSwipeSection = true;
            Debug.Log("Enabled swipe");
        }       
    }

    public void UnBlockAllCards() {
        FindObjectOfType<LineUpManager>().SetBlockCards(false);
    }

    public static int currentSequenceId = 0;
}

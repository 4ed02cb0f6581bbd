/*
 * Base for lineup tutorial steps: each starts itself and reports its type, and EndSequence asks
 * the tutorial manager to advance.
 */
using UnityEngine;

public abstract class LineupSequenceBase : MonoBehaviour {

    LineupTutorialManager sequenceManager;

    public abstract void StartSequence();
    public abstract LineupTutorialSequenceType GetSequenceType();

    public void EndSequence() {
        sequenceManager = FindObjectOfType<LineupTutorialManager>();
        sequenceManager.StartNextSequence();
    }
}

/*
 * Base for tutorial steps: subclasses start themselves and report their type, and they call
 * EndSequence so the TutorialSequenceManager starts the next step.
 */
using UnityEngine;

public abstract class SequenceBase: MonoBehaviour {

    private TutorialSequenceManager sequenceManager;

    public abstract void StartSequence();

    public abstract TutorialSequenceType GetSequenceType();

    public void EndSequence()
    {
        sequenceManager = FindObjectOfType<TutorialSequenceManager>();
        if (sequenceManager != null)
        {
            sequenceManager.StartNextSequence();
        }
    }
}

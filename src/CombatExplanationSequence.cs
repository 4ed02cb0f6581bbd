/*
 * Tutorial step that explains combat in a popup with an animated speaker and waits for the user to
 * close it. ClosedOverlay is passed as the popup's close callback, and it raises the ended event
 * and advances to the next sequence. The End Turn button is disabled first, and nothing here
 * enables it again.
 */
using UnityEngine;

public class CombatExplanationSequence : SequenceBase {

    public override TutorialSequenceType GetSequenceType()
    {
        return TutorialSequenceType.CombatExplanation;
    }

    public override void StartSequence()
    {
        BlockEndTurnButton();
        UIOverlayManager.CreateCombatPopupWithAnimatedSpeaker(I18NDictionary.Get("tutorial", "combat_title", "Combat!"), I18NDictionary.Get("tutorial", "combat_explanation", "When two players fight, each player will reduce the other player's defense by his attack value. If a player's defense reaches 0, he will leave the field."), ClosedOverlay);
        TutorialEventManager.TutorialSequenceStartedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
    }

    public void ClosedOverlay() {
        TutorialEventManager.TutorialSequenceEndedEvent(GetSequenceType(), TutorialSequenceManager.currentSequenceId);
        EndSequence();
    }

    private void BlockEndTurnButton()
    {
        var endTurnBt = FindObjectOfType<EndTurnButton>();
        endTurnBt.SetEnabled(false);
    }

}

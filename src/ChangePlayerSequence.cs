/*
 * Tutorial step that shows a popup asking the player to pick a card to swap, and finishes when the
 * lineup raises CardSwapDone. It listens to that event only while its GameObject is active, which
 * the tutorial manager switches on just before StartSequence. Finishing stops the pointer hand,
 * closes the popup and hands control to the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ChangePlayerSequence : LineupSequenceBase {

    UIOverlayPRINOTRA overlay;
    LineUpManager lm;

    void Start() {
        lm = FindObjectOfType<LineUpManager>();
    }

    private void OnEnable() {
        LineUpEventManager.CardSwapDone += OnCardChanged;
    }

    private void OnDisable() {
        LineUpEventManager.CardSwapDone -= OnCardChanged;
    }

    public override void StartSequence() {
        StartCoroutine(StartSelectSequence());
    }

    public override LineupTutorialSequenceType GetSequenceType() {
        return LineupTutorialSequenceType.SelectLinedUpCard;
    }

    IEnumerator StartSelectSequence() {
        if(overlay == null)
            overlay = UIOverlayManager.CreateLineupInfoPopupTutorial(I18NDictionary.Get("lineup_tutorial", "select_card_to_swap", "Select the card you want to swap."), null);                            
        
        yield return new WaitForEndOfFrame();
    }

    public void BlockAllCards() {
        lm.SetBlockCards(true);
    }

    public void OnCardChanged() {
        TutorialPointerHand.Stop();
        overlay.Close();
        EndSequence();
    }
}

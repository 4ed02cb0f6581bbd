// Scene "Tutorial": the guided match of a new player. The match objects are the Game scene's
// (GameScene.BuildMatch) with the Tutorial* subclasses; TutorialSequenceManager plays the sequences under its
// sequencesHolder in hierarchy order (each one inactive until its turn), with the pointer hand over the board.
// The overlays (TutorialInfoPopUp, InfoPopUp, CombatPopUp) are the prefabs of Prefabs.cs; their AcceptButton
// closes them. GameServices is the one on the persistent Services object (as in Game).
using UnityEngine;
using UnityEngine.UI;

static class TutorialScene
{
    public static void Build()
    {
        // The pointer hand first, so that it is drawn under the board and takes no press (in Unity it is drawn on
        // top but is no raycast target); it sits off the board until a sequence moves it.
        GameScene.At(B.Add<TutorialPointerHand>(B.Obj("TutorialPointerHand", B.Canvas("PointerCanvas")), h =>
        {
            h.img = h.gameObject.AddComponent<Image>();
            h.img.enabled = false;
        }), -1000f, -1000f);
        GameScene.BuildMatch<TutorialGameManager, TutorialBoardManager, TutorialHandManager, TutorialBotAI,
            TutorialEndTurnButton, TutorialTurnChange>();
        GameObject go = B.Obj("TutorialSequenceManager");
        B.Add<TutorialSequenceManager>(go, t =>
        {
            t.sequencesHolder = B.Obj("Sequences", go);
            Sequence<WelcomeSequence>(t.sequencesHolder);
            Sequence<PlayCardSequence>(t.sequencesHolder);
            Sequence<CardInfoSequence>(t.sequencesHolder);
            Sequence<AttackPlayerSequence>(t.sequencesHolder);
            Sequence<AttackKeeperSequence>(t.sequencesHolder);
            Sequence<PlayMagicSequence>(t.sequencesHolder);
            Sequence<EndTurnSequence>(t.sequencesHolder);
            Sequence<WaitForTurnStartSequence>(t.sequencesHolder);
            Sequence<CombatExplanationSequence>(t.sequencesHolder);
        });
    }

    static void Sequence<T>(GameObject holder) where T : SequenceBase
    {
        B.Child<T>(holder, typeof(T).Name, null, false);
    }
}

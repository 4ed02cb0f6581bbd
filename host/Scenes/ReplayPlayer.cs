// Scene "ReplayPlayer": a recorded match played back from ReplayManager.dataRaw (set by ClubServices.ViewReplayCB).
// The match objects are the Game scene's (GameScene.BuildMatch) with ReplayerGameManager; both sides' moves
// come from the log, so there is no bot. ReplayManager holds the fast-forward buttons; the options' surrender
// and the final screen's Home button go back Home.
using UnityEngine;

static class ReplayPlayerScene
{
    public static void Build()
    {
        GameScene.Match m = GameScene.BuildMatch<ReplayerGameManager, BoardManager, HandManager, BotAI, EndTurnButton, TurnChange>();
        Object.DestroyImmediate(m.Bot.gameObject);
        // No mulligan opens the in-match UI (mana bar, countdowns) here: the scene holds it shown.
        m.Game.parentUI.SetActive(true);
        GameObject go = GameScene.At(B.Obj("ReplayManager", m.Canvas).transform, 1200f, 300f).gameObject;
        B.Add<ReplayManager>(go, r =>
        {
            r.fastForwardButton = B.Button(go, "FastForwardButton", r.ActivateFastForward).gameObject;
            r.backToNormalButton = B.Button(go, "BackToNormalButton", r.DisableFastForward).gameObject;
            r.backToNormalButton.SetActive(false);
        });
    }
}

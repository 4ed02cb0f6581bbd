// Scene "LoadingScreen": the opponent search screen that SceneLoadingManager shows before loading "Game"
// additively on top of it. LookingOpponentAnim (its Animator starts disabled; the clips' events change
// the tip and play the sounds), LoadingScreenSingleton with the cancel button on the canvas tagged
// "LoadingScreenCanvas", and the LookingForOpponentCamera whose AudioListener is turned off once the
// match scene is in.
using UnityEngine;

static class LoadingScreenScene
{
    public static void Build()
    {
        GameObject camera = B.Obj("LookingForOpponentCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();

        GameObject canvas = B.Canvas("LoadingScreenCanvas");
        canvas.tag = "LoadingScreenCanvas";
        LoadingScreenSingleton singleton = B.Add<LoadingScreenSingleton>(canvas);

        GameObject search = B.Obj("LookingOpponent", canvas);
        Animator animator = search.AddComponent<Animator>();
        animator.enabled = false;   // LookingOpponentAnim.InitAnim enables it after 1 s
        animator.AddEvent("RivalFound", 0.3f, "playFound");
        animator.AddEvent("RivalFound", 0.5f, "rivalFound");
        animator.AddEvent("CancelSearch", 0.1f, "playWhoosh");
        B.Add<LookingOpponentAnim>(search, a => a.tips = B.Text(search, "Tips").gameObject);

        GameScene.At(B.Button(canvas, "CancelButton", singleton.CancelButton), 640, 100);
    }
}

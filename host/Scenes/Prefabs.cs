// The prefabs that the scripts load with Resources.Load: the overlays of UIOverlayManager
// ("UI/Prefabs/Overlays/...": a panel with a title, a message and an accept button wired to Close, and a
// cancel button where the overlay asks) and the stadiums of each division (blank art).
using UnityEngine;

static class Prefabs
{
    public static void Register()
    {
        for (int division = 1; division <= 9; division++)
        {
            B.Keep(B.Prefab("Stadium_" + division), "StadiumPrefabs/Stadium_" + division);
            B.Keep(B.Prefab("Stadium_" + division), "StadiumPrefabs/Game/Stadium_" + division);
        }
        foreach (string name in new[] { "InfoPopUp", "GenericErrorParent", "DisconnectedParent", "KickedFromClubParent",
                                        "ClanJoinedAlert", "TutorialInfoPopUp", "LineupTutorialInfoPopUp" })
            Overlay<UIOverlayPRINOTRA>(name, false);
        Overlay<UIOverlayPRINOTRA>("AcceptCancelOverlayParent", true);
        Overlay<UIOverlayCombat>("CombatPopUp", false, c => c.gameObject.AddComponent<Animator>());
    }

    static void Overlay<T>(string name, bool cancel, System.Action<T> set = null) where T : UIOverlayPRINOTRA
    {
        GameObject go = B.Prefab(name);
        B.Add<T>(go, o =>
        {
            o.title = B.Text(go, "Title");
            o.message = B.Text(go, "Message");
            // The buttons below the texts, side by side.
            o.btnAccept = B.Button(go, "AcceptButton", o.Close);
            o.btnAccept.transform.localPosition = new Vector3(-150f, -300f, 0f);
            if (cancel) B.Button(go, "CancelButton", o.Cancel).transform.localPosition = new Vector3(150f, -300f, 0f);
            set?.Invoke(o);
        });
        B.Keep(go, "UI/Prefabs/Overlays/" + name);
    }
}

// The overlay prefabs that UIOverlayManager loads from Resources "UI/Prefabs/Overlays/...": a panel with a
// title, a message and an accept button wired to Close (and a cancel button where the overlay asks).
using UnityEngine;

static class Overlays
{
    public static void Register()
    {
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
            o.btnAccept = B.Button(go, "AcceptButton", o.Close);
            if (cancel) B.Button(go, "CancelButton", o.Cancel);
            set?.Invoke(o);
        });
        B.Keep(go, "UI/Prefabs/Overlays/" + name);
    }
}

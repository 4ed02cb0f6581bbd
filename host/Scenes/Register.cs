// Scene "Register" (after a logout): the register panel, also used as Home's register popup.
using UnityEngine;
using TMPro;

static class RegisterScene
{
    public static void Build()
    {
        B.Canvas("CanvasOverlay");
        // A root object: RegisterManager.Awake keeps it for the events that arrive once Home has loaded.
        Panel(null, true);
    }

    /// <summary>
    /// The register panel: login buttons (guest, Facebook), the guest name section and the Facebook recover
    /// section, with the buttons wired as in the scene.
    /// </summary>
    public static RegisterManager Panel(GameObject parent, bool active)
    {
        GameObject go = B.Obj("RegisterManager", parent, active);
        return B.Add<RegisterManager>(go, r =>
        {
            r.loginButtonsParent = B.Obj("LoginButtons", go);
            B.Button(r.loginButtonsParent, "GuestButton", r.GuestSection);
            B.Button(r.loginButtonsParent, "FacebookButton", r.RegisterFB);
            r.guestParent = B.Obj("GuestSection", go, false);
            r.inputUserName = B.Obj("InputUserName", r.guestParent).AddComponent<TMP_InputField>();
            r.okButton = B.Button(r.guestParent, "OkButton", r.RegisterAsGuest);
            B.Button(r.guestParent, "BackButton", r.Back);
            r.recoverFacebookParent = B.Obj("RecoverFacebook", go, false);
            B.Button(r.recoverFacebookParent, "RecoverButton", r.RecoverFacebookAccount);
            B.Button(r.recoverFacebookParent, "BackButton", r.Back);
        });
    }
}

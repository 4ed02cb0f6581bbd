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
    /// section, with the buttons wired as in the scene. The pieces of a section lie one under another, so a
    /// press lands on the one it names.
    /// </summary>
    public static RegisterManager Panel(GameObject parent, bool active)
    {
        GameObject go = B.Obj("RegisterManager", parent, active);
        return B.Add<RegisterManager>(go, r =>
        {
            r.loginButtonsParent = B.Obj("LoginButtons", go);
            At(B.Button(r.loginButtonsParent, "GuestButton", r.GuestSection), 150);
            At(B.Button(r.loginButtonsParent, "FacebookButton", r.RegisterFB), -150);
            r.guestParent = B.Obj("GuestSection", go, false);
            r.inputUserName = At(B.Obj("InputUserName", r.guestParent).AddComponent<TMP_InputField>(), 150);
            r.okButton = B.Button(r.guestParent, "OkButton", r.RegisterAsGuest);
            At(B.Button(r.guestParent, "BackButton", r.Back), -150);
            r.recoverFacebookParent = B.Obj("RecoverFacebook", go, false);
            B.Button(r.recoverFacebookParent, "RecoverButton", r.RecoverFacebookAccount);
            At(B.Button(r.recoverFacebookParent, "BackButton", r.Back), -150);
        });
    }

    static T At<T>(T c, float y) where T : Component
    {
        c.transform.localPosition = new Vector3(0, y, 0);
        return c;
    }
}

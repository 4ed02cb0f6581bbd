using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The engine rules that the game's own behaviours rest on.</summary>
public class EngineRulesTests
{
    [Fact]
    public void SpinnerCoroutineWaitsItsSimulatedSecondsThenDestroysTheSpinner()
    {
        TestWorld.Fresh();
        UIOverlaySpinner spinner = new GameObject("Spinner").AddComponent<UIOverlaySpinner>();

        spinner.Init(2f);
        StandInEngine.Run(1.9f);
        Assert.True(spinner != null, "destroyed before its 2 s");
        StandInEngine.Run(0.2f);
        Assert.True(spinner == null, "still there after its 2 s");
    }

    [Fact]
    public void RegisterPanelRunsAwakeOnEnableStartUpdateAndHandsOverToHomeKeepingOnlyDontDestroyOnLoad()
    {
        TestWorld.Fresh();
        Services services = null;
        RegisterManager panel = null;
        GameObject background = null;
        StandInEngine.RegisterScene("Register", () =>
        {
            services = new GameObject("Services").AddComponent<Services>();
            background = new GameObject("Background");
            panel = new GameObject("RegisterPanel").AddComponent<RegisterManager>();
            panel.okButton = new GameObject("Ok").AddComponent<Button>();
            panel.okButton.transform.SetParent(panel.transform);
            panel.inputUserName = new GameObject("Name").AddComponent<TMP_InputField>();
            panel.inputUserName.transform.SetParent(panel.transform);
            panel.inputUserName.text = "Pele";
        });
        StandInEngine.RegisterScene("Home", () => new GameObject("HomeCanvas"));
        SectionManager.canSwipeSection = true;

        SceneManager.LoadScene("Register");
        StandInEngine.Frame();
        Assert.True(Services.instance == services, "Services.Awake did not run when the scene was built");
        Assert.True(SectionManager.canSwipeSection, "RegisterManager.Start ran before the first frame");

        StandInEngine.Frame();
        Assert.False(SectionManager.canSwipeSection); // Start
        Assert.Equal(20, panel.inputUserName.characterLimit);
        Assert.True(panel.okButton.interactable, "Update did not run after Start (Start turns it off, Update on)");

        LoadingEventManager.RegisterDidFinishEvent(); // reaches the panel only if OnEnable subscribed it
        StandInEngine.Frame();
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.True(GameObject.Find("HomeCanvas") != null);
        Assert.True(Object.FindObjectOfType<Services>() == services, "Services (DontDestroyOnLoad in Awake) was dropped");
        Assert.True(Object.FindObjectOfType<RegisterManager>() == panel, "RegisterManager (DontDestroyOnLoad in Awake) was dropped");
        Assert.True(panel.okButton != null);
        Assert.True(background == null, "an object of the Register scene survived the load");
    }

    [Fact]
    public void ErrorOverlayFromRegisteredPrefabIsAWorkingCopy()
    {
        TestWorld.Fresh();
        GameObject prefab = new GameObject("GenericErrorParent");
        UIOverlayPRINOTRA template = prefab.AddComponent<UIOverlayPRINOTRA>();
        template.message = new GameObject("Message").AddComponent<TextMeshProUGUI>();
        template.message.transform.SetParent(prefab.transform);
        StandInEngine.RegisterPrefab("UI/Prefabs/Overlays/GenericErrorParent", prefab);
        GameObject canvas = new GameObject("CanvasOverlay");
        canvas.AddComponent<Canvas>();
        bool accepted = false;
        UIOverlayPRINOTRA.overlayActivado = false;

        UIOverlayManager.CreateErrorOverlay("Payment error", () => accepted = true);
        UIOverlayPRINOTRA overlay = Object.FindObjectOfType<UIOverlayPRINOTRA>();
        Assert.True(overlay != null && overlay != template);
        Assert.Same(canvas.transform, overlay.transform.parent);
        Assert.Same(overlay.transform, overlay.message.transform.parent); // the field follows the copy's own child
        Assert.Equal("Payment error", overlay.message.text);
        Assert.Equal("", template.message.text);

        StandInEngine.Frame();
        Assert.True(UIOverlayPRINOTRA.overlayActivado); // the copy's Start ran
        overlay.Close();
        Assert.True(accepted);
        StandInEngine.Frame();
        Assert.True(overlay == null);
    }
}

using GameServerStandIn;
using Xunit;

/// <summary>
/// The account (name, Facebook link and recovery, logout, language, sound) through the host's Register and
/// Home scenes, the Facebook stand-in's default test identity (id 100000000000001, "Tester") and the server.
/// </summary>
public class AccountTests
{
    const string Fb = "Users/register alta_usuario=1&idioma=en&tipo_login=2&id_fb=100000000000001&nombre=Ana";

    [Fact]
    public void AGuestNamesThemselfInHomesRegisterPopupOnlyOnceTheNameIsNotEmpty()
    {
        GameServer server = HostRun.NewServer();
        string output = HostRun.Player(server, "guest").Run("wait 3", "show HomeSection.registerPopUp.activeSelf",
            "show RegisterManager.okButton.interactable", "type RegisterManager.inputUserName Pele",
            "show RegisterManager.okButton.interactable", "call RegisterManager.RegisterAsGuest", "wait 1",
            "show HeaderMenu.userName.text", "show HomeSection.registerPopUp.activeSelf");
        // Read back from the server as the same device after the run, to see what RegisterAsGuest
        // saved.
        string stored = HostRun.Op(server, "guest", "PRINOTRAConfig/getData tipo_login=1");
        server.Stop();
        HostRun.Index(output, "registerPopUp.activeSelf = True");
        // The first show runs before any name is typed and the second after Pele, so False must
        // come first: the OK button stays off while the name is empty.
        Assert.True(HostRun.Index(output, "interactable = False") < HostRun.Index(output, "interactable = True"));
        // The header shows the name in capitals, while the stored data checked below keeps it as
        // typed, Pele.
        HostRun.Index(output, "userName.text = PELE");
        HostRun.Index(output, "registerPopUp.activeSelf = False");
        Assert.Contains("\"nombre\":\"Pele\"", stored);
    }

    [Fact]
    public void LinkingFacebookLoadsThePhotoAnIdentityInUseIsRefusedAndItLogsInFromTheRegisterScene()
    {
        GameServer server = HostRun.NewServer();
        string linked = HostRun.Player(server, "ana", "Users/setName name=Ana").Run("wait 3",
            "call HeaderMenu.showSettingsPopUp", "call SettingsPopUpManager.facebookBtn", "wait 1", "show User.idFB",
            "show HeaderMenu.userPhoto.sprite.name", "show HeaderMenu.facebookButton.activeSelf",
            "call SettingsPopUpManager.facebookBtn", "wait 1", "scene", "press FacebookButton", "wait 2", "scene", "show User.id", "show User.idFB");
        string inUse = HostRun.Player(server, "bob", "Users/setName name=Bob").Run("wait 3",
            "call HeaderMenu.FacebookConnect", "wait 1", "show UIOverlayPRINOTRA.message.text", "show User.idFB");
        server.Stop();
        HostRun.Index(linked, "User.idFB = 100000000000001");
        HostRun.Index(linked, "userPhoto.sprite.name = www");
        HostRun.Index(linked, "facebookButton.activeSelf = False");
        // The second facebookBtn call, on an account already linked, leads to the Register scene,
        // and pressing FacebookButton there logs back in to Home.
        Assert.True(HostRun.Index(linked, "scene Register") < HostRun.Index(linked, "scene Home"));
        // Two matches, one after linking and one after logging back in, show the link survives the
        // trip through Register.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(linked, "User.idFB = 100000000000001").Count);
        HostRun.Index(linked, "User.id = 1");
        HostRun.Index(inUse, "message.text = Sorry, this facebook account is already linked to a different account");
        // The trailing newline requires an empty value: Bob's account stays unlinked after the
        // refusal.
        HostRun.Index(inUse, "User.idFB = \n");
    }

    [Fact]
    public void RecoveringTheAccountOfAFacebookIdentityInUseQuitsAndTheNextLaunchLoadsIt()
    {
        GameServer server = HostRun.NewServer();
        // The phone takes the Facebook identity first, so the tablet's RegisterFB finds it in use
        // and offers recovery.
        HostRun.Op(server, "phone", Fb);
        HostRun tablet = HostRun.Player(server, "tablet");
        string recovered = tablet.Run("wait 3", "call RegisterManager.RegisterFB", "wait 1",
            "show RegisterManager.recoverFacebookParent.activeSelf", "call RegisterManager.RecoverFacebookAccount", "wait 1",
            "show UIOverlayPRINOTRA.title.text", "call UIOverlayPRINOTRA.Close", "show User.id");
        string next = tablet.Run("wait 3", "show User.id", "show User.name");
        server.Stop();
        HostRun.Index(recovered, "recoverFacebookParent.activeSelf = True");
        HostRun.Index(recovered, "title.text = Account recovered");
        // Echoed commands start with "> ", so no echo after Application.Quit means closing the
        // overlay ended the run before the last show could run.
        Assert.DoesNotContain("> show User.id", recovered.Substring(HostRun.Index(recovered, "Application.Quit")));
        // The tablet's second run is its next launch, and it comes up as the recovered account 1,
        // Ana.
        HostRun.Index(next, "User.id = 1");
        HostRun.Index(next, "User.name = Ana");
    }

    [Fact]
    public void LoggingOutClearsTheTicketAndTheRegisterSceneMakesANewGuestAccount()
    {
        GameServer server = HostRun.NewServer();
        HostRun phone = new HostRun(server, "phone");
        HostRun.Op(server, "phone", Fb);
        phone.SetPref("tutorial_started", 1);
        // On this account, linked through Fb, facebookBtn logs out to the Register scene.
        string output = phone.Run("wait 3", "call HeaderMenu.showSettingsPopUp", "call SettingsPopUpManager.facebookBtn", "wait 1",
            "scene", "show Services.userTicket", "press GuestButton", "press OkButton", "show RegisterManager.guestParent.activeSelf",
            "type RegisterManager.inputUserName Zico", "press OkButton", "wait 2", "scene", "show User.id", "show User.name");
        server.Stop();
        HostRun.Index(output, "scene Register");
        // The trailing newline requires the ticket to be empty after logout.
        HostRun.Index(output, "Services.userTicket = \n");
        HostRun.Index(output, "guestParent.activeSelf = True");
        HostRun.Index(output, "scene Home");
        // Account 1 belongs to the phone's Facebook identity, so the guest made after logout gets
        // id 2.
        HostRun.Index(output, "User.id = 2");
        HostRun.Index(output, "User.name = Zico");
    }

    [Fact]
    public void ChoosingAnotherLanguageReloadsHomeWithItsTextsAndTheSameOneDoesNothing()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = HostRun.Player(server, "d1");
        string output = player.Run("wait 3", "call HeaderMenu.showSettingsPopUp", "call SettingsPopUpManager.languageBtn",
            "call SettingsPopUpManager.languageSelect 0", "show HeaderMenu.settingsPopUp.popUpSettings.activeSelf",
            "call SettingsPopUpManager.languageBtn", "call SettingsPopUpManager.languageSelect 3", "wait 1",
            "show HeaderMenu.settingsPopUp.popUpSettings.activeSelf", "show HeaderMenu.divisionText.text");
        string next = player.Run("wait 3", "show Config.language", "show HeaderMenu.divisionText.text");
        server.Stop();
        // Selecting index 0 must leave the settings popup open, so True comes first; selecting 3
        // closes it and reloads Home in Spanish.
        Assert.True(HostRun.Index(output, "popUpSettings.activeSelf = True") < HostRun.Index(output, "popUpSettings.activeSelf = False"));
        HostRun.Index(output, "divisionText.text = División 9");
        // The second run is the next launch: the chosen language is kept as es and Home still
        // shows its Spanish text.
        HostRun.Index(next, "Config.language = es");
        HostRun.Index(next, "divisionText.text = División 9");
    }

    [Fact]
    public void MusicAndEffectsOffAreKeptAndAppliedOnTheNextLaunchAndSupportOpensItsPage()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = HostRun.Player(server, "d1");
        string output = player.Run("wait 3", "show MusicManager.mySource.isPlaying", "call HeaderMenu.showSettingsPopUp",
            "call SettingsPopUpManager.MusicOnBtn", "call SettingsPopUpManager.EffectsOnBtn", "call SettingsPopUpManager.OpenSupport",
            "show MusicManager.mySource.isPlaying");
        string next = player.Run("wait 3", "show MusicManager.mySource.isPlaying", "show Config.effectsEnabled");
        server.Stop();
        // Music plays at launch and stops after MusicOnBtn, so True must come before False.
        Assert.True(HostRun.Index(output, "isPlaying = True") < HostRun.Index(output, "isPlaying = False"));
        HostRun.Index(output, "OpenURL: https://helpdesk.example/");
        // Read from the player's HostRun after the server has stopped, since the preferences are
        // held with the device; 0 is what both toggles saved.
        Assert.Equal("0", player.Pref("sound"));
        Assert.Equal("0", player.Pref("effects"));
        // The next launch applies the saved preferences: music stays off and effects stay
        // disabled.
        HostRun.Index(next, "isPlaying = False");
        HostRun.Index(next, "effectsEnabled = False");
    }
}

using GameServerStandIn;
using Xunit;

/// <summary>
/// Jobs A3-A8 (name, Facebook link and recovery, logout, language, sound) through the host's Register and
/// Home scenes, the Facebook stand-in's default test identity (id 100000000000001, "Tester") and the server.
/// </summary>
public class AccountTests
{
    const string Fb = "Users/register alta_usuario=1&idioma=en&tipo_login=2&id_fb=100000000000001&nombre=Ana";

    [Fact]
    public void AGuestNamesThemselfInHomesRegisterPopupOnlyOnceTheNameIsNotEmpty()
    {
        GameServer server = HostRun.NewServer();
        string output = HomeHubTests.Player(server, "guest").Run("wait 3", "show HomeSection.registerPopUp.activeSelf",
            "show RegisterManager.okButton.interactable", "type RegisterManager.inputUserName Pele",
            "show RegisterManager.okButton.interactable", "call RegisterManager.RegisterAsGuest", "wait 1",
            "show HeaderMenu.userName.text", "show HomeSection.registerPopUp.activeSelf");
        string stored = HomeHubTests.Op(server, "guest", "PRINOTRAConfig/getData tipo_login=1");
        server.Stop();
        HomeHubTests.Index(output, "registerPopUp.activeSelf = True");
        Assert.True(HomeHubTests.Index(output, "interactable = False") < HomeHubTests.Index(output, "interactable = True"));
        HomeHubTests.Index(output, "userName.text = PELE");
        HomeHubTests.Index(output, "registerPopUp.activeSelf = False");
        Assert.Contains("\"nombre\":\"Pele\"", stored);
    }

    [Fact]
    public void LinkingFacebookLoadsThePhotoAnIdentityInUseIsRefusedAndItLogsInFromTheRegisterScene()
    {
        GameServer server = HostRun.NewServer();
        string linked = HomeHubTests.Player(server, "ana", "Users/setName name=Ana").Run("wait 3",
            "call HeaderMenu.showSettingsPopUp", "call SettingsPopUpManager.facebookBtn", "wait 1", "show User.idFB",
            "show HeaderMenu.userPhoto.sprite.name", "show HeaderMenu.facebookButton.activeSelf",
            "call SettingsPopUpManager.facebookBtn", "wait 1", "scene", "press FacebookButton", "wait 2", "scene", "show User.id", "show User.idFB");
        string inUse = HomeHubTests.Player(server, "bob", "Users/setName name=Bob").Run("wait 3",
            "call HeaderMenu.FacebookConnect", "wait 1", "show UIOverlayPRINOTRA.message.text", "show User.idFB");
        server.Stop();
        HomeHubTests.Index(linked, "User.idFB = 100000000000001");
        HomeHubTests.Index(linked, "userPhoto.sprite.name = www");
        HomeHubTests.Index(linked, "facebookButton.activeSelf = False");
        Assert.True(HomeHubTests.Index(linked, "scene Register") < HomeHubTests.Index(linked, "scene Home"));
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(linked, "User.idFB = 100000000000001").Count);
        HomeHubTests.Index(linked, "User.id = 1");
        HomeHubTests.Index(inUse, "message.text = Sorry, this facebook account is already linked to a different account");
        HomeHubTests.Index(inUse, "User.idFB = \n");
    }

    [Fact]
    public void RecoveringTheAccountOfAFacebookIdentityInUseQuitsAndTheNextLaunchLoadsIt()
    {
        GameServer server = HostRun.NewServer();
        HomeHubTests.Op(server, "phone", Fb);
        HostRun tablet = HomeHubTests.Player(server, "tablet");
        string recovered = tablet.Run("wait 3", "call RegisterManager.RegisterFB", "wait 1",
            "show RegisterManager.recoverFacebookParent.activeSelf", "call RegisterManager.RecoverFacebookAccount", "wait 1",
            "show UIOverlayPRINOTRA.title.text", "call UIOverlayPRINOTRA.Close", "show User.id");
        string next = tablet.Run("wait 3", "show User.id", "show User.name");
        server.Stop();
        HomeHubTests.Index(recovered, "recoverFacebookParent.activeSelf = True");
        HomeHubTests.Index(recovered, "title.text = Account recovered");
        Assert.DoesNotContain("> show User.id", recovered.Substring(HomeHubTests.Index(recovered, "Application.Quit")));
        HomeHubTests.Index(next, "User.id = 1");
        HomeHubTests.Index(next, "User.name = Ana");
    }

    [Fact]
    public void LoggingOutClearsTheTicketAndTheRegisterSceneMakesANewGuestAccount()
    {
        GameServer server = HostRun.NewServer();
        HostRun phone = new HostRun(server, "phone");
        HomeHubTests.Op(server, "phone", Fb);
        phone.SetPref("tutorial_started", 1);
        string output = phone.Run("wait 3", "call HeaderMenu.showSettingsPopUp", "call SettingsPopUpManager.facebookBtn", "wait 1",
            "scene", "show Services.userTicket", "press GuestButton", "press OkButton", "show RegisterManager.guestParent.activeSelf",
            "type RegisterManager.inputUserName Zico", "press OkButton", "wait 2", "scene", "show User.id", "show User.name");
        server.Stop();
        HomeHubTests.Index(output, "scene Register");
        HomeHubTests.Index(output, "Services.userTicket = \n");
        HomeHubTests.Index(output, "guestParent.activeSelf = True");
        HomeHubTests.Index(output, "scene Home");
        HomeHubTests.Index(output, "User.id = 2");
        HomeHubTests.Index(output, "User.name = Zico");
    }

    [Fact]
    public void ChoosingAnotherLanguageReloadsHomeWithItsTextsAndTheSameOneDoesNothing()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = HomeHubTests.Player(server, "d1");
        string output = player.Run("wait 3", "call HeaderMenu.showSettingsPopUp", "call SettingsPopUpManager.languageBtn",
            "call SettingsPopUpManager.languageSelect 0", "show HeaderMenu.settingsPopUp.popUpSettings.activeSelf",
            "call SettingsPopUpManager.languageBtn", "call SettingsPopUpManager.languageSelect 3", "wait 1",
            "show HeaderMenu.settingsPopUp.popUpSettings.activeSelf", "show HeaderMenu.divisionText.text");
        string next = player.Run("wait 3", "show Config.language", "show HeaderMenu.divisionText.text");
        server.Stop();
        Assert.True(HomeHubTests.Index(output, "popUpSettings.activeSelf = True") < HomeHubTests.Index(output, "popUpSettings.activeSelf = False"));
        HomeHubTests.Index(output, "divisionText.text = División 9");
        HomeHubTests.Index(next, "Config.language = es");
        HomeHubTests.Index(next, "divisionText.text = División 9");
    }

    [Fact]
    public void MusicAndEffectsOffAreKeptAndAppliedOnTheNextLaunchAndSupportOpensItsPage()
    {
        GameServer server = HostRun.NewServer();
        HostRun player = HomeHubTests.Player(server, "d1");
        string output = player.Run("wait 3", "show MusicManager.mySource.isPlaying", "call HeaderMenu.showSettingsPopUp",
            "call SettingsPopUpManager.MusicOnBtn", "call SettingsPopUpManager.EffectsOnBtn", "call SettingsPopUpManager.OpenSupport",
            "show MusicManager.mySource.isPlaying");
        string next = player.Run("wait 3", "show MusicManager.mySource.isPlaying", "show Config.effectsEnabled");
        server.Stop();
        Assert.True(HomeHubTests.Index(output, "isPlaying = True") < HomeHubTests.Index(output, "isPlaying = False"));
        HomeHubTests.Index(output, "OpenURL: https://helpdesk.example/");
        Assert.Equal("0", player.Pref("sound"));
        Assert.Equal("0", player.Pref("effects"));
        HomeHubTests.Index(next, "isPlaying = False");
        HomeHubTests.Index(next, "effectsEnabled = False");
    }
}

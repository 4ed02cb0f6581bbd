using GameServerStandIn;
using SimpleJSON;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The server stand-in's answers as the game's own Services classes take them, on a loopback port.</summary>
public class ServerContractTests
{
    /// <summary>
    /// A device registered through Services.registerNewUser, beside the managers its loading fills and the
    /// error overlay of Services.ShowError.
    /// </summary>
    public static Services Registered(GameServer server)
    {
        TestWorld.Fresh();
        GameObject prefab = new GameObject("GenericErrorParent");
        prefab.AddComponent<UIOverlayPRINOTRA>().message = new GameObject("Message").AddComponent<TextMeshProUGUI>();
        // Registering the prefab under this resource path is what lets an error produce the
        // UIOverlayPRINOTRA that Overlay() looks for.
        StandInEngine.RegisterPrefab("UI/Prefabs/Overlays/GenericErrorParent", prefab);
        new GameObject("CanvasOverlay").AddComponent<Canvas>();
        new GameObject("BoxesManager").AddComponent<BoxesManager>();
        new GameObject("IAPManager").AddComponent<IAPManager>();
        new GameObject("CollectionManager").AddComponent<CollectionManager>();
        new GameObject("ClubConnectionManager").AddComponent<ClubConnectionManager>();
        Services services = new GameObject("Services").AddComponent<Services>();
        Services.urlService = server.Url + "services/";
        // Ticket and id are cleared so the wait below cannot be met by an earlier test's
        // registration.
        Services.userTicket = null;
        User.id = 0;
        services.registerNewUser("Pele", "en");
        // Until gives up after 5 s without failing, so the caller must check User.id itself.
        TestWorld.Until(() => User.id != 0);
        return services;
    }

    static UIOverlayPRINOTRA Overlay()
    {
        // The overlay appears only after the answer is handled on a later frame.
        TestWorld.Until(() => Object.FindObjectOfType<UIOverlayPRINOTRA>() != null);
        return Object.FindObjectOfType<UIOverlayPRINOTRA>();
    }

    [Fact]
    public void AnUnknownTicketLosesTheSessionWhichANewTicketRestoresAndAnUnknownOpIsAServiceError()
    {
        GameServer server = HostRun.NewServer();
        Services services = Registered(server);
        Assert.NotEqual(0, User.id);
        JSONNode answer = null;

        // An unknown ticket brings up the Session lost overlay, and the callback is never invoked,
        // so answer stays null.
        Services.userTicket = "stale";
        services.GetService("Ranking", "getRanking", new WWWForm(), r => answer = r);
        UIOverlayPRINOTRA overlay = Overlay();
        Assert.Equal("Session lost", overlay.message.text);
        Assert.Null(answer);
        overlay.Close();   // the player's OK asks refreshTicket for the device
        TestWorld.Until(() => Services.userTicket != null);
        Assert.False(string.IsNullOrEmpty(Services.userTicket));
        services.GetService("Ranking", "getRanking", new WWWForm(), r => answer = r);
        TestWorld.Until(() => answer != null);
        // Once the new ticket is set, the same request reaches the callback with status 0.
        Assert.Equal(0, answer["status"].AsInt);

        answer = null;
        StandInEngine.Frame();   // the closed overlay goes
        // Unlike the lost session, an unknown operation still reaches the callback, with
        // StatusCode.Database, and it also shows Service unavailable.
        services.GetService("Ranking", "noSuchOp", new WWWForm(), r => answer = r);
        TestWorld.Until(() => answer != null);
        server.Stop();
        Assert.Equal((int)Services.StatusCode.Database, answer["status"].AsInt);
        Assert.Contains("Service unavailable", Overlay().message.text);
    }
}

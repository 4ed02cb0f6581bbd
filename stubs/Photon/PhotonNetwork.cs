// PUN client stand-in: PhotonNetwork, the static PUN API that src calls. It is a client of the
// Photon relay stand-in (stubs/GameServer/PhotonRelay.cs) over loopback TCP; the relay's address
// "127.0.0.1:PORT" comes from the environment variable GAME_PHOTON_RELAY, read when connecting.
// All callbacks and OnEventCall run on the main thread, from the frame loop (see PhotonClient.cs).
using ExitGames.Client.Photon;
using PhotonStandIn;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Called with each event that another player of the room raised.</summary>
    public static EventCallback OnEventCall;

    public static AuthenticationValues AuthValues { get; set; }

    /// <summary>Connected to the relay (in the lobby or in a room) and ready for operations.</summary>
    public static bool connectedAndReady
    {
        get { return PhotonClient.IsConnected; }
    }

    /// <summary>While false, incoming events and callbacks are held; they follow once it is true again.</summary>
    public static bool isMessageQueueRunning
    {
        get { return PhotonClient.queueRunning; }
        set { PhotonClient.queueRunning = value; }
    }

    public static PhotonPlayer player
    {
        get { return PhotonClient.localPlayer; }
    }

    public static Room room
    {
        get { return PhotonClient.room; }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return PhotonClient.OtherPlayers(); }
    }

    /// <summary>Connects to the relay with AuthValues.UserId as the player id. Then
    /// OnConnectedToPhoton and OnJoinedLobby follow (or OnDisconnectedFromPhoton when the relay
    /// cannot be reached). False when GAME_PHOTON_RELAY is not set or already connected.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return PhotonClient.Connect("ConnectUsingSettings()", true);
    }

    /// <summary>Connects again after a disconnect.</summary>
    public static bool Reconnect()
    {
        return PhotonClient.Connect("Reconnect()", false);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return PhotonClient.CreateRoom(roomName, roomOptions, typedLobby);
    }

    public static bool JoinRoom(string roomName)
    {
        return PhotonClient.JoinRoom(roomName);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        return PhotonClient.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, typedLobby, sqlLobbyFilter);
    }

    public static bool LeaveRoom()
    {
        return PhotonClient.LeaveRoom();
    }

    /// <summary>Sends the event, reliably and in order, to the other players of the room
    /// (the options are always null in src: receivers are the others, nothing is cached).</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        return PhotonClient.RaiseEvent(eventCode, eventContent);
    }

    /// <summary>The relay keeps no friend lists; the answer callback would never come.</summary>
    public static bool FindFriends(string[] friendsToFind)
    {
        UnityEngine.Debug.LogWarning("FindFriends() is not supported by the Photon stand-in.");
        return false;
    }
}

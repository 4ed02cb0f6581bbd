// PUN client stand-in: the PUN data types that src uses (PhotonPlayer, Room, RoomOptions,
// RaiseEventOptions, TypedLobby, LobbyType, MatchmakingMode, AuthenticationValues, WebRpcResponse).
// Rooms and players mirror what the Photon relay stand-in (stubs/GameServer/PhotonRelay.cs) reports.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using PhotonStandIn;

public class PhotonPlayer
{
    internal readonly bool isLocal;
    internal int actorId;
    internal string userId;
    private string nickName;
    private readonly Hashtable customProperties = new Hashtable();

    internal PhotonPlayer(bool isLocal, int actorId, string nickName)
    {
        this.isLocal = isLocal;
        this.actorId = actorId;
        this.nickName = nickName ?? string.Empty;
    }

    public string NickName
    {
        get { return nickName; }
    }

    public Hashtable CustomProperties
    {
        get { return customProperties; }
    }

    /// <summary>The custom properties plus the player's name under the byte key 255, as in PUN.</summary>
    public Hashtable AllProperties
    {
        get
        {
            Hashtable all = new Hashtable();
            foreach (KeyValuePair<object, object> pair in customProperties)
            {
                all[pair.Key] = pair.Value;
            }
            all[(byte)255] = NickName;
            return all;
        }
    }

    /// <summary>Merges the string-keyed entries (a null value removes the key) and, for the local
    /// player, tells the relay, which passes them on to the other players of the room.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
        {
            if (!(pair.Key is string))
            {
                continue;
            }
            if (pair.Value == null)
            {
                customProperties.Remove(pair.Key);
            }
            else
            {
                customProperties[pair.Key] = pair.Value;
            }
        }
        if (isLocal)
        {
            PhotonClient.SendLocalProperties();
        }
    }

    internal void ReplaceProperties(Hashtable properties)
    {
        customProperties.Clear();
        if (properties == null)
        {
            return;
        }
        foreach (KeyValuePair<object, object> pair in properties)
        {
            customProperties[pair.Key] = pair.Value;
        }
    }

    internal void SetNickName(string value)
    {
        nickName = value ?? string.Empty;
    }

    public override string ToString()
    {
        return "#" + actorId.ToString("00") + " '" + NickName + "'";
    }
}

public class Room
{
    internal readonly string name;
    internal readonly int maxPlayers;
    internal bool isOpen;
    internal bool isVisible;
    internal readonly SortedDictionary<int, PhotonPlayer> players = new SortedDictionary<int, PhotonPlayer>();

    internal Room(string name, int maxPlayers, bool isOpen, bool isVisible)
    {
        this.name = name;
        this.maxPlayers = maxPlayers;
        this.isOpen = isOpen;
        this.isVisible = isVisible;
    }

    public int PlayerCount
    {
        get { return players.Count; }
    }

    public bool IsOpen
    {
        get { return isOpen; }
        set
        {
            if (value != isOpen)
            {
                PhotonClient.SendRoomState(this, "open", value);
            }
            isOpen = value;
        }
    }

    public bool IsVisible
    {
        get { return isVisible; }
        set
        {
            if (value != isVisible)
            {
                PhotonClient.SendRoomState(this, "visible", value);
            }
            isVisible = value;
        }
    }

    public override string ToString()
    {
        return "Room: '" + name + "' " + (isVisible ? "visible" : "hidden") + "," + (isOpen ? "open" : "closed")
            + " " + PlayerCount + "/" + maxPlayers + " players.";
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];

    private bool isOpen = true;
    private bool isVisible = true;
    private bool cleanupCacheOnLeave = true;

    public bool IsOpen
    {
        get { return isOpen; }
        set { isOpen = value; }
    }

    public bool IsVisible
    {
        get { return isVisible; }
        set { isVisible = value; }
    }

    /// <summary>Nothing is cached by the relay, so there is nothing to clean up.</summary>
    public bool CleanupCacheOnLeave
    {
        get { return cleanupCacheOnLeave; }
        set { cleanupCacheOnLeave = value; }
    }
}

/// <summary>Only passed as null by src: events go to the other players of the room.</summary>
public class RaiseEventOptions
{
}

public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2
}

public enum MatchmakingMode : byte
{
    FillRoom = 0
}

public class TypedLobby
{
    internal readonly string name;
    internal readonly LobbyType type;

    public TypedLobby(string name, LobbyType type)
    {
        this.name = name ?? string.Empty;
        this.type = type;
    }
}

public class AuthenticationValues
{
    public string UserId { get; set; }

    public AuthenticationValues()
    {
    }
}

/// <summary>WebRPC answers: no WebRPC is ever made, so none is ever built.</summary>
public class WebRpcResponse
{
    private WebRpcResponse()
    {
    }

    public string Name { get; private set; }
    public int ReturnCode { get; private set; }
    public Dictionary<string, object> Parameters { get; private set; }

    public string ToStringFull()
    {
        return string.Format("{0}={2}: {1}", Name, ReturnCode, Parameters == null ? "null" : Parameters.Count + " parameters");
    }
}

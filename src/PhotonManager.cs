using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Connects the user to Photon, once per session and again after a lost connection. The lobby that
/// PUN joins after connecting reaches NetworkManager.OnJoinedLobby, which tells the Loading scene
/// that Photon is ready. The local player's properties carry what the rival reads about the user
/// (NetworkManager.GetRivalID, GetRivalKeeper, GetRivalName, GetRivalFbId).
/// </summary>
public class PhotonManager : MonoBehaviour {

    // Instance of class
    public static PhotonManager instance;

    // A connect that has not answered within this time may be retried
    private const float connectTimeout = 5f;

    // Real time of the last connect, so repeated calls while connecting do not start another one
    private float lastConnectAttempt = -connectTimeout;

    void Awake()
    {
        // One manager lives for the whole session; a copy in a later scene removes itself.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        // The keeper's choice and the user's level and name can change after connecting, and the
        // rival reads them when joining the room.
        EventManager.KeeperUpdated += OnUserChanged;
        EventManager.UserInfoUpdated += OnUserChanged;
    }

    void OnDisable()
    {
        EventManager.KeeperUpdated -= OnUserChanged;
        EventManager.UserInfoUpdated -= OnUserChanged;
    }

    /// <summary>
    /// Connects to Photon with the user's id. Does nothing when already connected, before the user
    /// has an account, or while a connect started less than connectTimeout seconds ago is still
    /// under way.
    /// </summary>
    public void Init()
    {
        if (PhotonNetwork.connectedAndReady)
        {
            return;
        }

        // A new player has no account before registering; Home connects once it has one, so the
        // rival never sees a user id of 0.
        if (User.id <= 0)
        {
            Debug.Log("Photon connection waits for the user's account");
            return;
        }

        if (lastConnectAttempt + connectTimeout > Time.realtimeSinceStartup)
        {
            Debug.Log("Photon connection already in progress");
            return;
        }
        lastConnectAttempt = Time.realtimeSinceStartup;

        // The same authentication NetworkManager uses when reconnecting.
        PhotonNetwork.AuthValues = new AuthenticationValues();
        PhotonNetwork.AuthValues.UserId = User.id.ToString();

        SetPlayerProperties();

        Debug.Log("Connecting to Photon as user " + User.id);
        PhotonNetwork.ConnectUsingSettings(Application.version);
    }

    private void OnUserChanged()
    {
        SetPlayerProperties();
    }

    /// <summary>
    /// Sets the properties the rival reads from this player. Every value is sent as a string,
    /// since the rival parses them back with ToString.
    /// </summary>
    private void SetPlayerProperties()
    {
        if (PhotonNetwork.player == null)
        {
            return;
        }

        Hashtable props = new Hashtable();
        props["userId"] = User.id.ToString();
        if (User.keeper != null)
        {
            props["keeperId"] = User.keeper.id.ToString();
            props["keeperName"] = User.keeper.keeperName;
            props["keeperDefense"] = User.keeper.defense.ToString();
        }
        props["name"] = User.name != null ? User.name : string.Empty;
        // "0" is the server's "no Facebook account"; the rival then loads no picture.
        props["fbId"] = (User.idFB != null && User.idFB != "0") ? User.idFB : string.Empty;

        PhotonNetwork.player.SetCustomProperties(props);
    }
}

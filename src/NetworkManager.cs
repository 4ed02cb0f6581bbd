/*
 * Runs the network side of a two-player Photon match. It handles matchmaking through SQL-lobby
 * filters that widen on each failed try, creates and joins public and private rooms, and checks
 * each joined room. It also sends and receives game actions as Photon events. Outgoing actions all
 * pass through RaiseEventPhoton, and incoming ones arrive at OnEvent (bound in Start), which hands
 * them to the GameManager in gm. Fields such as createdRoom, isPrivate, tryNum and rivalID carry
 * state from one callback to the next, and ResetStatus clears most of it before a new search.
 */
using System.Collections;
using UnityEngine;
using Photon;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using System;
using LitJson;
using Hashtable = ExitGames.Client.Photon.Hashtable;

//Client events codes:
//100 - send chat message
//101 - send surrender signal
//102 - send AFK signal
//103 - send mulligan ended signal

public class NetworkManager : PunBehaviour {
	private const byte MaxPlayers = 2;

	public int lastTurnPlayer;

	//Codes for events used by PhotonNetwork.RaiseEvent to send and receive messages
	public const byte EvCard       = 1;
	/// <summary>
	/// EvCard's value is also the base for the keys in the token-card payload, so that payload uses
	/// keys 1 to 5 (EvCard+0 to EvCard+4).
	/// </summary>
	public const byte EvFlipCoin   = 2;
	public const byte EvHandShake   = 3;
	public const byte EvHandShakePrivateMatch   = 4;
	public const byte EvAttack     = 5;
	public const byte EvEndTurn    = 6;
	public const byte EvAttackKeeper  = 7;
	public const byte EvMagicCard  = 8;
	public const byte EvSkill  = 9;
	public const byte EvDrawCard  = 10;
	public const byte EvDestroyCard  = 11;
	public const byte EvChatMessage  = 100;
	public const byte EvSurrender  = 101;
	public const byte EvRivalAFK  = 102;
	public const byte EvMulliganEnd  = 103;
	/// <summary>
	/// Goes up once for each received token-card event that has a payload. It is counted before the
	/// card lookup, so it still counts when the lookup or the play throws.
	/// </summary>
	public int evCount;

	/// <summary>
	/// This is null outside the game scene, and many callbacks take a different branch in that
	/// case.
	/// </summary>
	public GameManager gm;
	public RivalChat rc;
	/// <summary>
	/// This is set when the room creator starts its matchmaking countdown. ResetStatus sets it back
	/// to 0, as it does timeHandShakeStarted.
	/// </summary>
	public float timeStarted;
	/// <summary>
	/// This holds the time the rival's handshake event arrived; the public and private handshake
	/// codes both set it.
	/// </summary>
	public float timeHandShakeStarted;
	/// <summary>
	/// This is set in OnCreatedRoom and marks this client as the room creator. The creator calls
	/// finishSearchAnim(1) and the joiner calls finishSearchAnim(-1).
	/// </summary>
	public bool createdRoom = false;
	/// <summary>
	/// This is true only while gm.EndTurn runs because of a received end-turn event, so anything
	/// that reads it during that call can tell the turn end came from the rival.
	/// </summary>
	public bool endTurnRemote = false;
	/// <summary>
	/// CreatePrivateRoom and JoinPrivateRoom set this. CreateTurnbasedRoom, JoinRandomRoom and a
	/// failed room join clear it.
	/// </summary>
	public bool isPrivate = false;

	protected internal string[] playerProps = new string[] { "rank" };
	protected internal string[] roomProps = new string[] { "skill" };

    // Represents a turn uid
    public int turnNumber = 1;

    /// <summary>
    /// An empty value means the rival's id hasn't been read yet. GetRivalID fills this cache,
    /// GetRivalKeeper overwrites it, and ResetStatus empties it.
    /// </summary>
    public string rivalID = String.Empty;

	/// <summary>
	/// Awake keeps this object across scene loads, so the subscription made here keeps delivering
	/// events after scene changes.
	/// </summary>
	private void Start() {
		// Bind to Photon network's "On Event" method
		PhotonNetwork.OnEventCall += this.OnEvent;		
    }

    private void Awake() {
        // Don't let network manager get deleted
        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Holds the real-time clock value of the last reconnect attempt, so reconnects happen at most
    /// about once per second.
    /// </summary>
    private float lastReconnectAttempt = 0f;
	/// <summary>
	/// This runs for both the room creator and the joiner. createdRoom tells the two apart, and
	/// isPrivate covers joins made before any GameManager exists.
	/// </summary>
	public override void OnJoinedRoom() {
		base.OnJoinedRoom ();
		Debug.Log("Joined room.");

		// A public join made in the Home scene asks to leave, but the method still goes on to the
		// checks below.
		if (SceneManagerHelper.ActiveSceneName == "Home" && !isPrivate)
			this.LeaveRoom();

		if(gm != null)
		{
			// The creator is alone at this point, so it only starts the countdown; the second
			// player is handled in OnPhotonPlayerConnected.
			if (this.createdRoom) {
				timeStarted = Time.time;
				gm.StartMatchmakingCountdown();

				if (!IsRoomValid()) {
					Debug.LogError ("Joined an invalid room!");
					gm.CancelLookingForOpponent (true);
				}
			} else {
				// The joiner needs a valid room with exactly two players. It then closes and hides
				// the room so that random matchmaking can't put a third player in.
				if (IsRoomValid () && PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2) {
					gm.checkMatchmaking = false;
					gm.finishSearchAnim (-1);
					PhotonNetwork.room.IsOpen = false;
					PhotonNetwork.room.IsVisible = false;
				} else {
					Debug.LogError ("Joined an invalid room!!");
					gm.CancelLookingForOpponent (true);
				}
			}
		}
		else if(isPrivate)
		{
			// In a private match both players are present only on the joiner's side. The creator
			// instead reaches the scene load through OnPhotonPlayerConnected.
			if (IsRoomValid () && PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2) 
			{
				SceneLoadingManager adMob = FindObjectOfType<SceneLoadingManager>();
				adMob.LoadGameSceneAsync();
                GameEventManager.SearchOppenentEvent();
            }
			else
			{
				Debug.Log("Waiting for the second player");
			}

		}
	}

	/// <summary>
	/// Called after the game scene loads in a private match. With two players present, the creator
	/// finishes the search with 1 and the joiner with -1, matching the public flow. With fewer
	/// players, the creator starts its countdown instead.
	/// </summary>
	public void LoadedGameScenePrivateMatch()
	{
		if (PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2) 
		{
			if(gm != null)
			{
				if (this.createdRoom) {

                    if (IsRoomValid() && PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2)
                    {
                        gm.finishSearchAnim(1);
                    }
                    else
					{
						Debug.LogError ("Joined an invalid room!!");
						gm.CancelLookingForOpponent (true);
					}
				} 
				else 
				{
					if (IsRoomValid () && PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2) {
						gm.finishSearchAnim (-1);
					} else {
						Debug.LogError ("Joined an invalid room!!");
						gm.CancelLookingForOpponent (true);
					}
				}
			}
		}
		else
		{
			if (this.createdRoom && gm != null)
			{
				timeStarted = Time.time;
				gm.StartMatchmakingCountdown();				
			}
		}
	}

    /// <summary>
    /// Returns false when there is no room, when the room has more than two players, or when
    /// another player has the same userId as the local player (the same account joined twice, for
    /// example both "42"). Every player must carry a userId custom property, since its value is
    /// converted with ToString.
    /// </summary>
    private bool IsRoomValid() {
        if (PhotonNetwork.room != null) {
			if (PhotonNetwork.room.PlayerCount > 2) {
				Debug.Log ("There's more than 2 players in the room");
				return false;
			}
			foreach (var player in PhotonNetwork.otherPlayers) {
				if (PhotonNetwork.player.CustomProperties["userId"].ToString () == player.CustomProperties ["userId"].ToString ()) {
					Debug.Log ("I joined the same room twice");
					return false;
				}
			}
		}
        else {
            Debug.Log("Room is actually null...");
            return false;
        }

        return true;
    }

	/// <summary>
	/// For a private match, this first removes the club listing for the local user. It then tries
	/// to reconnect, alerts gm unless the match is a bot game, and shows an overlay that exits the
	/// app if this happens in the Loading scene.
	/// </summary>
	public override void OnDisconnectedFromPhoton() {
		base.OnDisconnectedFromPhoton ();

		Debug.Log("Lost connection to photon");
		if (isPrivate)
		{
			var clubServices = FindObjectOfType<ClubServices>();
			if (clubServices != null)
			{
				clubServices.DeleteMatch(User.id);
			}
		}

        // Throttle example: with the last attempt at 3.2 s, nothing is tried until the real-time
        // clock passes 4.2 s. The user id is set before Reconnect so the session uses User.id.
        if (lastReconnectAttempt + 1f < Time.realtimeSinceStartup) {
            lastReconnectAttempt = Time.realtimeSinceStartup;
            
            PhotonNetwork.AuthValues = new AuthenticationValues();
            PhotonNetwork.AuthValues.UserId = User.id.ToString();

            PhotonNetwork.Reconnect();
        }

		if(gm != null && !gm.isBotGame)
        {
            gm.ConnectionLost();
        }

        if (SceneManagerHelper.ActiveSceneName == "Loading")
        {            
            UIOverlayManager.CreateErrorOverlay("Oops, connection to game server failed. Please try again later", SceneLoadingManager.ExitApp);
        }
	}

	public override void OnPhotonMaxCccuReached () {
		base.OnPhotonMaxCccuReached ();
        Debug.Log("Oops! We can't handle this many users. Please try again later");
	}


	/// <summary>
	/// If gm exists, the game decides what the rival's departure means. Before the game scene
	/// exists, the overlay appears and Home loads right away; the overlay's callback also loads
	/// Home.
	/// </summary>
	public override void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer) {
		base.OnPhotonPlayerDisconnected (otherPlayer);
		Debug.Log("Rival left the room: WIN?");
		
		if (gm != null) {
			gm.RivalDisconnected ();
		} else {
            Debug.Log("Rival disconnected before loading the Game scene");
            UIOverlayManager.CreateErrorOverlay("Oops, rival disconnected. Please try again", LoadHome);
            SceneManager.LoadScene ("Home");
		}
	}

    public void LoadHome() {
        SceneManager.LoadScene("Home");
    }

	/// <summary>
	/// This tells the LoadingManager in the scene, if there is one, that Photon is ready.
	/// </summary>
	public override void OnJoinedLobby() {
		base.OnJoinedLobby ();
		LoadingManager lm = FindObjectOfType<LoadingManager> ();
		if (lm != null) {			
			lm.SetPhotonReady (true);
		}
	}

	public override void OnConnectedToPhoton() {
		base.OnConnectedToPhoton ();
		Debug.Log("Connected to Photon!");		
	}

	/// <summary>
	/// The creator branch of OnJoinedRoom depends on this flag, and ResetStatus clears it for the
	/// next search.
	/// </summary>
	public override void OnCreatedRoom() {
		base.OnCreatedRoom ();
		Debug.Log("Created room");
		createdRoom = true;
	}

	/// <summary>
	/// If a game is present, a failed room creation ends the search.
	/// </summary>
	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
		base.OnPhotonCreateRoomFailed (codeAndMsg);
        Debug.Log("Creating room failed: " + codeAndMsg.ToString());
		if(gm)
			gm.CancelLookingForOpponent (true);
	}

	/// <summary>
	/// The room is closed and hidden on any arrival. The first branch covers a public match that
	/// hasn't started, has no mulligan running and isn't a bot game: the creator ends its search.
	/// In a private match with two valid players, the club listing is removed and the game scene
	/// loads. Otherwise the arrival is only logged.
	/// </summary>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		base.OnPhotonPlayerConnected (newPlayer);
		Debug.Log("Player joined room");

		PhotonNetwork.room.IsVisible = false;
		PhotonNetwork.room.IsOpen = false;

		if (gm != null && !gm.gameStarted && PhotonNetwork.room.PlayerCount == 2 && !gm.isMulliganInProgress && !gm.isBotGame) {
			gm.checkMatchmaking = false;
			gm.finishSearchAnim (1);
		} else if (isPrivate) 
		{
			if (IsRoomValid () && PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2) 
			{
				var clubServices = FindObjectOfType<ClubServices>();
				if (clubServices != null)
				{
					clubServices.DeleteMatch(User.id);
				}
				SceneLoadingManager adMob = FindObjectOfType<SceneLoadingManager>();
				adMob.LoadGameSceneAsync();
                GameEventManager.SearchOppenentEvent();
            } 
			else 
			{
				Debug.Log("Waiting for the second player");
			}
        }
		else 
		{
			Debug.Log ("A third player joined the room. I'll go ahead and ignore this even happened.");
		}
	}

    /// <summary>
    /// The first JoinRandomRoom call is made with tryNum at 0. Each failure raises tryNum and
    /// retries: 1 uses the wider star range, 2 uses the level filter and 3 uses the division
    /// filter. When try 3 fails, this client creates its own room.
    /// </summary>
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
        base.OnPhotonRandomJoinFailed(codeAndMsg);

        if (tryNum < 3)
        {
            tryNum++;
            JoinRandomRoom(tryNum);
        }
        else {
            CreateTurnbasedRoom();
        }
    }

	/// <summary>
	/// A join by room name here comes from a private invite. A failure shows an overlay, drops
	/// private mode and removes the listing under the private match's owner id.
	/// </summary>
	public override void OnPhotonJoinRoomFailed (object[] codeAndMsg)
	{
		base.OnPhotonJoinRoomFailed(codeAndMsg);
		UIOverlayManager.CreateErrorOverlay (I18NDictionary.Get ("chat", "friendly_match_not_available", "Oops! It seems like this request has already been accepted by another user."), null);
        isPrivate = false;

		var clubServices = FindObjectOfType<ClubServices>();
		if (clubServices != null)
		{
			clubServices.DeleteMatch(HomeManager.privateMatchOwnerId);
		}
	}

    /// <summary>
    /// A non-zero return code is only logged, and a successful response gets no further handling
    /// here.
    /// </summary>
    void OnWebRpcResponse(WebRpcResponse response) {
        if (response.ReturnCode != 0)
        {
            Debug.Log(response.ToStringFull());
            return;
        }

        if (response.Name.Equals("GetGameList") && response.Parameters == null) {
            return;
        }
	}

	/// <summary>
	/// Magic cards send only the card id and target; other cards go out with their stats and table
	/// position.
	/// </summary>
	public void SendCardPlayedEv(Card card, Cell cell, PlayerToken target) {
		if (card is CardMagic) {
			SendMagicCardPlayedEv (card.getCardData ().Id, target);

		} else {
			SendTokenCardPlayedEv (card, cell, target);
		}
	}

	/// <summary>
	/// The receiver, EventTileClik, reads only key 1 (card id) and key 5 (target table position).
	/// target must not be null, because its position is read directly.
	/// </summary>
	public void SendTokenCardPlayedEv(Card card, Cell cell, PlayerToken target) {

		Hashtable info = new Hashtable ();
		info [EvCard] = card.getCardData ().Id;
		info [(byte)(EvCard + 1)] = card.getCardData ().Attack;
		info [(byte)(EvCard + 2)] = card.getCardData ().Defense;
		info [(byte)(EvCard + 3)] = card.getCardData ().Rarity;
		info [(byte)(EvCard + 4)] = target.GetTablePosition();

		RaiseEventPhoton (EvCard, info, true, null);
	}

    /// <summary>
    /// In a bot game the network send is skipped, but the event is still passed to GameRecorder. gm
    /// must be set before any event is sent.
    /// </summary>
    public void RaiseEventPhoton(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) {

        if (!this.gm.isBotGame)
        {
            PhotonNetwork.RaiseEvent(eventCode, eventContent, sendReliable, options);
        }

        GameRecorder.SerializeUserEvent(eventCode, eventContent);
    }

	/// <summary>
	/// Key 7 is added only when there is a target. The receiver uses target 0 when the key is
	/// missing.
	/// </summary>
	public void SendMagicCardPlayedEv(int cardId, PlayerToken target) {
		
		Hashtable info = new Hashtable ();
		info [(byte)1] = cardId;

		if (target != null) {
			info [(byte)7] = target.id;
		}

		RaiseEventPhoton (EvMagicCard, info, true, null);
	}
	/// <summary>
	/// This uses the same key layout as magic cards, with the skill holder's card Id in key 1.
	/// </summary>
	public void SendSkillPlayedEv(CardData skillHolder, PlayerToken target) {

		Hashtable info = new Hashtable ();
		info [(byte)1] = skillHolder.Id;

		if (target != null) {
			info [(byte)7] = target.id;
		}

		RaiseEventPhoton (EvSkill, info, true, null);
	}

	/// <summary>
	/// Key 1 is the attacker token id and key 2 is the defender token id, matching what EventAttack
	/// reads.
	/// </summary>
	public void SendAttackEv(PlayerToken attacker, PlayerToken defender) {
		Hashtable info = new Hashtable ();
		info [(byte)1] = attacker.id;
		info [(byte)2] = defender.id;

		RaiseEventPhoton (EvAttack, info, true, null);
	}

	public void SendAttackKeeperEv(PlayerToken attacker) {
		Hashtable info = new Hashtable ();
		info [(byte)1] = attacker.id;

		RaiseEventPhoton (EvAttackKeeper, info, true, null);
	}

	/// <summary>
	/// Key 1 carries the turn value chosen by the coin flip.
	/// </summary>
	public void SendFlippedCoinEv(int turn) {
		Hashtable info = new Hashtable ();
		info [(byte)1] = turn;

		RaiseEventPhoton (EvFlipCoin, info, true, null);
	}

	/// <summary>
	/// These signal events carry no payload, so on arrival info is null and their handlers take no
	/// arguments.
	/// </summary>
	public void SendTurnEndedEv() {
		RaiseEventPhoton (EvEndTurn, null, true, null);
	}

	public void SendSurrenderEv() {
		RaiseEventPhoton (EvSurrender, null, true, null);
	}

	public void SendMulliganEndEv() {
		RaiseEventPhoton (EvMulliganEnd, null, true, null);
	}

	public void SendRivalAFKEv() {
		RaiseEventPhoton (EvRivalAFK, null, true, null);
	}

	/// <summary>
	/// Key 1 holds a reply index, which the rival's RivalChat shows when it arrives.
	/// </summary>
	public void SendChatMessage(int reply){
		Hashtable info = new Hashtable ();
		info [(byte)1] = reply;

		RaiseEventPhoton (EvChatMessage, info, true, null);
	}

	/// <summary>
	/// The room is closed and hidden before the handshake is sent. The receiver only records the
	/// time the handshake arrived.
	/// </summary>
	public void SendHandShakeEvent(){
		Debug.Log ("Send handshake event");

		PhotonNetwork.room.IsOpen = false;
		PhotonNetwork.room.IsVisible = false;
        
        Debug.Log ("Make room invisible");
        RaiseEventPhoton (EvHandShake, null, true, null);
	}

	public void SendHandShakeEventPrivate(){
		Debug.Log ("Send handshake event Private");

		PhotonNetwork.room.IsOpen = false;
		PhotonNetwork.room.IsVisible = false;
		RaiseEventPhoton (EvHandShakePrivateMatch, null, true, null);
	}

    /// <summary>
    /// The `as` cast gives null for events without a Hashtable payload, and the handlers that read
    /// a payload check for null. Codes without a case fall through and are ignored.
    /// </summary>
    private void OnEvent(byte eventcode, object content, int senderid) {
        int roundedCode = (int)eventcode;

		Hashtable info = content as Hashtable;
		switch (roundedCode) {
		case EvCard:        
			EventTileClik (info);
			break;

		case EvMagicCard:
			EventMagicCard (info);
			break;

		case EvSkill:
			EventSkill (info);
			break;

		case EvAttack:        
			EventAttack (info);
			break;

		case EvAttackKeeper:
			EventAttackKeeper (info);
			break;
            
		case EvEndTurn:
			EventEndTurn ();
			break;

		case EvSurrender:
			SurrenderReceived ();
			break;

		case EvMulliganEnd:
			MulliganEndReceived();
			break;

		case EvRivalAFK:
			AFKReceived();
			break;

		case EvHandShake:            
			timeHandShakeStarted = Time.time;
			break;

		case EvHandShakePrivateMatch:            
			timeHandShakeStarted = Time.time;
			break;

		case EvChatMessage:
			EventChatMessage (info);
			break;
		}

	}

	/// <summary>
	/// This starts from RemotePlayer.RemoteName and uses each other player's "name" property if it
	/// has one, otherwise that player's NickName. In a two-player room there is at most one other
	/// player, so the last value read wins.
	/// </summary>
	public string GetRivalName(){

		string oponentName = RemotePlayer.RemoteName;

        if (PhotonNetwork.room != null)
        {
            foreach (var player in PhotonNetwork.otherPlayers)
            {
                if ((string)player.CustomProperties["name"] != string.Empty && (string)player.CustomProperties["name"] != null)
                {
                    oponentName = (string)player.CustomProperties["name"];
                }
                else
                {
                    oponentName = player.NickName;
                }
            }
        }

		return oponentName;
	}

	/// <summary>
	/// This falls back to the local player's division. Each other player must have an int "league"
	/// property, because the value is cast directly.
	/// </summary>
	public int GetRivalLeague(){

		int oponentLeague = User.userDivision;

		if (PhotonNetwork.room != null)
		{
			foreach (var player in PhotonNetwork.otherPlayers)
			{
				oponentLeague = (int)player.CustomProperties["league"];
			}
		}

		return oponentLeague;
	}

	/// <summary>
	/// This reads AllProperties rather than CustomProperties, and returns an empty string when
	/// there is no room or no other player.
	/// </summary>
	public string GetRivalFbId()
	{
		string oponentfbId = string.Empty;

		if (PhotonNetwork.room != null)
		{
			foreach (var player in PhotonNetwork.otherPlayers)
			{
				oponentfbId = (string)player.AllProperties["fbId"];				
			}
		}
		return oponentfbId;
	}

	public string GetRivalPais()
	{

		string oponentOrigin = string.Empty;

		if (PhotonNetwork.room != null)
		{
			foreach (var player in PhotonNetwork.otherPlayers)
			{
				oponentOrigin = (string)player.CustomProperties["pais"];	
			}
		}

		return oponentOrigin;
	}

	/// <summary>
	/// The cached id is returned when there is one. Otherwise it is read from the other player, and
	/// "-1" comes back if there is still no id.
	/// </summary>
	public string GetRivalID(){
        if (!String.IsNullOrEmpty(this.rivalID))
        {
            return this.rivalID;
        }

		if (PhotonNetwork.room != null)
		{
            foreach (var player in PhotonNetwork.otherPlayers)
            {
                this.rivalID = player.CustomProperties["userId"].ToString();
            }
		}

        if (!String.IsNullOrEmpty(this.rivalID))
        {
            return this.rivalID;
        }

		return "-1";
	}

	/// <summary>
	/// This returns a default KeeperData when there is no room or no rival. The values go through
	/// ToString and then int.Parse, so they work whether they were stored as numbers or as strings.
	/// The call also refreshes the rivalID cache.
	/// </summary>
	public KeeperData GetRivalKeeper(){

		KeeperData rivalKeeper = new KeeperData ();

		if (PhotonNetwork.room != null)
		{
            foreach (var player in PhotonNetwork.otherPlayers)
            {
                this.rivalID = player.CustomProperties["userId"].ToString();
                // Note that Photon's lib does not send rich data, so it's easier to transform it into strings
                rivalKeeper = new KeeperData(
                    int.Parse(player.CustomProperties["keeperId"].ToString()),
                    player.CustomProperties["keeperName"].ToString(),
                    int.Parse(player.CustomProperties["keeperDefense"].ToString())
                );
            }
		}

        return rivalKeeper;
	}

	public void CreateTurnbasedRoom() {		
		isPrivate = false;
        // Random.Range(0,1000) gives 0 to 999 and "D4" pads it to four digits. For example, name
        // "p1", id 42 and roll 7 give "p1-42-0007".
        string roomName = User.name + "-" + User.id + "-" + UnityEngine.Random.Range(0,1000).ToString("D4");

        RoomOptions roomOptions = new RoomOptions() {
            IsOpen = true,
            IsVisible = true,
            MaxPlayers = 2,
            CleanupCacheOnLeave = true,
        };

        Hashtable roomFilter = new Hashtable();
        roomFilter.Add("C0", User.stars);
        roomFilter.Add("C1", Convert.ToInt32(Config.gameHasSecondHalf));
        roomFilter.Add("C2", Config.maxTurns);
        roomFilter.Add("C3", User.userLevel);
        roomFilter.Add("C4", User.userDivision);
        roomOptions.CustomRoomProperties = roomFilter;
        // These keys are exposed to the lobby so that the SQL filters in JoinRandomRoom can match
        // on C0 (stars), C1, C2, C3 (level) and C4 (division).
        roomOptions.CustomRoomPropertiesForLobby = new string[] { 
            "C0", 
            "C1", 
            "C2", 
			"C3",
            "C4",
        };

        TypedLobby sqlLobby = new TypedLobby("myLobby", LobbyType.SqlLobby);
		PhotonNetwork.CreateRoom(roomName, roomOptions, sqlLobby);
    }

    /// <summary>
    /// Both ranges are copied from Config once, when this component is created.
    /// </summary>
    int firstTryStarRange = Config.firstTryStarRange;
    int secondTryStarRange = Config.secondTryStarRange;

    public int tryNum = 0;

    /// <summary>
    /// When the client isn't connected, the search is cancelled but the join call below still runs.
    /// Filter example for the first try: stars 10 and range 3 give "C0 = 10 OR (C0 &lt;= 13 AND C0
    /// &gt;= 7)". If the level or division filter is switched off, tries 2 and 3 keep the first-try
    /// star filter.
    /// </summary>
    public void JoinRandomRoom(int tryNumber = 0) {
		isPrivate = false;

		if(!PhotonNetwork.connectedAndReady )
		{
			gm.CancelLookingForOpponent(false);
		}
        string sqlFilterStr = "C1 = " + Convert.ToInt32(Config.gameHasSecondHalf) + " AND C2 = " + Config.maxTurns + " AND (C0 = " + User.stars + " OR (C0 <= " + (User.stars + firstTryStarRange) + " AND C0 >= " + (User.stars - firstTryStarRange) + " ))";
        if (tryNumber == 1)
        {
            sqlFilterStr = "C1 = " + Convert.ToInt32(Config.gameHasSecondHalf) + " AND C2 = " + Config.maxTurns + " AND (C0 = " + User.stars + " OR (C0 <= " + (User.stars + secondTryStarRange) + " AND C0 >= " + (User.stars - secondTryStarRange) + " ))";
        }
		if (tryNumber == 2 && Config.useMatchMakingLevelFilter)
		{
			sqlFilterStr = "C1 = " + Convert.ToInt32(Config.gameHasSecondHalf) + " AND C2 = " + Config.maxTurns + " AND (C3 = " + User.userLevel + ")";
		}
		if (tryNumber == 3 && Config.useMatchMakingDivisionFilter)
		{
			sqlFilterStr = "C1 = " + Convert.ToInt32(Config.gameHasSecondHalf) + " AND C2 = " + Config.maxTurns + " AND (C4 = " + User.userDivision + ")";
		}
        TypedLobby sqlLobby = new TypedLobby("myLobby", LobbyType.SqlLobby);
		PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, sqlLobby, sqlFilterStr);
	}

	/// <summary>
	/// The first try needs C1 = 10 and C2 = 1, and the second try drops the C1 condition.
	/// </summary>
	public void JoinTournamentRoom(bool secondTry = false) {
		string sqlFilterStr = "C1 = 10 AND C2 = 1";

		if (secondTry)
			sqlFilterStr = "C2 = 1";
		
		TypedLobby sqlLobby = new TypedLobby("myLobby", LobbyType.SqlLobby);
		PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, sqlLobby, sqlFilterStr);
	}

	public bool GetFriendsFacebook(string[] friendArray){		
		return PhotonNetwork.FindFriends (friendArray);
	}

	/// <summary>
	/// This clears the per-search state; isPrivate and evCount keep their values.
	/// </summary>
	public void ResetStatus() {
		this.createdRoom = false;
		this.tryNum = 0;
		this.timeStarted = 0.0f;
		this.timeHandShakeStarted = 0.0f;
        this.rivalID = String.Empty;
    }

	public void LeaveRoom(){
		PhotonNetwork.LeaveRoom ();
    }

	/// <summary>
	/// A room that isn't visible can only be joined by its exact name. C0 is fixed at 20 and is the
	/// only property exposed to the lobby.
	/// </summary>
	public void CreatePrivateRoom( string roomName) {
		isPrivate = true;
		string privateRoomName = roomName;		

		RoomOptions roomOptions = new RoomOptions() {
			IsOpen = true,
			IsVisible = false,
			MaxPlayers = 2,
			CleanupCacheOnLeave = true,
		};

		Hashtable roomFilter = new Hashtable();
		roomFilter.Add("C0", 20);

		roomOptions.CustomRoomProperties = roomFilter;
		roomOptions.CustomRoomPropertiesForLobby = new string[] { 
			"C0"
		};

		TypedLobby sqlLobby = new TypedLobby("myLobby", LobbyType.SqlLobby);
		PhotonNetwork.CreateRoom(privateRoomName, roomOptions, sqlLobby);
	}

	/// <summary>
	/// The returned bool only reports whether the join request was sent. A failed join is reported
	/// later, through OnPhotonJoinRoomFailed.
	/// </summary>
	public bool JoinPrivateRoom( string roomName) {
		isPrivate = true;
		return PhotonNetwork.JoinRoom( roomName);
	}

	// Event received: Tile Clik
	private void EventTileClik(Hashtable cnt) {
		if (cnt != null) 
		{
			int cardId = (int)cnt [EvCard];
			int target = (int)cnt [(byte)(EvCard + 4)];

			evCount++;
			// Any error in the card lookup or in playing the card is caught and dropped without a
			// log entry.
			try 
			{
				CollectionManager cm = FindObjectOfType<CollectionManager> ();
				CardData cd = cm.GetRivalPlayerById (cardId);

				gm.RemotelyPlayCard(cd, target);
            } catch {
            }
        }
	}

	// Event received: Magic Card played
	private void EventMagicCard(Hashtable cnt) {
		if (cnt != null)
		{
            try
            {
                int magicCardId = (int)cnt[(byte)1];
                int target = 0;

                // When there is no target, key 7 is missing and the cast throws. The inner catch
                // keeps target at 0 so the card still plays.
                try {
                    target = (int)cnt[(byte)7];
                }
                catch
                {
                }
                
                gm.RemotelyPlayMagicCard(magicCardId, target);
            }
            catch (Exception e)
            {                
                Debug.Log("Error playing remote card. " + e.ToString());
            }
        }
	}

	// Event received: Skill used
	private void EventSkill(Hashtable cnt) {
		if (cnt != null)
		{
            try
            {
                int cardId = (int)cnt[(byte)1];
                int target = 0;
                // This works like the magic-card case: a missing key 7 leaves target at 0.
                try {
                    target = (int)cnt[(byte)7];
                }
                catch
                {
                }

                gm.RemotelyPlaySkill(cardId, target);
            }
            catch (Exception e)
            {                
                Debug.Log("Error playing remote card: " + e.ToString());
            }
        }
	}

	// Event received: Attack performed
	private void EventAttack(Hashtable cnt) {
		if (cnt != null) {
			int attacker = (int)cnt [(byte)1];
			int defender = (int)cnt [(byte)2];

			gm.AttackFromRemote (attacker, defender);
        }
    }

	// Event received: Keeper attacked
	private void EventAttackKeeper(Hashtable cnt) {
		if (cnt != null) {
			int attacker = (int)cnt [(byte)1];

			gm.AttackKeeperFromRemote (attacker);
        }
	}

	// Event received: End turn.
	private void EventEndTurn() {
		// The flag is set only for the length of this EndTurn call, which lets that call tell a
		// remote turn end from a local one.
		endTurnRemote = true;
		gm.EndTurn ();
		endTurnRemote = false;
	}

	// Event received: Surrender.
	private void SurrenderReceived() {
		gm.RivalSurrendered ();
	}

	private void MulliganEndReceived(){
		if (gm != null) 
			gm.RivalMulliganEnded ();
	}

	/// <summary>
	/// If an AFK signal arrives before the game scene exists, this goes back to Home.
	/// </summary>
	private void AFKReceived() {
		if (gm != null) {
			gm.ReceivedAFKSignal ();
		} else {
			LoadHome ();
		}
	}

	private void EventChatMessage(Hashtable cnt) {
		if (cnt != null) {
			try {
				// Failures are logged as errors instead of being dropped; rc must be assigned for
				// the reply to show.
				int reply = (int)cnt [(byte)1];
				rc.ShowReplyRival (reply);
			} catch (System.Exception e) {
				Debug.LogError (e.ToString ());
			}
		}
	}
}

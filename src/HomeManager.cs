/*
 * Runs the home screen. It wires level-up and user-update events while enabled, keeps the Photon
 * connection alive, and starts public, private or offline matches. On enable and on resume from
 * pause it refreshes boxes and shop data and re-initialises Photon when the connection is down.
 * Start handles one-time screen setup in a fixed order: update boxes, remove the loading canvas,
 * show any pending server message, leave a leftover room, and check club status. Several once-only
 * prompts, namely the server message, the slots-full window and the lineup tutorial, are tracked
 * by integer flags in PlayerPrefs that stay set across sessions.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class HomeManager : MonoBehaviour {

    /// <summary>
    /// Assigned outside this class. It is shown once by CheckForServerMessage, and only when it is
    /// non-null.
    /// </summary>
    public static SimpleJSON.JSONNode serverMessageData = null;

    public LevelUpAnimation animationLvlUp;
	public GameObject slotsFullWindow;

	public GameObject freeCoinsButton;

	public GameObject playServicesLoginBtn;

	public GameObject leaderBoardBtn;

	public GameObject achievmenetsBtn;

	public static bool doLineupTutorial;

    /// <summary>
    /// Set by JoinPrivateGame to the room id that was joined, so other code can read which owner's
    /// room this client entered.
    /// </summary>
    public static int privateMatchOwnerId;
	void OnEnable ()
	{
        if(!Config.freeCoinsHomeButton)
        {
            freeCoinsButton.SetActive(false);
        }
        FacebookFacade facade = FindObjectOfType<FacebookFacade>();
        if (facade != null)
        {
            FacebookFacade.rivalPicture= facade.defaultImage;
        }
		// Unsubscribed in OnDisable so that repeated enable and disable cycles do not stack
		// duplicate handlers.
		EventManager.LevelUp += OnLevelUp;
		EventManager.UserInfoUpdated += OnUserUpdated;
		// Boxes are refreshed only when no experience, cash, coins, stars or balls are still
		// waiting to be animated in.
		if (ResourcesAnimationController.instance.exptoGive == 0 && ResourcesAnimationController.instance.cashtoGive == 0 && 
			ResourcesAnimationController.instance.coinstoGive == 0 && ResourcesAnimationController.instance.startoGive == 0 && ResourcesAnimationController.instance.balltoGive == 0) 
		{
			BoxServices serv = FindObjectOfType<BoxServices> ();
			if (serv != null) 
			{
				serv.RefreshBoxes ();
			}
		}

        // Entering the home screen always returns to online mode. LoadGame sets offline mode again
        // only if the connection fails at play time.
        Config.isOfflineMode = false;

        // Exceptions from Init, or a missing PhotonManager, are swallowed so enabling the home
        // screen never fails.
        try
        {
            if (!PhotonNetwork.connectedAndReady)
            {
                FindObjectOfType<PhotonManager>().Init();
            }
        }
        catch
        {
        }
	}

	void OnDisable(){
		EventManager.LevelUp -= OnLevelUp;
		EventManager.UserInfoUpdated -= OnUserUpdated;
	}

	private void OnLevelUp(int nextLvl)
	{
		// Activating the object runs LevelUpAnimation.OnEnable at once, which subscribes to
		// LevelUpAnim. That is why the event raised on the next line reaches it.
		animationLvlUp.gameObject.SetActive (true);
		EventManager.LevelUpAnimEvent (nextLvl);
	}

	private void OnUserUpdated()
	{
		// Once the flag is 1 the check is skipped for good. The flag is written only when an
		// unplaced card is found, so it keeps checking on each update until then.
		if(PlayerPrefs.GetInt("lineup_tutorial_done") == 1)
			return;
		
		CollectionManager manager = FindObjectOfType<CollectionManager>();
		if (manager.IsAnyCardNotLinedUp())
		{
			doLineupTutorial = true;
			PlayerPrefs.SetInt("lineup_tutorial_done", 1);
		}
	}

	/// <summary>
	/// Either branch loads the game scene and starts the opponent search. When Photon is not ready,
	/// the attempt is counted and logged, a reconnect is started, and the match runs in offline
	/// mode.
	/// </summary>
	public void LoadGame(){
		if (PhotonNetwork.connectedAndReady || Config.isOfflineMode) 
		{
			SceneLoadingManager scene = FindObjectOfType<SceneLoadingManager> ();
			FindObjectOfType<NetworkManager> ().isPrivate = false;
			scene.LoadGameSceneAsync ();
			GameEventManager.SearchOppenentEvent ();
		} 
		else 
		{
			FindObjectOfType<NetworkManager> ().isPrivate = false;
            Config.timesReconnectAttempted++;
            LogConnectionToPhotonTrouble();

            FindObjectOfType<PhotonManager>().Init();
            Config.isOfflineMode = true;

            SceneLoadingManager scene = FindObjectOfType<SceneLoadingManager> ();
			scene.LoadGameSceneAsync ();
			GameEventManager.SearchOppenentEvent ();
		}
	}

    public void LogConnectionToPhotonTrouble()
    {
        // Logging failures, such as a missing UtilsServices, are swallowed so the game still
        // loads.
        try
        {
            Debug.Log("Connection to photon not ready");
            CrashlyticsPRINOTRA.LogPhotonError(Config.timesReconnectAttempted + "#Connection not ready.");
            GoogleAnalyticsPRINOTRA.LogPhotonError(Config.timesReconnectAttempted);
            UtilsServices services = FindObjectOfType<UtilsServices>();
            services.LogError(Config.timesReconnectAttempted + "#Connection not ready.");
        }
        catch
        {
        }
    }

    public void CreatePrivateGame(int roomId)
    {
        NetworkManager mgr = FindObjectOfType<NetworkManager>();

        if (PhotonNetwork.connectedAndReady)
        {
            mgr.ResetStatus();
            ChatManager.instance.SetCancelMatchButtonActive(true);
            // Create and join use the same prefix plus the numeric id, so both players arrive at
            // the same room name from one roomId.
            mgr.CreatePrivateRoom("PrivateRoomerino_" + roomId);
        }
        else
        {
            UIOverlayManager.CreateDisconnectedOverlay(I18NDictionary.Get("error", "connection_not_ready", "Connection to game server isn't ready yet. Please wait a few seconds and try again."), null);
            ChatManager.instance.SetCancelMatchButtonActive(false);
        }
    }

    public void JoinPrivateGame(int roomId)
    {
        privateMatchOwnerId = roomId;
        NetworkManager mgr = FindObjectOfType<NetworkManager>();

        if (PhotonNetwork.connectedAndReady)
        {
            mgr.ResetStatus();
            mgr.JoinPrivateRoom("PrivateRoomerino_" + roomId);
        }
        else
        {
            UIOverlayManager.CreateDisconnectedOverlay(I18NDictionary.Get("error", "connection_not_ready", "Connection to game server isn't ready yet. Please wait a few seconds and try again."), null);
        }
    }

	public void PlayButton()
	{
		BoxesManager manager = FindObjectOfType<BoxesManager>();
		// The slots-full window interrupts play only when no box slot is free and
		// ShouldShowSlotsWindow allows it. Otherwise the game loads directly.
		if(!manager.IsAnySlotEmpty() && ShouldShowSlotsWindow())
		{
			OpenSlotsUnavailableWindow();
			return;
		}
		LoadGame();
	}

	/// <summary>
	/// True only above division 7 and before the window has ever been shown. For example, in
	/// division 8 with the flag at 0 it returns true, and after OpenSlotsUnavailableWindow sets the
	/// flag it returns false from then on.
	/// </summary>
	public bool ShouldShowSlotsWindow()
	{
		if(User.userDivision <= 7)
		{
			return false;
		}
		if(PlayerPrefs.GetInt("didShowSlotsWindow") != 0)
		{
			return false;
		}
		return true;
	}

	protected void OpenSlotsUnavailableWindow()
	{
		PlayerPrefs.SetInt("didShowSlotsWindow", 1);
		slotsFullWindow.SetActive(true);
	}

	/// <summary>
	/// play is true when the player chooses to continue to a match from the window.
	/// </summary>
	public void CloseSlotsWindow(bool play)
	{
		slotsFullWindow.SetActive(false);
		if(play)
		{
			LoadGame();
		}
	}

	void Start()
	{
		FindObjectOfType<BoxesManager> ().UpdateBoxes ();
        GameObject loadingScreen = GameObject.FindGameObjectWithTag("LoadingScreenCanvas");
        if (loadingScreen != null) 
		{
			Destroy (loadingScreen);
		}
		CheckForServerMessage ();
		CheckRoomToLeave ();
		CheckClubJoined ();
		CheckKickedFromClub ();
		ShowPlayServicesLoginButtons (AchievementsPRINOTRA.IsShowLoginButton());
		ShowLeaderBoardButtons (!AchievementsPRINOTRA.IsShowLoginButton());
	}

	private void CheckRoomToLeave()
	{
        NetworkManager manager = FindObjectOfType<NetworkManager>();
        if (manager != null)
        {
            manager.LeaveRoom();
        }
	}

	private void CheckClubJoined()
	{
		ClubConnectionManager.CheckIfJoinedClan ();
	}

	private void CheckKickedFromClub()
	{
		ClubConnectionManager.CheckIfKickedFromClan ();
	}

	private void CheckForServerMessage()
	{
        // A missing key reads as 0, so a message is shown until the flag is set below. After that,
        // no later message is shown on this device.
        var messageReadServer = PlayerPrefs.GetInt("server_message_read");

        if (serverMessageData != null && messageReadServer != 1)
        {
            string _title = string.Empty;
            string _message = string.Empty;
            _title = (string) serverMessageData["title"];
            _message = (string) serverMessageData["message"];
            UIOverlayManager.CreateInfoPopupWithAnimatedSpeaker(_title, _message);

            PlayerPrefs.SetInt("server_message_read", 1);
        }
	}

	void OnApplicationPause(bool pause)
	{
		// Pausing the Photon message queue holds incoming network messages while the app is in the
		// background. It is restarted on resume before anything else touches the network.
		if (pause) {
			Debug.Log ("QUEUE TO FALSE");
			PhotonNetwork.isMessageQueueRunning = false;
		} else {
            FacebookFacade.Activate();
            Debug.Log("QUEUE TO TRUE");
			PhotonNetwork.isMessageQueueRunning = true;
			ShopServices services = FindObjectOfType<ShopServices>();
			if(services != null)
			{
				services.RefreshShop();
			}
			BoxServices serv = FindObjectOfType<BoxServices>();
			if(serv != null)
			{
				serv.RefreshBoxes();
			}

			// A reconnect is attempted on resume only when not in offline mode and only if a
			// PhotonManager instance exists.
			if(PhotonManager.instance != null && !Config.isOfflineMode && !PhotonNetwork.connectedAndReady)
			{
				PhotonManager.instance.Init();
			}

			// The login button and the leaderboard/achievement buttons are always shown in
			// opposite states.
			ShowPlayServicesLoginButtons (AchievementsPRINOTRA.IsShowLoginButton());
			ShowLeaderBoardButtons (!AchievementsPRINOTRA.IsShowLoginButton());
		}
	}

	public void OpenOfferWall()
	{
        TapJoyPRINOTRA.ViewOfferWall ();
	}

	public void LoadReplay()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene ("ReplayPlayer");
	}

	public void LoadPlayServices(){
		AchievementsPRINOTRA.DoLogin ();
	}

	public void LoadAchievements(){
		AchievementsPRINOTRA.ShowAchievements ();
	}

	public void LoadLeaderBoard(){
		AchievementsPRINOTRA.ShowLeaderBoard ();
	}

	public void ShowPlayServicesLoginButtons(bool show = true){
		playServicesLoginBtn.SetActive (show);
	}

	public void ShowLeaderBoardButtons(bool show = true){
		leaderBoardBtn.SetActive (show);
		achievmenetsBtn.SetActive (show);
	}
}

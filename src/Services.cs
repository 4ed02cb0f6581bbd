/*
 * Acts as the game's persistent backend client. It picks a base URL by environment, posts WWWForm
 * requests to base + service + "/" + op, and parses each JSON reply in a coroutine before passing
 * it to that call's callback. Each request carries either the session ticket or, when there is
 * none, an identity set (license number, stored token, device id); the ticket is set by register,
 * getData and refreshTicket replies and cleared on logout or before a refresh. Replies are sorted
 * by status: a first session loss starts one refresh through GetNewSession and notifies observers,
 * and database or repeated session errors show an error overlay. Awake must run before any request
 * because it builds the observer table and urlService.
 */
using System;
using Extensions;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;

public class Services : MonoBehaviour
{
    /// <summary>
    /// Pairs a one-shot observer callback with an optional condition; ProcessEvent runs it only
    /// when the condition is null or equals the identifier the event was fired with.
    /// </summary>
    protected class ActionConditional
    {
        public System.Action callback;
        public string condition;
    }

    /// <summary>
    /// Of these, only SessionLost, RestoreSession and ImpossibleRestoreSession are fired by
    /// ProcessEvent calls in this class.
    /// </summary>
    public enum Events
    {
        RegisterNewUser,
        SessionLost,
        RestoreSession,
        ImpossibleRestoreSession
    }

    public enum GameEnvironment
    {
        NORVITIA,
        DEV,
        STAGING,
        RELEASE
    }

    /// <summary>
    /// Values of the reply's "status" field. IsCorrectStatus treats only Ok and OkWithMessage as
    /// success, and the negative values drive the error branches of WaitForRequest and
    /// WaitForEntrada.
    /// </summary>
    public enum StatusCode {
        InvalidPayment = -6001,
        Database = -100,
        SoftUpdateGame = -8,
        HardUpdateGame = -7,
        SessionLost = -5,
        Ok = 0,
        ErrorWithCustomMessage = 1,
        ErrorOpenPack = 51,
        ErrorBuyPack = 52,
        OkWithMessage = 99,
        EmptyTournament = 501,
        Maintenance = -1
    }
    /// <summary>
    /// Read only by ConfigureURLService, which runs in Awake, so changing it later does not move
    /// urlService.
    /// </summary>
    public GameEnvironment entorno = GameEnvironment.STAGING;

    //GameObjects
    public static User user;
    public CollectionManager collectionM;
    /// <summary>
    /// Set in Awake, so a second Services object would overwrite this handle.
    /// </summary>
    public static Services instance;

    //ServicesURl
    public string urlVersion;
    public string urlNORVITIA;
    public string urlDEV;
    public string urlSTAGING;
    public string urlRELEASE;

    /// <summary>
    /// Shared base for every request. ConfigureURLService builds it, and GetURLCB can replace it
    /// with a URL sent by the server.
    /// </summary>
    public static string urlService;
    /// <summary>
    /// Null or empty means no session, and GetService then sends identity fields instead of a
    /// ticket.
    /// </summary>
    public static string userTicket;

    //Login configs
    private const int TYPE_LOGIN_ANONYMOUS = 1;
    private const int TYPE_LOGIN_FACEBOOK = 2;
    /// <summary>
    /// Set by registerNewUser so the next WaitForEntrada fires the initial-balance onboarding
    /// events once, then cleared there.
    /// </summary>
    private bool isNewAcc;

    //inspector
    private string lastRequest;
    private string lastResponse;

    /// <summary>
    /// Filled by addLicense and sent as the "lic" field.
    /// </summary>
    public int gameVersion;
    /// <summary>
    /// Each event maps to pending one-shot callbacks; the dictionary is created in Awake.
    /// </summary>
    protected Dictionary<Events, List<ActionConditional>> observer;

    private void ConfigureURLService()
    {
        if (entorno == GameEnvironment.NORVITIA){
            urlService = urlNORVITIA;
        } else if (entorno == GameEnvironment.DEV){
            urlService = urlDEV;
        } else if (entorno == GameEnvironment.STAGING){
            urlService = urlSTAGING;
        } else if (entorno == GameEnvironment.RELEASE){
            urlService = urlRELEASE;
        }
        // No separator is inserted, so the inspector values must carry their own slashes: base "A"
        // and urlVersion "B" give "AB/services/".
        urlService += urlVersion + "/services/";
        Debug.Log("URL:" + urlService);
    }

    private string GetDeviceUID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    private string GetAccessToken()
    {
        // PlayerPrefs returns an empty string when the key is absent, and GetService then omits
        // the llaverouid field.
        return PlayerPrefs.GetString("access_token");
    }

    void Awake()
    {
        // Order matters: observer must exist before AddObserver, and urlService before any
        // request. DontDestroyOnLoad keeps this object, and the coroutines it started, across
        // scene loads.
        this.observer = new Dictionary<Events, List<ActionConditional>>();
        ConfigureURLService();
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    public void addLicense()
    {
        string licenceKey;

        try
        {
            // A missing resource makes Resources.Load return null, so .text throws the
            // NullReferenceException caught below. Newlines are stripped so only the digits reach
            // int.Parse.
            TextAsset licenceFile = Resources.Load<TextAsset>("Xml/license");
            licenceKey = licenceFile.text.Replace(Environment.NewLine, string.Empty);
        }
        catch (NullReferenceException e)
        {
            Debug.Log("<color=red>No se ha podido abrir el archivo de configuracion de Services, por favor cree un nuevo perfil.</color>\nGames Factory > Create New Game > Go to create game, rellena el campo New Game Version y guarda los datos\npulsando Save Game " + e);
            // The fallback makes gameVersion 0. int.Parse runs outside the try, so license text
            // that is not an integer throws to the caller.
            licenceKey = "000000";
        }

        gameVersion = int.Parse(licenceKey);
    }

    /// <summary>
    /// Several callbacks, even duplicates, may wait on one event; each runs at most once because
    /// ProcessEvent removes it before invoking it.
    /// </summary>
    public void AddObserver(Events action, System.Action callback, string condition = null)
    {
        if (!this.observer.ContainsKey(action))
        {
            this.observer[action] = new List<ActionConditional>();
        }
        ActionConditional actionConditional = new ActionConditional();
        actionConditional.callback = callback;
        actionConditional.condition = condition;
        this.observer[action].Add(actionConditional);
    }

    private void ProcessEvent(Events eventFired, string identifier = null)
    {
        if (!this.observer.ContainsKey(eventFired))
        {
            return;
        }

        // The loop walks a copy because entries are removed from the live list during it;
        // observers that a callback adds are not run in this pass.
        List<ActionConditional> _observer = new List<ActionConditional>(this.observer[eventFired]);

        foreach (var aCall in _observer)
        {
            // Target.Equals(null) catches destroyed Unity objects, whose overloaded equality
            // reports null while the C# reference is still live; such entries are dropped unrun.
            // Static callbacks have a null Target and are kept.
            if (aCall.callback == null || (aCall.callback.Target != null && aCall.callback.Target.Equals(null)))
            {
                this.observer[eventFired].Remove(aCall);
                continue;
            }
            // Every ProcessEvent call in this class passes no identifier, so an observer with a
            // non-null condition is skipped and stays registered.
            if (aCall.condition != null && aCall.condition != identifier)
            {
                continue;
            }

            // Removing the entry before the call means a callback that fires the same event again
            // cannot run itself twice.
            this.observer[eventFired].Remove(aCall);
            aCall.callback();
        }
    }
	
	//#################################### GENERIC REQUEST ####################################
	
    public void GetService(string service, string op, WWWForm form, Action<JSONNode> aCallback = null)
    {
        /*Check if it's the first request, so it will append the license and deviceUID, so it can validate who is the user (new or returning) */
        if (string.IsNullOrEmpty(userTicket))
        {
            // addLicense re-reads the resource on every request made without a ticket. Such
            // requests carry lic, an optional llaverouid and deviceuid; requests with a ticket
            // carry only the ticket.
            addLicense();
            form.AddField("lic", string.Empty + gameVersion);

            string access_token = GetAccessToken();
            if(!string.IsNullOrEmpty(access_token))
            {
                form.AddField("llaverouid", access_token);
            }

            form.AddField("deviceuid", GetDeviceUID());
        }
        /*Else appends the ticket, so it keeps the session */
        else
        {
            form.AddField("ticket", userTicket);
        }

        // Every request carries "dispositivo". Only an exact match on this model string sends the
        // alternative value; every other device, whatever its platform, sends "android".
        if (SystemInfo.deviceModel == "<Amazon>")
        {
            form.AddField("dispositivo", "amazon");
        }
        else
        {
            form.AddField("dispositivo", "android");
        }
		
		// With urlService "X/services/", service "Users" and op "setName", this gives
		// "X/services/Users/setName".
		string fullServiceUrl = urlService + service + "/" + op;
        WWW s = new WWW(fullServiceUrl, form);
        lastRequest = fullServiceUrl;
        // GetService returns at once; the callback runs later from WaitForRequest, and not at all
        // on transport failure or session loss.
        StartCoroutine(WaitForRequest(s, aCallback));
    }
	
	private void ShowError(string message, Action callback = null)
    {
        UIOverlayManager.CreateErrorOverlay(message, callback);
        Debug.Log(message);
    }
	
	public void ExitAppOnError()
    {
        Application.Quit();
    }
	
    /// <summary>
    /// For example, 99 gives true, while 1 and -8 give false.
    /// </summary>
    public static bool IsCorrectStatus(int statusCode)
    {
        return (statusCode == (int)StatusCode.Ok || statusCode == (int)StatusCode.OkWithMessage) ? true : false;
    }
	
    IEnumerator WaitForRequest(WWW response, Action<JSONNode> aCallback)
    {
        // The start and finish events bracket each request with lastRequest and lastResponse.
        ServicesEventManager.ServiceRequestDidStartEvent(lastRequest);
        

        yield return response;
        /*Control de Error*/
        if (response != null)
        {
            lastResponse = response.text;
        }
        else
        {
            lastResponse = "null";
        }
        ServicesEventManager.ServiceRequestDidFinishEvent(lastResponse);

        // On transport failure it shows an overlay, logs through a CrashlyticsPRINOTRA component
        // if one is in the scene, and does not invoke the callback.
        if (response == null || !string.IsNullOrEmpty(response.error))
        {
            ShowError("Service unavailable. Please try again later.001 # " + response.error);
            CrashlyticsPRINOTRA crashlytics = FindObjectOfType<CrashlyticsPRINOTRA>();
            if (crashlytics != null)
            {
                crashlytics.LogBackendError(lastRequest, lastResponse);
            }
            yield break;
        }

        /*Control de respuesta*/
        var responseJSON = JSON.Parse(response.text);
        // These count as service failure: a reply that does not parse, a reply with no status, a
        // Database status, or SessionLost after a refresh was already tried. The callback still
        // gets the parsed node, which may be null.
        if (responseJSON == null || responseJSON["status"] == null || responseJSON["status"].AsInt == (int)StatusCode.Database || (hasTryToRestoreSession && responseJSON["status"].AsInt == (int)StatusCode.SessionLost))
        {
            ShowError("Service unavailable. Please try again later. Status: " + (responseJSON != null ? responseJSON["status"] : null));
            CrashlyticsPRINOTRA crashlytics = FindObjectOfType<CrashlyticsPRINOTRA>();
            if (crashlytics != null)
            {
                crashlytics.LogBackendError(lastRequest, lastResponse);
            }
            aCallback(responseJSON);
        }
        else if (responseJSON["status"].AsInt == (int)StatusCode.SessionLost)
        {
            // This flag limits recovery to one try: a second SessionLost before GetNewSessionCB
            // clears it falls into the failure branch above. The original callback is not called,
            // and callers learn the outcome through RestoreSession or ImpossibleRestoreSession.
            hasTryToRestoreSession = true;
            // GetNewSession is passed as the overlay's callback, not called here.
            ShowError("Session lost", GetNewSession);
            ProcessEvent(Events.SessionLost);
        }
        else if (responseJSON["status"].AsInt == (int)StatusCode.HardUpdateGame)
        {
            ShowError("Please update the game", OpenStoreLink);
        }
        else
        {
            if (aCallback != null)
            {
                // A soft update only shows a notice, and the callback still runs; with no
                // callback, no notice is shown.
                if (responseJSON["status"].AsInt == (int)StatusCode.SoftUpdateGame)
                {
                    ShowError("Please update the game");
                }

                aCallback(responseJSON);
            }

        }
    }

    private void OpenStoreLink()
    {
        NPBinding.Utility.OpenStoreLink(NPSettings.Application.StoreIdentifier);
    }

    private string GetVersion()
    {
        return Application.version;
    }

    public void getURL()
    {
        WWWForm form = new WWWForm();
        form.AddField("version", GetVersion());
        // Starts the startup chain. GetURLCB goes on to getData even when the reply holds no URL.
        GetService("PRINOTRAConfig", "getURL", form, GetURLCB);
    }

    public void GetURLCB(JSONNode response)
    {
        if (response["PRINOTRAConfig"] != null && response["PRINOTRAConfig"]["url"] != null)
        {
            // The server URL replaces the environment base without urlVersion, and "services/" is
            // appended with no separator, so the sent value must end with a slash.
            urlService = response["PRINOTRAConfig"]["url"].Value + "services/";
        }

        getData();
    }
	
	//#################################### SESSION RESTORE ####################################
	
    public void GetNewSession()
    {
        WWWForm form = new WWWForm();
        // Clearing the ticket first makes GetService send the identity fields, so the server can
        // issue a new ticket without the lost one.
        userTicket = null;
        GetService("PRINOTRAConfig", "refreshTicket", form, GetNewSessionCB);
    }

    private void GetNewSessionCB(JSONNode response)
    {
        // On failure hasTryToRestoreSession stays true, so any later SessionLost reply takes the
        // failure branch.
        if (!IsCorrectStatus(response["status"].AsInt))
        {
            Debug.Log("ERROR fallo al obtener nuevo ticket");
            ProcessEvent(Events.ImpossibleRestoreSession);
            return;
        }

        var newTicket = response["PRINOTRAConfig"]["ticket"].Value;

        if (!string.IsNullOrEmpty(newTicket))
        {
            hasTryToRestoreSession = false;
            userTicket = newTicket;
            ProcessEvent(Events.RestoreSession);
        }
        else
        {
            ProcessEvent(Events.ImpossibleRestoreSession);
        }
    }
	
	/// <summary>
	/// True from a SessionLost reply until a refresh succeeds; WaitForRequest reads it.
	/// </summary>
	private bool hasTryToRestoreSession;
	
	//#################################### REGISTER & LOGIN GAME ####################################

    public void registerNewUser(String nombreUsuario, string idioma, string idFB = "", string nombreFB = "", string emailFB = "")
    {
        // gameVersion must already be loaded, or 0 is sent. Without a ticket, GetService also runs
        // addLicense and appends a second "lic" field.
        isNewAcc = true;
        string deviceUID = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
        form.AddField("lic", gameVersion);
        form.AddField("appversion", "1.00");
        form.AddField("appname", "FLIPSTONE");
        form.AddField("alta_usuario", "1");
        // Only the field name is escaped, not the value.
        form.AddField(WWW.EscapeURL("nombre"), nombreUsuario);
        form.AddField("deviceuid", deviceUID);
        form.AddField("llaveroUUID", deviceUID);
        form.AddField("idioma", idioma);

        // Null social name or email becomes empty before AddField. "nombre" is added a second
        // time, so the form carries both the user name and the social name under it.
        if (!string.IsNullOrEmpty(idFB))
        {
            if (nombreFB == null)
                nombreFB = string.Empty;
            if (emailFB == null)
                emailFB = string.Empty;

            form.AddField("tipo_login", TYPE_LOGIN_FACEBOOK);
            form.AddField("id_fb", idFB);
            form.AddField("nombre", nombreFB);
            form.AddField("email", emailFB);
        }
        else
        {
            form.AddField("tipo_login", TYPE_LOGIN_ANONYMOUS);
        }

        GetService("Users", "register", form, RegisterNewUserCB);
    }

    public void RegisterNewUserCB(JSONNode response)
    {
        // The ticket and config are read before any status check, and Config.Init runs even
        // without a ticket.
        string _ticket = response["Users"]["ticket"].Value;
        var _config = response["PRINOTRAConfig"];
        SectionManager.canSwipeSection = true;

        Config.Init(_config);
        if (!string.IsNullOrEmpty(_ticket))
        {
            userTicket = _ticket;

            // WaitForEntrada has no yield return, so StartCoroutine runs it to completion before
            // RegisterDidFinishEvent fires.
            StartCoroutine(WaitForEntrada(response));
            LoadingEventManager.RegisterDidFinishEvent();
        }
        else
        {
            Debug.Log("no ticket");
        }
    }
	
	//#################################### CHANGE LANGUAGE  ####################################
	
	public void ChangeLanguage(string newLanguage)
	{
		// No request is sent when the language is unchanged. Otherwise Config.language is updated
		// right after sending, before the reply arrives.
		if (Config.language == newLanguage)
		{
			return ;
		}
		WWWForm form = new WWWForm();
		form.AddField("language", newLanguage);
		
		GetService("Users", "selectLanguage", form, ChangeLanguageCB);
        Config.language = newLanguage;
	}
	
	public void ChangeLanguageCB(JSONNode response)
	{
		// Home is reloaded only when the reply includes texts.
		if (response["Users"]["textos"] != null)
		{

            I18NDictionary.InitServer(response["Users"]["textos"]);
			SceneManager.LoadScene("Home");
		}
	}

	public void getData()
	{
		// Login type "1" and language "en" are fixed; GetService then adds either the ticket or
		// the identity fields.
		string deviceUID = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
		form.AddField("lic", gameVersion);
		form.AddField("appversion", "1.00");
		form.AddField("appname", "FLIPSTONE");
		form.AddField("deviceuid", deviceUID );
		form.AddField("llaveroUUID", deviceUID);
		form.AddField("tipo_login", "1");
		form.AddField("updatesImagenes", "timestamp");
		form.AddField("idioma", "en");

        GetService("PRINOTRAConfig", "getData", form, GetDataCB);
	}
	
	public void GetDataCB(JSONNode response)
	{
		StartCoroutine(WaitForEntrada(response));
	}
	
	public IEnumerator WaitForEntrada(JSONNode response)
	{
		if (response["status"] == null)
		{
			Debug.Log ("Something went horribly wrong. Please try again.");
			yield break;
		}

        // The literals -8 and -1 equal SoftUpdateGame and Maintenance. Neither stops processing,
        // and for Maintenance the overlay is given ExitAppOnError.
        if (response["status"].AsInt == -8)
        {
            ShowError("Please update the game");
        }

        if (response["status"].AsInt == -1)
        {
            ShowError("We are working to improve the game. We'll be back online soon.", ExitAppOnError);
        }

		string _ticket = response["Users"]["ticket"].Value;
		SimpleJSON.JSONNode userData = response["usuario"];
		SimpleJSON.JSONNode configData = response["PRINOTRAConfig"];
		SimpleJSON.JSONNode stringData = configData["textos"];
		SimpleJSON.JSONNode boxesData = userData["boxes"];
		SimpleJSON.JSONNode piecesData = response["cards"];
		SimpleJSON.JSONNode skillsData = response["magic_cards"];
        SimpleJSON.JSONNode shopData = userData["shop"];
        SimpleJSON.JSONNode serverMessageData = userData["server_message"];
        SimpleJSON.JSONNode keepersData = response["keepers"];
		SimpleJSON.JSONNode clubData = userData["club"];
        SimpleJSON.JSONNode newsData = userData["news"];

        bool processFinished = false;

        // The managers are initialised before the ticket check, so they get data even when no
        // ticket came back. Each FindObjectOfType target must be in the scene.
        PlayerPrefs.SetInt("server_message_read", 0);
        Config.Init(configData);
        ShopManager.SetShopData(shopData);
        I18NDictionary.InitServer(stringData);
        FindObjectOfType<BoxesManager>().BuildBoxes(boxesData);
        KeeperSelectorManager.Init(keepersData);
        NewsManager.Init(newsData);
        ClubConnectionManager.Init(clubData);
        FindObjectOfType<IAPManager>().SetProducts(response["purchases"], shopData["offer"]["payment"]);
        HomeManager.serverMessageData = serverMessageData;

        // The user and the card collection are built only when a ticket came back, and
        // processFinished reports this to GetDataDidFinishEvent.
        if (!string.IsNullOrEmpty(_ticket))
		{
			userTicket = _ticket;
			
			user = new User(userData);
			
			collectionM = FindObjectOfType<CollectionManager>();
			collectionM.PlayerCards(piecesData);
			collectionM.MagicCards(skillsData);
            processFinished = true;
        }
		else
		{
            processFinished = false;
        }

        OnboardingEventManager.LoginEvent();

        if (isNewAcc)
        {
            isNewAcc = false;

            // These read balances from User and counts from collectionM, which the ticket branch
            // above sets.
            OnboardingEventManager.InitialCoinsEvent(User.coins);
            OnboardingEventManager.InitialCashEvent(User.cash);
            OnboardingEventManager.InitialCardsPlayersEvent(collectionM.GetNumOwnedPlayers());
            OnboardingEventManager.InitialCardsSkillsEvent(collectionM.GetNumOwnedMagics());

            if(userData["id_fb"].Value != string.Empty && userData["id_fb"].Value != "0")
            {
                OnboardingEventManager.FBConnectEvent();
            }
        }

        LoadingEventManager.GetDataDidFinishEvent(processFinished);

        // An id of "" or "0" means no linked social account; any other id starts an automatic
        // social login.
        if (userData["id_fb"].Value != string.Empty && userData["id_fb"].Value != "0")
        {
            FacebookFacade fbFacade = FindObjectOfType<FacebookFacade>();
            fbFacade.DoLogin(false);
        }
    }

    public void VincularFB(string fbID, string fbName, string fbEmail)
    {
        WWWForm form = new WWWForm();
        form.AddField("fbID", fbID);
        form.AddField(WWW.EscapeURL("fbName"), fbName);
        form.AddField("fbEmail", fbEmail);
        GetService("Users", "vincularFB", form, VincularFBCB);
    }

    public void VincularFBCB(JSONNode response)
    {
        Debug.Log("cheking facebook");
        // A status of 1 means the social account is linked elsewhere: the register screen handles
        // it if present, otherwise Home shows an overlay. Any other status is treated as success.
        if (int.Parse(response["status"]) == 1)
        {
            RegisterManager managerRegister = FindObjectOfType<RegisterManager>();
            if (managerRegister != null)
            {
                managerRegister.FacebookInUseSection();
            }
            else
            {
                HomeEventManager.FacebookPhotoEvent(false);
                UIOverlayManager.CreateErrorOverlay(I18NDictionary.Get("error", "facebook_linked_error", "Sorry, this facebook account is already linked to different account"));
            }
        }
        else
        {
            SettingsPopUpManager managerSettingsPopup = FindObjectOfType<SettingsPopUpManager>();
            if(managerSettingsPopup != null)
            {
                managerSettingsPopup.FacebookLogIn();
            }

            User.UpdateHeaderData(response["Users"]["userHeader"]);
            EventManager.UserInfoUpdatedEvent();
            // idFB comes from FacebookFacade's static id, not from the reply.
            User.idFB = FacebookFacade.userFBId;

            OnboardingEventManager.FBConnectEvent();

            LoadingEventManager.RegisterDidFinishEvent();
        }
    }

    public void SetUserName(string name)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", name);

        GetService("Users", "setName", form, SetUserNameCB);
    }

    public void SetUserNameCB(JSONNode response)
    {
        // Updates the header from the reply and allows section swiping again.
        LoadingEventManager.RegisterDidFinishEvent();
        User.UpdateHeaderData(response["Users"]["userHeader"]);
        EventManager.UserInfoUpdatedEvent();
        SectionManager.canSwipeSection = true;
    }

    public void StoreDeviceToken(string name)
    {
        WWWForm form = new WWWForm();
		form.AddField("name", name);

        GetService("Users", "setDeviceToken", form, StoreDeviceTokenCB);
	}
	
	/// <summary>
	/// The reply is not used; only WaitForRequest's status handling applies.
	/// </summary>
	public void StoreDeviceTokenCB(JSONNode response)
    {
		
	}

    public void Logout()
	{
		WWWForm form = new WWWForm();

        GetService("Users", "logout", form, LogoutCB);
	}
	
	public void LogoutCB(JSONNode response)
	{
        // An empty ticket makes the next GetService send identity fields again.
        userTicket = string.Empty;
        EventManager.SceneLoadingStartedEvent();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Register");
	}

    public void RecoverFacebookAccount(string fbID)
    {
        WWWForm form = new WWWForm();
        string deviceUID = SystemInfo.deviceUniqueIdentifier;

        form.AddField("fbID", fbID);
        // Sent as "device"; without a ticket GetService also adds "deviceuid".
        form.AddField("device", deviceUID);

        GetService("Users", "recuperarFB", form, RecoverFacebookAccountCB);
    }

    public void RecoverFacebookAccountCB(JSONNode response)
    {
        RegisterManager managerRegister = FindObjectOfType<RegisterManager>();
        if(managerRegister != null)
        {
            managerRegister.FacebookAccountRecovered();
        }
    }

    public void GetSeasonData()
    {
        WWWForm form = new WWWForm();
        GetService("Ranking", "getRanking", form, GetSeasonDataCB);
    }

    public void GetSeasonDataCB(JSONNode response)
    {
        // SeasonUserRankingManager.instance must exist when the reply arrives.
        SeasonUserRankingManager.instance.Init(response["Ranking"]);

    }

}

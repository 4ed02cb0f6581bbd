/*
 * Wraps the Facebook Unity SDK as a persistent singleton that logs the user in and checks the
 * session against the Facebook id already linked to the game user. It reads the first name and
 * email, and downloads profile pictures for the user and a rival into static sprites. A successful
 * login, from DoLogin or AuthCallback, passes IsCorrectFacebookUser and then fires a Graph /me
 * request handled by LoginCallbackName and a picture request through UserImage. Each picture takes
 * two steps: a Graph query with redirect=false returns JSON holding the image URL, which
 * LoadPictureEnumerator then downloads.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;

public class FacebookFacade : MonoBehaviour {
	public static Sprite userPicture;
	public static Sprite rivalPicture;
	
	public static string userFBId;
	public static string userFBName;
	/// <summary>
	/// Set in DoLogin and read in LoginCallbackName, so it carries the registration flag across the
	/// asynchronous Graph request.
	/// </summary>
	private static bool newAcc;
	public static string userEmail;
	/// <summary>
	/// Must be assigned before the friend lookup methods run, since they iterate it with no null
	/// check.
	/// </summary>
	public static List<FacebookFriendData> facebookFriendDataList;
	
	public Sprite defaultImage;
	
	public static FacebookFacade instance = null;
	
	private delegate void LoadPictureCallback(Texture2D texture);
	
	private static FacebookDelegate<IAppInviteResult> appInviteCallback;
	
	public void DoLogin(bool register = false)
	{
		if (FB.IsInitialized) {
			var perms = new List<string>(){ "public_profile", "email", "user_friends"};
			
			newAcc = register;
			
			// An existing session that already granted email skips the login dialog; otherwise all
			// three permissions are requested again.
			bool askForPermissions = true;
			if (FB.IsLoggedIn) {
				var permList = AccessToken.CurrentAccessToken.Permissions;
				foreach(string perm in permList)
				{
					if(perm == "email")
					{
						askForPermissions = false;
					}
				}
				
				
			}
			
			if(askForPermissions)
			{
				FB.LogInWithReadPermissions(perms, AuthCallback);
			}
			else
			{
				userFBId = AccessToken.CurrentAccessToken.UserId;
				
				if(IsCorrectFacebookUser())
				{
					FB.API("/me?fields=first_name,email", HttpMethod.GET, LoginCallbackName);
					StartCoroutine(UserImage());	
				}
				else
				{
					UIOverlayManager.CreateErrorOverlay("Facebook session does not match the facebook account linked to your game");
					LogOut();
				}
				
			}
		}
		
		
	}
	
	private void AuthCallback(ILoginResult result) {
		Debug.Log("Result: " + result);
		if (FB.IsInitialized && FB.IsLoggedIn) {
			// AccessToken class will have session details
			var aToken = AccessToken.CurrentAccessToken;
			userFBId = aToken.UserId;
			
			if(IsCorrectFacebookUser())
			{
				FB.API("/me?fields=first_name,email", HttpMethod.GET, LoginCallbackName);
				StartCoroutine(UserImage());	
			}
			else
			{
				UIOverlayManager.CreateErrorOverlay("Facebook session does not match the facebook account linked to your game");
				LogOut();
			}
		} else {
			Debug.Log("User cancelled login");
		}
	}
	
	public static bool IsCorrectFacebookUser()
	{
		
		bool response = false;
		
		// True when the game user has no linked id (null, empty or "0") or the linked id equals
		// the session id, and the session id is non-empty. Example: linked "0" with session "123"
		// passes; linked "456" with session "123" fails, and the callers then log out.
		response = (User.idFB == userFBId || User.idFB == "0" || User.idFB == String.Empty || User.idFB == null) && (userFBId != null && userFBId != String.Empty) ;
		
		return response;
	}
	
	public void LoadRivalImage(string rivalId, Action<string> callback = null)
	{
		if (FB.IsInitialized && rivalId != null && rivalId != String.Empty) {
			StartCoroutine(RivalImage(rivalId, callback));
		}
	}
	
	IEnumerator UserImage()
	{
		var aToken = AccessToken.CurrentAccessToken;
		if (aToken != null) {
			FB.API(this.GetPictureURL(aToken.UserId.ToString(), 128, 128), HttpMethod.GET, delegate(IGraphResult pictureResult) {
				if (pictureResult.RawResult != null && pictureResult.RawResult != String.Empty) {
					string url = this.DeserializePictureURLString(pictureResult.RawResult);
					
					if (url != String.Empty && url != null) {
						StartCoroutine(LoadPictureEnumerator(url, delegate(Texture2D pictureTexture) {
							try {
								// A texture 8 pixels wide or less is not used, so the current
								// sprite stays.
								if (pictureTexture != null && pictureTexture.width > 8) {
									userPicture = Sprite.Create(pictureTexture,new Rect(0,0,128,128),new Vector2(0,0));
									EventManager.UserPhotoLoadedEvent();
								}
							} catch(Exception e) {
								Debug.LogWarning(e);
							}
						}));
					}
				}
			});
		}
		yield return null;
	}
	
	IEnumerator RivalImage(string rivalID, Action<string> callback)
	{
		FB.API(this.GetPictureURL(rivalID, 128, 128), HttpMethod.GET, delegate(IGraphResult pictureResult) {
			if (pictureResult.RawResult != null && pictureResult.RawResult != String.Empty) {
				string url = this.DeserializePictureURLString(pictureResult.RawResult);
				
				// With no callback the image is downloaded into rivalPicture and the event fires;
				// with a callback only the URL is handed back and nothing is downloaded.
				if (!String.IsNullOrEmpty(url) && callback == null) {
					StartCoroutine(LoadPictureEnumerator(url, delegate(Texture2D pictureTexture) {
						try {
							rivalPicture = Sprite.Create(pictureTexture,new Rect(0,0,128,128),new Vector2(0,0));
							EventManager.RivalPhotoLoadedEvent();
						} catch(Exception e) {
							Debug.LogWarning(e);
						}
					}));
				} else if (!String.IsNullOrEmpty(url)) {
					callback(url);
				}
			}
		});
		yield return null;
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		instance = this;
		// Both sprites show the inspector's default image until a download replaces them.
		rivalPicture = defaultImage;
		userPicture = defaultImage;
	}
	
	IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
	{
		WWW www = new WWW(url);
		yield return www;
		
		callback(www.texture);
	}
	
	public string DeserializePictureURLString(string response)
	{
		return DeserializePictureURLObject(Json.Deserialize(response));
	}
	
	public string DeserializePictureURLObject(object pictureObj)
	{
		try {
			// Expects {"data":{"url":...}}; a wrong shape or missing key is caught, and a missing
			// url also ends in null.
			var picture = (Dictionary<string, object>)(((Dictionary<string, object>)pictureObj)["data"]);
			object urlH = null;
			if (picture.TryGetValue("url", out urlH))
			{
				return (string)urlH;
			}
		}
		catch {Debug.Log("Error loading pic");}
		return null;
	}
	
	private string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		// Example: id "42" with 128 by 128 gives
		// "/42/picture?g&width=128&height=128&redirect=false".
		string query = string.Format("/{0}/picture", facebookID);
		string args = width != null ? "&width=" + width.ToString() : String.Empty;
		args += height != null ? "&height=" + height.ToString() : String.Empty;
		args += type != null ? "&type=" + type : String.Empty;
		args += "&redirect=false";
		
		if (args != String.Empty)
		{
			query = query + "?g" + args;
		}
		return query;
	}
	
	private void LoginCallbackName (IGraphResult result) {
		if (result.Error != null) {
			return;
		}
		if (FB.IsLoggedIn) {
			// Through the non-generic IDictionary indexer a missing key reads as null, which is
			// how a missing email becomes an empty string.
			IDictionary dict = Json.Deserialize(result.RawResult) as IDictionary;
			userFBName = dict["first_name"].ToString();
			if(dict["email"]!=null)
				userEmail = dict["email"].ToString();
			else
				userEmail = String.Empty;
			
			// A registration signals the loading flow; an existing game account without a linked
			// id gets this session linked through Services.
			if(newAcc)
				LoadingEventManager.FacebookLoginDidFinishEvent ();
			else if(String.IsNullOrEmpty(User.idFB) || User.idFB == "0")
			{
				Services s = FindObjectOfType<Services>();
				s.VincularFB(userFBId, userFBName, userEmail);
			}
		}
	}
	
	public static void InviteFriends()
	{
		if (FB.IsInitialized) {
			Uri appLinkUrl = new Uri("https://fb.me/YOUR_APP_LINK_ID");
			Uri previewImageUrl = new Uri("https://cdn.example/invite_preview.png");
			
			FB.Mobile.AppInvite(appLinkUrl, previewImageUrl, InviteFriendsCallback);
		}
		
	}
	
	private static void InviteFriendsCallback(IAppInviteResult result)
	{
		
	}
	
	
	public static void SetFriendStatus(string id, int status)
	{
		// Every entry with a matching id is updated, not only the first.
		foreach(FacebookFriendData ffd in facebookFriendDataList)
		{
			if(ffd.id == id)
			{
				ffd.status = status;
			}
		}
	}
	
	public static void SetFriendDivision(string id, int division)
	{
		foreach(FacebookFriendData ffd in facebookFriendDataList)
		{
			if(ffd.id == id)
			{
				ffd.division = division;
			}
		}
	}
	
	public static FacebookFriendData GetFriendData(string id)
	{
		// Returns the first match, or null when no entry has the id.
		foreach(FacebookFriendData ffd in facebookFriendDataList)
		{
			if(ffd.id == id)
			{
				return ffd;
			}
		}
		return null;
	}
	
	public static void DebugAllFriends()
	{
		
	}
	
	public static bool IsLoggedIn()
	{
		return FB.IsInitialized && FB.IsLoggedIn;
	}
	
	public static bool IsInitialized()
	{
		return FB.IsInitialized;
	}
	
	public static void LogOut()
	{
		userFBId = String.Empty;
		// Set to null rather than the default image, so readers of userPicture must handle null
		// after logout.
		userPicture = null;
		if (FB.IsInitialized) {
			FB.LogOut();
		}
		
	}
	
	public static void LogoutAndGoHome()
	{
		if (FB.IsInitialized) {
			FB.LogOut();
		}
		
		Services s = FindObjectOfType<Services>();
		s.Logout();
	}
	
	public static void Init(InitDelegate onInitComplete)
	{
		FB.Init(onInitComplete);
	}
	
	public static void Activate()
	{
		if (FB.IsInitialized) {
			FB.ActivateApp();
		}
	}
}

public class FacebookFriendData
{
	public string id;
	public string name;
	public string img;
	public int status;
	public int division = 20;
	
	/// <summary>
	/// Without override this hides object.ToString and runs only through a FacebookFriendData
	/// reference.
	/// </summary>
	public string ToString()
	{
		return "#"+id+"# "+name+ " # "+division+ " # "+status;
	}
}

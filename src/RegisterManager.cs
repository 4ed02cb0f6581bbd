/*
 * Drives the sign-up screen, where a player registers either as a guest by typing a name or
 * through a Facebook login. Button handlers switch between three panels: the login buttons, the
 * guest form and the Facebook recovery panel. Facebook registration is split into two steps.
 * RegisterFB starts the login, and the work continues only when LoadingEventManager raises
 * FacebookLoginDidFinish. The same registration calls also run outside the "Register" scene, where
 * they link an account or rename the user instead of creating one, because the object survives
 * scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RegisterManager : MonoBehaviour {
	private Services service;
	private FacebookFacade fb;
	public GameObject loginButtonsParent;
	public GameObject guestParent;
	public GameObject recoverFacebookParent;
	public Button okButton;
	public TMPro.TMP_InputField inputUserName;
	/// <summary>
	/// Subscribes only while enabled, so a hidden or destroyed instance stops reacting to register
	/// and login results.
	/// </summary>
	private void OnEnable() {
		LoadingEventManager.RegisterDidFinish += OnRegisterDidFinish;
		LoadingEventManager.FacebookLoginDidFinish += OnFacebookLoginDidFinish;
	}
	private void OnDisable() {
		LoadingEventManager.RegisterDidFinish -= OnRegisterDidFinish;
		LoadingEventManager.FacebookLoginDidFinish -= OnFacebookLoginDidFinish;
	}
	// Use this for initialization
	void Start () {
		// Section swiping stays off until a Facebook login completes; OnFacebookLoginDidFinish
		// turns it back on.
		SectionManager.canSwipeSection = false;
		Debug.Log("Disabled swipe");
		inputUserName.characterLimit = 20;
		// A Services reference assigned in the Inspector is kept; the scene search runs only when
		// none was set.
		if (service == null) {
			service = FindObjectOfType<Services>();
		}
		fb = FindObjectOfType<FacebookFacade>();
		okButton.interactable = false;
	}
	/// <summary>
	/// Inside the "Register" scene a finished registration moves on to "Home". In any other scene
	/// it only hides this panel.
	/// </summary>
	private void OnRegisterDidFinish() {
		if (SceneManager.GetActiveScene().name == "Register") {
			EventManager.SceneLoadingStartedEvent();
			SceneManager.LoadScene("Home");
		}
		else {
			gameObject.SetActive(false);
		}
	}
	private void OnFacebookLoginDidFinish() {
		// Registration runs before swiping is re-enabled, so the user cannot leave the section
		// while the account calls are being sent.
		CompleteRegisterFB();
		SectionManager.canSwipeSection = true;
		Debug.Log("Enabled swipe");
	}
	/// <summary>
	/// Re-checks the OK button every frame, so a name set from code is caught as well. For example,
	/// "" disables the button and "a" enables it.
	/// </summary>
	void Update() {
		if (inputUserName != null && inputUserName.text.Length < 1) {
			okButton.interactable = false;
		}
		else {
			okButton.interactable = true;
		}
	}
	void Awake() {
		// Keeps this object alive across scene loads, so it can still receive RegisterDidFinish
		// after "Home" is loaded.
		DontDestroyOnLoad(gameObject);
	}
	public void CompleteRegisterFB() {
		// Only the "Register" scene creates a new user, with the Facebook name as the user name.
		// The Facebook link call below runs in every scene, including right after that
		// registration.
		if (SceneManager.GetActiveScene().name == "Register") {
			service.registerNewUser(FacebookFacade.userFBName, Config.GetLanguageISO(Application.systemLanguage.ToString()), FacebookFacade.userFBId, FacebookFacade.userFBName, FacebookFacade.userEmail);
		}
		service.VincularFB(FacebookFacade.userFBId, FacebookFacade.userFBName, FacebookFacade.userEmail);
	}
	public void RegisterFB() {
		// Returns at once; the result arrives later through FacebookLoginDidFinish.
		fb.DoLogin(true);
	}
	public void Back() {
		loginButtonsParent.SetActive(true);
		guestParent.SetActive(false);
		// The recovery panel is optional, and screens without one leave the field empty.
		if (recoverFacebookParent != null) {
			recoverFacebookParent.SetActive(false);
		}
	}
	public void GuestSection() {
		loginButtonsParent.SetActive(false);
		guestParent.SetActive(true);
	}
	public void FacebookInUseSection() {
		// Does nothing when no recovery panel is assigned, so the current panels stay visible.
		if (recoverFacebookParent != null) {
			loginButtonsParent.SetActive(false);
			guestParent.SetActive(false);
			recoverFacebookParent.SetActive(true);
		}
	}
	public void RegisterAsGuest() {
		// Called from a button, possibly before Start has looked up the service, so it resolves
		// the service itself.
		if(service == null) {
			service = FindObjectOfType<Services>();
		}
		if (SceneManagerHelper.ActiveSceneName == "Register") {
			// A guest has no Facebook id, name or email, so empty strings are passed in those
			// three places.
			service.registerNewUser(inputUserName.text, Config.GetLanguageISO(Application.systemLanguage.ToString()),string.Empty,string.Empty,string.Empty);
		}
		else {
			// Outside registration this only renames the current user.
			service.SetUserName(inputUserName.text);
		}
	}
	public void OnInputTextDidChange(string text) {
		if (inputUserName.text.Length < 1) {
			okButton.interactable = false;
		}
		else {
			okButton.interactable = true;
		}
	}
	public void RecoverFacebookAccount() {
		service.RecoverFacebookAccount(FacebookFacade.userFBId);
	}
	public void FacebookAccountRecovered() {
		// The popup's callback quits the app, so the user must restart it to load the recovered
		// account.
		UIOverlayManager.CreateInfoPopupWithAnimatedSpeaker("Account recovered","Your account has been recovered. Top Stars will close now, please start it again to recover your account.",ExitAppOnAccountRecovered);
	}
	public void ExitAppOnAccountRecovered() {
		Application.Quit();
	}
}

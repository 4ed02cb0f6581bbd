/*
 * Drives the top bar of the menu: coins, cash, name, level, experience text and bar, division
 * label and user photo. These are refreshed from the static User data at Start and on
 * UserInfoUpdated. Section changes swap the back button with the user info block and hide the
 * social button inside chat. It also opens the settings popup and a keeper popup that the next
 * click closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HeaderMenu : MonoBehaviour {

    /// <summary>
    /// Width in UI units of a full experience bar.
    /// </summary>
    private const float MaxSize = 406f;

    [Header("Components")]
    public GameObject homeBackButton;
    public GameObject userInfoHolder;
    public GameObject facebookButton;
    public GameObject socialButton;

    [Header("Texts")]
    public TextMeshProUGUI userExp;
    public TextMeshProUGUI divisionText;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI cash;
    public TextMeshProUGUI coins;
    public TextMeshProUGUI userName;

    public GameObject barraExp;
    public Image userPhoto;
    public SettingsPopUpManager settingsPopUp;
    public GameObject KeeperPopUp;
    bool PopUpKeeper;

    private bool canChangePhoto = false;

    void OnEnable () {
        HomeEventManager.FacebookPhoto += OnFacebookPhoto;
        EventManager.SectionLoaded += OnSectionLoaded;
        EventManager.UserInfoUpdated += OnUserInfoUpdated;
        EventManager.UserPhotoLoaded += SetUserImage;
        OnboardingEventManager.FBConnect += SetUserImage;
    }

    void OnDisable()
    {
        HomeEventManager.FacebookPhoto -= OnFacebookPhoto;
        EventManager.SectionLoaded -= OnSectionLoaded;
        EventManager.UserInfoUpdated -= OnUserInfoUpdated;
        EventManager.UserPhotoLoaded -= SetUserImage;
        OnboardingEventManager.FBConnect -= SetUserImage;
    }

    void Start() {
        SetUserImage();
        SetUserInfo();
        SetSizeExp();
    }

     void OnSectionLoaded(MenuSection section)
    {
        if(section is HomeSection)
        {
            homeBackButton.SetActive(false);
            userInfoHolder.SetActive(true);
        }
        else
        {
            homeBackButton.SetActive(true);
            userInfoHolder.SetActive(false);
        }

        if(section is ChatSection)
        {
            socialButton.SetActive(false);
        }
        else
        {
            socialButton.SetActive(true);
        }
    }

    /// <summary>
    /// The button stays visible unless the Facebook session is logged in and User.idFB is set.
    /// </summary>
    private void HideFacebookButton() {
        facebookButton.SetActive(!(FacebookFacade.IsLoggedIn() && !string.IsNullOrEmpty(User.idFB)));
    }

    void OnUserInfoUpdated() {
       SetUserInfo();
       SetSizeExp();
    }

	/// <summary>
	/// Only userExp is checked; the other text fields are written without their own null checks.
	/// </summary>
	void SetUserInfo(){
        if (this.gameObject != null && userExp != null)
        {
            coins.text = User.coins.ToString();
            cash.text = User.cash.ToString();

            if (User.name != null)
            {
                userName.text = User.name.ToUpper();
            }
            else
            {
                userName.text = string.Empty;
            }
			levelText.text = User.userLevel.ToString ();
			// A next-level value of zero or below shows "MAX " instead of a fraction.
			if (User.nextLevelExp > 0)
            {
				userExp.text = User.experience.ToString () + "/" + User.nextLevelExp.ToString ();

			} else {
				userExp.text = "MAX ";
			}

            // The division label is the localized "user_division" text, with "Division" as
            // fallback, followed by the number.
            divisionText.text = I18NDictionary.Get("info","user_division","Division") + " " + User.userDivision;
        }
    }

    void OnFacebookPhoto(bool b)
    {
        canChangePhoto = b;
    }

    /// <summary>
    /// The first call while canChangePhoto is false only arms the flag. Start calls this with the
    /// flag false, so the photo is applied from the next UserPhotoLoaded or FBConnect, and
    /// FacebookPhoto(false) arms the skip again.
    /// </summary>
    void SetUserImage()
    {
        if (!canChangePhoto)
        {
            canChangePhoto = true;
            return;
        }

        userPhoto.sprite = FacebookFacade.userPicture;
        userName.text = User.name;
        HideFacebookButton();
    }


    public void FacebookConnect()
    {
        FindObjectOfType<FacebookFacade>().DoLogin(false);
    }

    /// <summary>
    /// Bar width is experience times 406 divided by nextLevelExp, so 50 of 100 gives 203. Zero
    /// experience or a zero next-level value gives 0.
    /// </summary>
    void SetSizeExp()
    {
        Vector2 a = barraExp.GetComponent<RectTransform>().sizeDelta;
        if (User.experience == 0)
        {
            a.x = 0f;

            barraExp.GetComponent<RectTransform>().sizeDelta = a;
        }
        else
        {
            float b = 0;
            if (User.nextLevelExp != 0)
            {
                b = (User.experience * HeaderMenu.MaxSize) / User.nextLevelExp;
            }
            a.x = b;
            barraExp.GetComponent<RectTransform>().sizeDelta = a;
        }
    }

    public void showSettingsPopUp()
    {
        // Swiping between sections is switched off here, and this method does not switch it back
        // on.
        SectionManager.canSwipeSection = false;
        Debug.Log("Disabled swipe");
        HomeEventManager.PopupEvent();
        settingsPopUp.popUpSettings.SetActive(true);
        settingsPopUp.Init();
        
    }

    /// <summary>
    /// Any primary mouse button press after ShowKeeperPopUp hides the keeper popup once.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && PopUpKeeper == true)
        {
            KeeperPopUp.GetComponent<Animator>().SetBool("ShowPopUp", false);
            PopUpKeeper = false;
        }
    }

    public void ShowKeeperPopUp()
    {
        KeeperPopUp.GetComponent<Animator>().SetBool("ShowPopUp", true);
        PopUpKeeper = true;
        HomeEventManager.PopupEvent();
    }

    public void GoToBuyCash()
    {
        EventManager.BuyCashEvent();
    }

}

/*
 * User-side chat panel built on Chat. ShowReplyUser sends a chat option to the rival through
 * NetworkManager and shows it locally at the user offsets, behind an antispam gate. The first
 * message of the match is also reported to analytics, once. Name, level and photo come from User
 * and FacebookFacade, and the photo is refreshed on the photo-loaded and versus-animation events.
 * On game end the panel moves under the overlay parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserChat : Chat {
    public NetworkManager netManager;

	// Valores optimos encontrados
	private const float r_emoji_posY  = 71.10f;
    private const float r_text_posY    = 54.45f;

	private const float antispam_timer = 4.0f;
	private float antiSpam;
	private bool logged;
	public GameObject overlayParent;
	public Transform newTransform;
    
    private void OnEnable() 
    {
        EventManager.UserPhotoLoaded += new EventManager.UserInfoUpdatedHandler(SetUserImage);
        GameEventManager.VersusAnimStarted += new GameEventManager.VersusEventHandler(SetUserImage);
        GameEventManager.GameEnd += new GameEventManager.GameEndEventHandler(OnEndGame);
    }
    
    private void OnDisable() 
    {
        EventManager.UserPhotoLoaded -= new EventManager.UserInfoUpdatedHandler(SetUserImage);
        GameEventManager.VersusAnimStarted -= new GameEventManager.VersusEventHandler(SetUserImage);
        GameEventManager.GameEnd -= new GameEventManager.GameEndEventHandler(OnEndGame);
    }
    
    private void OnEndGame() {
	    if (overlayParent != null) {
			transform.SetParent(overlayParent.transform, false);
            transform.position = newTransform.position;
            transform.localScale = newTransform.localScale;
		}
    }

    void Awake() {
        if (!string.IsNullOrEmpty(User.name)) {
            userName.text = User.name.ToUpper();
        }
        if (userLevel != null) {
            // The whole label, level number included, is upper-cased.
            userLevel.text = (I18NDictionary.Get("info", "user_level", "Level") + " " + User.userLevel).ToUpper();
        }
        SetUserImage();
    }

    void Start() {
        netManager = FindObjectOfType<NetworkManager>();
        SetUserImage();
    }

    public void ShowReplyUser(int op) {
        // A message goes out only when t + antiSpam is earlier than the current time. After each
        // send antiSpam becomes 4 s.
        if (t + antiSpam < Time.time) {
			if (!logged) {
				string messageId = op.ToString();
				AnalyticGameEventManager.FirstMessageMatchEvent(messageId);
				logged = true;
			}
            netManager.SendChatMessage(op);
            ShowReply(op, r_emoji_posY, r_text_posY);
            antiSpam = antispam_timer;
		}
    }
    
    private void SetUserImage() {
        facebookPhoto.sprite = FacebookFacade.userPicture;
    }

    public void SetUserName(string name) {
        userName.text = name;
    }
}

/*
 * Rival-side chat panel built on Chat. It shows the rival's chat replies at the rival offsets
 * unless the user has silenced them. It keeps the rival photo in sync with the photo-loaded event
 * and fills the name and level labels from NetworkManager and RemotePlayer. Awake publishes the
 * component as the static instance. On game end it resets the shared rival picture to the default
 * and moves itself under the overlay parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RivalChat : Chat {
    // Valores optimos encontrados
    private const float r_emoji_posY    = -37.15f;
    private const float r_text_posY     = -20.55f;

    public Text silenceText;
    private bool silence;
	public GameObject overlayParent;
	public Transform newTransform;
    public static RivalChat instance;
    
    private void OnEnable() {
        EventManager.RivalPhotoLoaded += new EventManager.UserInfoUpdatedHandler(SetRivalImage);
        GameEventManager.GameEnd += new GameEventManager.GameEndEventHandler(OnEndGame);
    }
    
    private void OnDisable() {
        EventManager.RivalPhotoLoaded -= new EventManager.UserInfoUpdatedHandler(SetRivalImage);
        GameEventManager.GameEnd -= new GameEventManager.GameEndEventHandler(OnEndGame);
    }

    public void ShowReplyRival(int op) {
        if (!silence) {
            ShowReply(op, r_emoji_posY, r_text_posY);
        }
    }
    
    private void OnEndGame() {
        FacebookFacade ffacade = FindObjectOfType<FacebookFacade>();
        if (ffacade != null) {
            FacebookFacade.rivalPicture = ffacade.defaultImage;
        }
		if (overlayParent != null) {
			// Reparents without keeping the world position, then copies newTransform's world
			// position and local scale, so the panel lands where that marker sits.
			transform.SetParent(overlayParent.transform, false);
            transform.position = newTransform.position;
            transform.localScale = newTransform.localScale;
		}
    }

    void Awake() {
        instance = this;
        SetRivalImage();
    }

    void Start()
    {
        Init();
    }

    public void Init()
    {
        SetRivalImage();
		NetworkManager netManager = FindObjectOfType <NetworkManager>();
		// A rival name that is present is upper-cased; a null name is written through unchanged.
		if (netManager.GetRivalName () != null) {
			userName.text = netManager.GetRivalName ().ToUpper();
		} else {
			userName.text = netManager.GetRivalName ();
		}
        if (userLevel != null) {
            userLevel.text=I18NDictionary.Get("info", "user_level", "Level").ToUpper() + " " + RemotePlayer.lvl.ToString();
        }
    }

    public void SilenceMode() {
        if (silence) {
            silence = false;
            silenceText.text = "Silenciar";
        } else {
            silence = true;
            silenceText.text = "No Silenciar";
        }
        ShowChat(chatButton);
        chatButton.GetComponent<ChatAnimationController>().OnAnimationBocadilloStart();
    }

    public void CloseReplyRival() {
        if (chatReply.activeSelf) {
            chatReply.GetComponent<ChatAnimationController>().PlayAnimation();
        }
    }

    private void SetRivalImage() {
        // The photo is left as it is in the Tutorial scene or when no photo Image is assigned.
        if (facebookPhoto != null && SceneManagerHelper.ActiveSceneName != "Tutorial") {
          facebookPhoto.sprite = FacebookFacade.rivalPicture;
        }
    }
}

/*
 * Shows a shared match replay in the clan chat. Init records the message, then fills the card in
 * this order: sender name, profile image request, elapsed time, both sides' players and clubs with
 * the view count, and the division label and picture. ViewReplay hands the replay ID to the
 * ClubServices found in the scene. UpdateTimer is an override, so it can be called again later to
 * refresh the time label.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class ChatReplayScript : ChatElementScript {

    public Image profileImage;
    public Text userName;
    public Text localName;
    public Text visitorName;
    public Text localClub;
    public Text visitorClub;
    public Text viewsText;
    public Text divisionText;
    public Image divisionImage;

    private ClanReplayMessage message;

    public void Init(ClanReplayMessage message)
    {
        this.message = message;

        this.chatID = message.messageId;
        this.messageType = ChatMessageType.ReplayMessage;

        this.userName.text = message.userName.ToUpper();

        this.UpdateProfileImage();
        this.UpdateTimer();
        UpdateVSData();
        UpdateDivisionImage();
    }

    /// <summary>
    /// Uses FindObjectOfType, so a ClubServices instance must exist in the scene when this is
    /// called.
    /// </summary>
    public void ViewReplay() {
        ClubServices cs = FindObjectOfType<ClubServices>();
        cs.ViewReplay(message.idReplay);
    }

    public void UpdateVSData() {
        localName.text = message.localName;
        visitorName.text = message.visitorName;
        localClub.text = message.localClub;
        visitorClub.text = message.visitorClub;
        viewsText.text = message.views.ToString() + " " + I18NDictionary.Get("chat", "views", "visitas");
        // The division number picks both the localized label key, e.g. stadium_3, and the sprite
        // that UpdateDivisionImage loads.
        divisionText.text = I18NDictionary.Get("stadium", "stadium_" + message.division, string.Empty);
    }

    public void UpdateDivisionImage() {
        // Loads from a Resources path such as StadiumChatImages/Replay_Division3; Resources.Load
        // returns null when no sprite is there.
        divisionImage.sprite = Resources.Load<Sprite>("StadiumChatImages/Replay_Division" + message.division);
    }

    public override void UpdateTimer()
    {
        // Elapsed seconds since the message time. Only hours and minutes are shown, so 59 seconds
        // prints as < 1 min and 3 h 10 min 5 s as 3h 10min.
        int difference = (int)System.DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds - message.time;
        TimeSpan spanTime = TimeSpan.FromSeconds(difference);

        string timeString = string.Empty;
        if (spanTime.Hours > 0) {
            timeString += spanTime.Hours + "h ";
        }
        if (spanTime.Minutes > 0) {
            timeString += spanTime.Minutes + I18NDictionary.Get("chat", "time_minute", "min");
        }
        if (spanTime.Hours <= 0 && spanTime.Minutes <= 0) {
            timeString = "< 1 " + I18NDictionary.Get("chat", "time_minute", "min");
        }

        if (time.text != null) {
            time.text = timeString;
        }
    }

    protected void UpdateProfileImage()
    {
        // An empty or "0" ID keeps whatever sprite the prefab already has.
        if (!string.IsNullOrEmpty(message.userFBID) && message.userFBID != "0")
        {
            RemoteImageRepository.GetRemoteImageFromFacebookID(message.userFBID, this.ProfileImageCallback);
        }
    }

    protected void ProfileImageCallback(Sprite sp)
    {
        try
        {
            if (this != null && this.gameObject != null)
            {
                if (sp != null)
                {
                    this.profileImage.sprite = sp;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Error setting profile image: " + e.ToString());
        }
    }
}

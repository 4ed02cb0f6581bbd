/*
 * Shows a plain text message in the clan chat. Init fills in the name and content, updates the
 * time label and requests the sender's image. UpdateTimer can be called again later to refresh the
 * elapsed time.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class ChatTextScript : ChatElementScript {

    public Image profileImage;
    public Text userName;
    public Text content;

    public ClanTextMessage message;

    public void Init(ClanTextMessage message)
    {
        this.message = message;

        this.chatID = message.messageId;
        this.messageType = ChatMessageType.Text;

        this.userName.text = message.userName;
        this.content.text = message.GetMessage();
        // A localized placeholder that UpdateTimer replaces straight away; UpdateTimer writes the
        // fixed strings "min " and "< 1 min".
        time.text = "< 1 " + I18NDictionary.Get("chat","time_minute","min");

        this.UpdateTimer();
        this.UpdateProfileImage();
    }

    public override void UpdateTimer()
    {
        // Elapsed seconds since message.time; e.g. 125 gives "2min " and 30 gives "< 1 min".
        int difference = (int)System.DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalSeconds - message.time;
        TimeSpan spanTime = TimeSpan.FromSeconds(difference);

        string timeString = string.Empty;
        if (spanTime.Hours > 0) {
            timeString += spanTime.Hours + "h ";
        }
        if (spanTime.Minutes > 0) {
            timeString += spanTime.Minutes + "min ";
        }
        if (spanTime.Hours <= 0 && spanTime.Minutes <= 0) {
            timeString = "< 1 min";
        }

        if (time.text != null) {
            time.text = timeString;
        }
    }

    protected void UpdateProfileImage()
    {
        if (!string.IsNullOrEmpty(message.userFBID) && message.userFBID != "0")
        {
            RemoteImageRepository.GetRemoteImageFromFacebookID(message.userFBID, this.ProfileImageCallback);
        }
    }

    protected void ProfileImageCallback(Sprite sp)
    {
        try
        {
            // Skips setting the sprite when the element was destroyed before the image callback
            // ran.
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

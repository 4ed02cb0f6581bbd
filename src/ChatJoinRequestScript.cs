/*
 * Shows one pending clan join request in the chat, with the requester's name, picture and elapsed
 * time, and lets the viewer accept or reject it. Init must run first, because every other method
 * reads the stored message.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ChatJoinRequestScript : ChatElementScript
{
    public Image profileImage;
    public Text userName;

    ClanJoinRequest message;
	
    public void Init(ClanJoinRequest message)
    {
        this.message = message;
        chatID = message.messageId;
        messageType = ChatMessageType.JoinRequest;
        userName.text = message.userName.ToUpper();
        // Shows the local picture at once as a placeholder until the remote picture arrives.
        profileImage.sprite= FacebookFacade.userPicture;



        UpdateProfileImage();

        UpdateTimer();
    }

    public void AcceptRequest()
    {
        // ClubServices is looked up in the scene on each click rather than cached.
        ClubServices cs = FindObjectOfType<ClubServices>();
        cs.AcceptRequest(message.userID, message.messageId);
    }

    public void RejectRequest()
    {
        ClubServices cs = FindObjectOfType<ClubServices>();
        cs.RejectRequest(message.userID, message.messageId);
    }

    public override void UpdateTimer()
    {
        // Elapsed seconds are Unix-epoch now minus message.time. For 3725 seconds, Hours is 1 and
        // Minutes is 2, giving "1h 2min". Hours excludes whole days, so 90000 seconds shows "1h ".
        // A future timestamp yields negative parts and falls to "< 1 min".
        TimeSpan ts = TimeSpan.FromSeconds((int)((TimeSpan)(DateTime.UtcNow - new DateTime(1970, 1, 1))).TotalSeconds - message.time);

        string sDiff = string.Empty;
        if (ts.Hours > 0)
        {
            sDiff = sDiff + ts.Hours + "h ";
        }

        if (ts.Minutes > 0)
        {
            sDiff = sDiff + ts.Minutes + I18NDictionary.Get("chat", "time_minute", "min");
        }

        if (ts.Hours <= 0 && ts.Minutes <= 0)
        {
            sDiff = "< 1 " + I18NDictionary.Get("chat", "time_minute", "min");
        }

        if (time.text != null)
            time.text = sDiff;
    }

    protected void UpdateProfileImage()
    {
        // A remote fetch is attempted only for a non-empty ID other than "0". Otherwise the
        // placeholder stays.
        if (!String.IsNullOrEmpty(message.userFBID) && message.userFBID != "0")
        {
            RemoteImageRepository.GetRemoteImageFromFacebookID(message.userFBID, ProfileImageCallback);
        }
    }

    protected void ProfileImageCallback(Sprite sp)
    {
        try
        {
            // The callback can arrive after this chat row is destroyed. Unity's overloaded null
            // check on this and gameObject catches that case.
            if (this != null && gameObject != null && sp != null)
                profileImage.sprite = sp;
        }
        catch (Exception e)
        {
            Debug.Log("Error setting profile image: " + e);
        }
    }
}

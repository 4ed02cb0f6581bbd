/*
 * Shows a friendly-match request in the clan chat. Init stores the message, fills in the sender's
 * name and picture, and draws the first timer. Each later UpdateTimer call refreshes the
 * elapsed-time labels. When the viewer is the sender, UpdateTimer also copies the countdown to the
 * chat manager's cancel button. Once the wait passes Config.maxFriendlyMatchWaitTime, it deletes
 * the match, leaves the Photon room and hides that button. PlayMatch lets another member join the
 * sender's private game by user ID.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using System;
using TMPro;

public class ChatMatchScript : ChatElementScript {

    public Image profileImage;
    public Text userName;
    public TextMeshProUGUI timerBig;
    public TextMeshProUGUI stars;

    private ClanMatchMessage message;

    /// <summary>
    /// Set after the expiry step runs, so later timer ticks don't repeat the delete, the room leave
    /// and the button hide.
    /// </summary>
    protected bool leftRoom;

    public void Init(ClanMatchMessage message)
    {
        this.message = message;

        this.chatID = message.messageId;
        this.messageType = ChatMessageType.MatchRequest;

        this.userName.text = message.userName.ToUpper();
        // The current user's picture is shown first; UpdateProfileImage may replace it when the
        // sender's image arrives.
        this.profileImage.sprite = FacebookFacade.userPicture;
        this.UpdateProfileImage();

        this.UpdateTimer();
    }

    public void PlayMatch() {
        HomeManager hm = FindObjectOfType<HomeManager>();
        hm.JoinPrivateGame(message.userID);
    }

    public void CancelMatch() {
        ChatManager.instance.CancelFriendlyMatch();
    }

    public override void UpdateTimer()
    {
        // Seconds elapsed since message.time, read as Unix seconds; e.g. 3725 gives 1h 2min in the
        // time label and 02:05 on timerBig.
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
        // Only minutes and seconds go into this label, so whole hours are left out.
        timerBig.text = spanTime.Minutes.ToString("D2") + ":" + spanTime.Seconds.ToString("D2");

        if (message.userID == User.id) {
            ChatManager.instance.cancelMatchTimer.text = timerBig.text;

            if (difference > Config.maxFriendlyMatchWaitTime && !leftRoom) {
                ClubServices cs = FindObjectOfType<ClubServices>();
                if (cs != null) {
                    cs.DeleteMatch(User.id);
                }
                PhotonNetwork.LeaveRoom();
                leftRoom = true;
                ChatManager.instance.SetCancelMatchButtonActive(false);
            }
        }
    }

    protected void UpdateProfileImage()
    {
        // Skips the lookup when the ID is empty or "0", which leaves the placeholder sprite in
        // place.
        if (!string.IsNullOrEmpty(message.userFBID) && message.userFBID != "0")
        {
            RemoteImageRepository.GetRemoteImageFromFacebookID(message.userFBID, this.ProfileImageCallback);
        }
    }

    protected void ProfileImageCallback(Sprite sp)
    {
        try
        {
            // Unity's overloaded null check skips elements destroyed before the asynchronous image
            // arrived.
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

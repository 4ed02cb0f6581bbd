/*
 * Shows a clan member's card request in chat: the requester's name and photo, the requested card
 * through a LineupCard, copies owned against copies needed, and donations received against the
 * maximum. Init must run first, because UpdateWithCardData, DonateCard and UpdateTimer all read
 * the stored ClanCardRequest.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SimpleJSON;

public class ChatCardScript : ChatElementScript {
    private ClanCardRequest message;
    public Image profileImage;
    public Text userName;
    public GameObject card;
    public CardData cardData;
    public Text haveCards;
	public Text maxHaveCards;
    public Image levelBarImage;
    public TextMeshProUGUI levelBarValue;
    public Button donateButton;

    public void UpdateWithCardData(CardData cd){
        cardData = cd;
        haveCards.text = cd.repeatedCount.ToString ();
        maxHaveCards.text = cd.repeatedNeededNextLevel.ToString();
        // The float casts avoid integer division: 2 received of 5 gives 0.4 rather than 0.
        levelBarImage.fillAmount = (float)message.receivedAmount / (float)message.maxAmount;
        levelBarValue.text = message.receivedAmount+" / "+message.maxAmount;
        LineupCard lc = card.GetComponent<LineupCard>();
        // Cards that are not players are drawn with the magic layout.
        if (!cd.isPlayer) {
            lc.InitMagicCard (cd);
        } else {
            lc.InitCard (cd);
        }
    }

    public void Init (ClanCardRequest message, CardData cd) {
        this.message = message;
        chatID = message.messageId;
        messageType = ChatMessageType.Request;

        this.cardData = cd;

        userName.text = message.userName.ToUpper ();
        // Placeholder age until UpdateTimer below computes the real one.
        time.text = "< 1 "+I18NDictionary.Get("chat", "time_minute", "min");
        LineupCard lc = card.GetComponent<LineupCard>();
        if (!cd.isPlayer) {
            lc.InitMagicCard (cd);
        } else {
            lc.InitCard (cd);
        }
        haveCards.text = cd.repeatedCount.ToString ();
        maxHaveCards.text = cd.repeatedNeededNextLevel.ToString();
        levelBarImage.fillAmount = (float)message.receivedAmount / (float)message.maxAmount;
        levelBarValue.text = message.receivedAmount+" / "+message.maxAmount;

        UpdateTimer ();
        donateButton.interactable = message.canDonate;
        UpdateProfileImage ();
    }

    public void DonateCard () {
        ChatEventManager.DonateCardEvent(cardData, message.userID);
        // Re-reads repeatedCount from the shared CardData after the event, so changes a handler
        // makes to it during the call show up.
        refreshContent();
    }

    private void refreshContent () {
        haveCards.text = cardData.repeatedCount.ToString ();
    }

    public override void UpdateTimer () {
        // Elapsed seconds since message.time, which is subtracted from the current seconds since
        // the Unix epoch in UTC.
        int t = (int)(System.DateTime.UtcNow - new System.DateTime (1970, 1, 1)).TotalSeconds - message.time;
        TimeSpan time = TimeSpan.FromSeconds (t);
        string format = string.Empty;
        // Only the Hours and Minutes components are used, so whole days drop out; 3725 s gives "1h
        // 2min", and 90000 s (one day plus one hour) gives "1h ".
        if (time.Hours > 0) {
            format = format + time.Hours + "h ";

        }
        if (time.Minutes > 0) {
            format = format + time.Minutes + I18NDictionary.Get("chat", "time_minute", "min");
        }

        // Under a minute, for example 45 s, shows "< 1 min" instead of an empty string.
        if(time.Hours <= 0 && time.Minutes <= 0){
            format = "< 1 "+I18NDictionary.Get("chat", "time_minute", "min");
        }

        // this.time is the inherited label; the local named time is the TimeSpan.
        if(this.time.text != null){
            this.time.text = format;
        }
    }

    protected void UpdateProfileImage () {
        // An empty ID or "0" means no Facebook profile, so no request is made.
        if (!string.IsNullOrEmpty (message.userFBID) && message.userFBID!="0") {
            RemoteImageRepository.GetRemoteImageFromFacebookID (message.userFBID, ProfileImageCallback);
        }
    }

    protected void ProfileImageCallback (Sprite sp) {
        try {
            // The callback may arrive after the object is destroyed; Unity's overloaded null check
            // on this catches that case.
            if (this != null && gameObject != null && sp != null) {
                profileImage.sprite = sp;
            }
        } catch (Exception ex) {
            Debug.Log ("Error setting profile image: " + ex.ToString ());
        }
    }

    public void ShowInfo () {
        ChatEventManager.ShowInfoEvent(gameObject, cardData);
    }
}

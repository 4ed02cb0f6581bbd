/*
 * Sends club actions to the "Club" service through GetService, each posting a WWWForm and naming a
 * matching ...CB method that handles the returned JSONNode. The callbacks update static managers,
 * PlayerPrefs and scene objects. Most callbacks act only when the reply's status is 0; in
 * GetMessagesCB, status 711 removes the player from their club. Joining and the joined check share
 * one sequence: set the cached clan, empty both message stores, reload messages, close the info
 * popup, reset the chat UI, then store clan_id. Two fields carry state from a request to its
 * callback: lastRequestMessageId for join decisions and isRequestInProgress for message polling.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class ClubServices : Services {

    /// <summary>
    /// Message id of the most recent accepted or rejected join request. AcceptRequestCB and
    /// RejectRequestCB both delete this id, so with two decisions in flight both callbacks remove
    /// the message of the later one.
    /// </summary>
    private int lastRequestMessageId;
    /// <summary>
    /// True while a getMessages request is pending. GetMessages skips new polls until GetMessagesCB
    /// sets it back to false.
    /// </summary>
    private bool isRequestInProgress;

    /// <summary>
    /// Runs before Start on this component: gives it an empty observer table and makes it the
    /// instance.
    /// </summary>
    private void Awake() {
        observer = new Dictionary<Services.Events, List<Services.ActionConditional>>();
        instance = this;
    }

    #region Donate Card
    /// <summary>
    /// idUser is posted as id_member and the CardType as its integer enum value.
    /// </summary>
    public void DonateCard(int idCard, int idUser, CardType type) {

        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "donateCard";

        form.AddField("id_card", idCard);
        form.AddField("id_member", idUser);
        form.AddField("card_type", (int) type);

        GetService(className, methodName, form, DonateCardCB);
    }

    public void DonateCardCB(SimpleJSON.JSONNode response) {
        // All updates run only on status 0; any other status leaves the header, collection and
        // chat untouched.
        if (response["status"].AsInt == 0) {
            User.UpdateHeaderData(response["Club"]["userHeader"]);

            CollectionManager collectionManager = FindObjectOfType<CollectionManager>();
            int cash;
            int experience = 0;

            // TryParse leaves 0 when a field is missing or not numeric, so the donation event can
            // report 0 cash or experience.
            int.TryParse((string) response["Club"]["cash"], out cash);
            int.TryParse((string) response["Club"]["experience"], out experience);
            CardData card = collectionManager.UpdateCard(response["Club"]["card"]);

            ShopEventManager.CardDonatedEvent(card, cash, experience);
            // The badge manager gets the newest timestamp only after the donation message is
            // added, so the timestamp includes that message.
            ClanChatManager.AddMessage(ClanMessageFactory.BuildChatMessage(response["Club"]["request"]));
            ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
        }
    }
    #endregion

    #region Create Club
    /// <summary>
    /// isOpen and numStars go as plain integers under is_open and stars.
    /// </summary>
    public void CreateClub(string name, string desc, int isOpen, int numStars) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "createClub";

        form.AddField("name", name);
        form.AddField("desc", desc);
        form.AddField("is_open", isOpen);
        form.AddField("stars", numStars);

        GetService(className, methodName, form, CreateClubCB);
    }

    public void CreateClubCB(SimpleJSON.JSONNode response) {
        // Requires both status 0 and a club id in the reply; if either is missing nothing changes.
        if (response["status"].AsInt == 0 && response["Club"]["club"]["id"] != null) {

            ClubConnectionManager.clanData = new ClanData(response["Club"]["club"]);
            if (ClubConnectionManager.clanData == null) return;
            HomeEventManager.ClubJoinedEvent();

            // The id is parsed with int.Parse, which throws on a non-integer value; it persists in
            // PlayerPrefs as clan_id.
            PlayerPrefs.SetInt("clan_id", int.Parse((string)response["Club"]["club"]["id"]));
            User.UpdateHeaderData(response["Club"]["userHeader"]);
            EventManager.UserInfoUpdatedEvent();
            // Both the chat store and the clan chat store are emptied before the chat UI is reset,
            // so no messages from an earlier club remain. Unlike JoinClubCB, this path does not
            // reload messages from the reply.
            ChatManager.instance.DeleteAllMessages();
            ClanChatManager.DeleteAllMessages();
            ClanInfoPopUp clanInfoPopUp = FindObjectOfType<ClanInfoPopUp>();
            if (clanInfoPopUp != null) {
                clanInfoPopUp.ClosePopUp();
            }
            ChatManager chatManager = FindObjectOfType<ChatManager>();
            if (chatManager != null) {
                chatManager.SetInitialStatus();
                chatManager.OpenChatSection();
            }

            ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
        }
    }
    #endregion

    #region Search Club
    public void SearchClub(string name) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "searchClub";

        form.AddField("name", name);

        GetService(className, methodName, form, SearchClubCB);
    }

    /// <summary>
    /// Hands the Club node to the search screen whatever the status; with no ClanSearchManager in
    /// the scene the results are dropped.
    /// </summary>
    public void SearchClubCB(SimpleJSON.JSONNode response) {
        ClanSearchManager clanSearchManager = FindObjectOfType<ClanSearchManager>();
        if (clanSearchManager != null) {
            clanSearchManager.Init(response["Club"]);
        }
    }
    #endregion

    #region Leave Club
    public void LeaveClub(int id) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "leaveClub";

        form.AddField("id_club", id);

        GetService(className, methodName, form, LeaveClubCB);
    }

    public void LeaveClubCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            // Leaving clears the cached clan and stores clan_id 0, the same value GetMessagesCB
            // writes after a kick and tests for.
            ClubConnectionManager.clanData = null;
            PlayerPrefs.SetInt("clan_id", 0);
            ChatManager chatManager = FindObjectOfType<ChatManager>();
            if (chatManager != null) {
                chatManager.SetInitialStatus();
            }
            ClanInfoPopUp clanInfoPopUp = FindObjectOfType<ClanInfoPopUp>();
            if (clanInfoPopUp != null) {
                clanInfoPopUp.ClosePopUp();
            }
        }
    }
    #endregion

    #region Kick member
    public void KickMember(int id_member) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "kickMember";

        form.AddField("id_user", id_member);

        GetService(className, methodName, form, KickMemberCB);
    }

    public void KickMemberCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            ChatManager chatManager = FindObjectOfType<ChatManager>();
            if (chatManager != null) {
                // The info popup is rebuilt from clubInfo first. If the reply also carries a club
                // id, the cached clan and its messages are reloaded before the chat is reset.
                chatManager.CreateClubInfoPopUp(response["Club"]["clubInfo"]);

                if (response["Club"]["club"]["id"] != null) {
                    ClubConnectionManager.clanData = new ClanData(response["Club"]["club"]);
                    if (ClubConnectionManager.clanData == null) return;
                    ClubConnectionManager clubConnectionManager = FindObjectOfType<ClubConnectionManager>();
                    if (clubConnectionManager != null) {
                        clubConnectionManager.OnGetMessages(response["Club"]["club"]["messages"]);
                    }
                    chatManager.SetInitialStatus();
                }
            }
            else {
                Debug.Log("ChatManager not found");
            }
        }
    }
    #endregion

    #region Request Card
    /// <summary>
    /// Only the card id and type are posted; the requesting member is not part of the form.
    /// </summary>
    public void RequestCard(int id_card, CardType type) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "requestCard";

        form.AddField("id_card", id_card);
        form.AddField("card_type", (int) type);

        GetService(className, methodName, form, RequestCardCB);
    }

    public void RequestCardCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            ClanChatManager.AddMessage(ClanMessageFactory.BuildChatMessage(response["Club"]["messages"]));
            // update the donation timer and cool down
            int donation_timer = 0;
            // Value gives the node's text; TryParse falls back to 0 when it is missing or not
            // numeric.
            int.TryParse(response["Club"]["donation_timer"].Value, out donation_timer);

            // clanData is dereferenced without a check, so it must be set here. The timer is
            // stored as a length plus a realtimeSinceStartup start point, which keeps counting
            // regardless of Time.timeScale.
            ClubConnectionManager.clanData.donationTimer = donation_timer;
            ClubConnectionManager.clanData.donationTimerStartedAt = Time.realtimeSinceStartup;

            // Runs after the timer fields are set, so the request button reads the new cooldown;
            // the event timer keeps its own start.
            ChatManager.instance.UpdateEventTimer();
            ChatManager.instance.SetCardRequestButtonState();

            // Runs after the request message is added, so the timestamp includes it.
            ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
        }
    }
    #endregion

    #region Accept Request
    /// <summary>
    /// The message id is kept in a field because AcceptRequestCB receives only the response; only
    /// id_user is posted.
    /// </summary>
    public void AcceptRequest(int id_user, int id_message) {
        lastRequestMessageId = id_message;

        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "acceptMember";

        form.AddField("id_user", id_user);

        GetService(className, methodName, form, AcceptRequestCB);
    }

    public void AcceptRequestCB(SimpleJSON.JSONNode response) {
        // Removes the join request message whatever the reply's status.
        ChatManager.instance.DeleteMessage(ChatMessageType.JoinRequest, lastRequestMessageId);
    }
    #endregion

    #region Reject Request
    public void RejectRequest(int id_user, int id_message) {
        // Shares lastRequestMessageId with AcceptRequest, so the later of the two calls sets the
        // id both callbacks delete.
        lastRequestMessageId = id_message;

        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "rejectMember";

        form.AddField("id_user", id_user);

        GetService(className, methodName, form, RejectRequestCB);
    }

    public void RejectRequestCB(SimpleJSON.JSONNode response) {
        // Like AcceptRequestCB, deletes regardless of the reply's status.
        ChatManager.instance.DeleteMessage(ChatMessageType.JoinRequest, lastRequestMessageId);
    }
    #endregion

    #region GetClanInfo

    public void GetClanInfo(int id) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "getClubInfo";
        form.AddField("id_club", id);

        GetService(className, methodName, form, GetClanInfoCB);
    }

    public void GetClanInfoCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            ChatManager chatManager = FindObjectOfType<ChatManager>();
            if (chatManager != null) {

                // Passes the whole Club node, whereas KickMemberCB passes only Club.clubInfo to
                // the same popup builder.
                chatManager.CreateClubInfoPopUp(response["Club"]);
            }
            else {
                Debug.Log("ChatManager not found");
            }
        }
    }
    #endregion 
    #region Get Club Box Info

    /// <summary>
    /// No fields are added to the form.
    /// </summary>
    public void GetClanBoxInfo() {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "getClanBoxInfo";


        GetService(className, methodName, form, GetClanBoxInfoCB);
    }

    public void GetClanBoxInfoCB(SimpleJSON.JSONNode response) {
        response = JSONNode.Parse(@"{
  ""Club"": {
    ""members"": [
      {
        ""name"": ""Demo One"",
        ""userID"": ""123"",
        ""goals"": ""200"",
        ""position"": 1,
        ""is_captain"": false
      },
      {
        ""name"": ""Demo Two"",
        ""userID"": ""123"",
        ""goals"": ""156"",
        ""position"": 2,
        ""is_captain"": false
      },
      {
        ""name"": ""Demo Three"",
        ""userID"": ""123"",
        ""goals"": ""100"",
        ""position"": 3,
        ""is_captain"": false
      }
    ],
    ""current_goals"": 13,
    ""needed_goals"": 30,
    ""current_level"": 3,
    ""current_cards"": 3,
    ""current_coins"": 3,
    ""next_cards"": 3,
    ""next_coins"": 3,
    ""max_level"": 10,
    ""status"": 1,
    ""timer"": 3400,
    ""club_total_goals"": 132
  }
}");
        // The box popup is built only when a ChatManager is in the scene.
        ChatManager chatManager = FindObjectOfType<ChatManager>();
        if (chatManager != null) {
            chatManager.CreateClubBoxPopUp(response["Club"]);
        }
    }
    #endregion

    #region Get Club Event Info

    public void GetClanEventInfo(int idEvent) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "getEventInfo";
        form.AddField("id_event", idEvent);

        GetService(className, methodName, form, GetClanEventInfoCB);
    }

    /// <summary>
    /// No status check: the event popup is built from whatever Club node arrives.
    /// </summary>
    public void GetClanEventInfoCB(SimpleJSON.JSONNode response) {
        ChatManager chatManager = FindObjectOfType<ChatManager>();
        if (chatManager != null) {

            chatManager.CreateClubEventPopUp(response["Club"]);
        }
    }
    #endregion

    #region Join Club    
    public void JoinClub(int id_club) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "joinClub";

        form.AddField("id_club", id_club);

        GetService(className, methodName, form, JoinClubCB);
    }

    public void JoinClubCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            // A club id means the join took effect at once. Status 0 with no id means the request
            // is pending, which is shown in a popup and recorded in checkForJoin.
            if (response["Club"]["club"]["id"] != null) {

                ClubConnectionManager.clanData = new ClanData(response["Club"]["club"]);
                if (ClubConnectionManager.clanData == null) return;
                HomeEventManager.ClubJoinedEvent();

                ChatManager.instance.DeleteAllMessages();
                ClanChatManager.DeleteAllMessages();
                ClubConnectionManager clubConnectionManager = FindObjectOfType<ClubConnectionManager>();
                if (clubConnectionManager != null) {
                    clubConnectionManager.OnGetMessages(response["Club"]["club"]["messages"]);
                }

                ClanInfoPopUp clanInfoPopUp = FindObjectOfType<ClanInfoPopUp>();
                if (clanInfoPopUp != null) {
                    clanInfoPopUp.ClosePopUp();
                }

                ChatManager chatManager = FindObjectOfType<ChatManager>();
                if (chatManager != null) {
                    chatManager.SetInitialStatus();
                    chatManager.OpenChatSection();
                }

                // clan_id comes from the new ClanData's id, not from parsing the reply as
                // CreateClubCB does.
                PlayerPrefs.SetInt("clan_id", ClubConnectionManager.clanData.id);
                // The pending-join flag is cleared in memory and stored as 0 in PlayerPrefs, the
                // reverse of the 1 written for a pending request.
                ClubConnectionManager.checkForJoin = false;
                PlayerPrefs.SetInt("CheckForJoinClub", 0);

                ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
            }
            else {
                UIOverlayManager.CreateInfoPopupWithAnimatedSpeaker(
                    I18NDictionary.Get("club", "club_private_title", "SOLICITUD ENVIADA"),
                    I18NDictionary.Get("club", "club_private_message", "El club al que quieres unirte es privado. Deberás esperar al que el capitán acepte la solicitud."),
                    null);
                // Setting both the static flag and the CheckForJoinClub pref keeps the pending
                // state across app restarts.
                ClubConnectionManager.checkForJoin = true;
                PlayerPrefs.SetInt("CheckForJoinClub", 1);
            }
        }
    }
    #endregion

    #region GetMessages
    public void GetMessages() {
        // A call made while a poll is pending is dropped, not queued.
        if (isRequestInProgress) {
            return;
        }

        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "getMessages";


        isRequestInProgress = true;
        GetService(className, methodName, form, GetMessagesCB);
    }

    public void GetMessagesCB(SimpleJSON.JSONNode response) {
        // Cleared before any branch runs, so an exception further down does not block later polls.
        isRequestInProgress = false;
        if (response["status"].AsInt == 0) {
            // An empty received_cards id means no cards arrived, so the overlay step is skipped.
            if (response != null && !String.IsNullOrEmpty(response["Club"]["received_cards"]["id"].Value)) {
                //we need to open the received cards overlay

                ReceivedCardsOverlay receivedCardsOverlay = FindObjectOfType<ReceivedCardsOverlay>();
                if (receivedCardsOverlay != null) {
                    CollectionManager collectionManager = FindObjectOfType<CollectionManager>();
                    CardData card = collectionManager.UpdateCard(response["Club"]["received_cards"]["card"]);

                    // amount is parsed with int.Parse, which throws on a missing or non-numeric
                    // value; the same amount goes to the event and to the overlay.
                    ShopEventManager.CardReceivedFromDonationEvent(card, int.Parse((string) response["Club"]["received_cards"]["amount"]));

                    receivedCardsOverlay.Init(
                            int.Parse((string) response["Club"]["received_cards"]["id"]),
                            int.Parse((string) response["Club"]["received_cards"]["amount"]),
                            (string) response["Club"]["received_cards"]["donators"]
                        );
                }
                else {
                    Debug.Log("Overlay is null");
                }
            }

            ClubConnectionManager clubConnectionManager = FindObjectOfType<ClubConnectionManager>();
            // The found manager is used without a null check, so a ClubConnectionManager must
            // exist whenever status is 0.
            clubConnectionManager.OnGetMessages(response["Club"]["messages"]);
        }
        else if(response["status"].AsInt == 711) { // user was kicked
            // Status 711 drops the cached clan immediately.
            ClubConnectionManager.clanData = null;

            // The kick popup shows only while the stored clan_id is positive. The id is then reset
            // to 0, so later 711 replies clear clanData without showing the popup again.
            if(ClubConnectionManager.clanData == null && PlayerPrefs.GetInt("clan_id") > 0) { // user has been kicked from club, procceed to destroy all clan Data and show friendly message
                PlayerPrefs.SetInt("clan_id", 0);
                UIOverlayManager.CreateKickedFromClub(
                    I18NDictionary.Get("club", "kicked", "You have been kicked from your previous club. You can now join a different one."),
                    null
                );

                SectionManager ss = FindObjectOfType<SectionManager>();
                // Only a player currently in the chat section is sent home; ss must exist here
                // because LoadSection is called on it.
                if(SectionManager.currentSection is ChatSection) { // user is in chat section
                    ss.LoadSection(ss.home);
                }
            }
        }
    }
    #endregion
    #region CheckIfJoined
    public void CheckIfJoined() {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "getClubData";

        // The reply alone decides whether the player has a club; the form carries no fields.
        GetService(className, methodName, form, CheckIfJoinedCB);
    }

    public void CheckIfJoinedCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {

            // Init and CheckIfJoinedClan run before the id check, so they also see replies without
            // a club.
            ClubConnectionManager.Init(response["Club"]);
            ClubConnectionManager.CheckIfJoinedClan();

            if (String.IsNullOrEmpty(response["Club"]["id"].Value)) { // doesnt have clan
                return;
            }

            ChatManager.instance.DeleteAllMessages();
            ClanChatManager.DeleteAllMessages();
            ClubConnectionManager clubConnectionManager = FindObjectOfType<ClubConnectionManager>();
            if (clubConnectionManager != null) {
                clubConnectionManager.OnGetMessages(response["Club"]["messages"]);
            }

            ClanInfoPopUp clanInfoPopUp = FindObjectOfType<ClanInfoPopUp>();
            if (clanInfoPopUp != null) {
                clanInfoPopUp.ClosePopUp();
            }

            ChatManager chatManager = FindObjectOfType<ChatManager>();
            if (chatManager != null) {
                chatManager.SetInitialStatus();
                chatManager.OpenChatSection();
            }

            // clanData must be non-null here; this method does not assign it itself.
            PlayerPrefs.SetInt("clan_id", ClubConnectionManager.clanData.id);
        }
    }
    #endregion

    #region SendTextMessage
    public void SendTextMessage(string text) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "sendTextMessage";

        form.AddField("msg", text);

        // The callback adds the reply's Club.messages node to clan chat, not the local text.
        GetService(className, methodName, form, SendTextMessageCB);
    }

    public void SendTextMessageCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            ClanChatManager.AddMessage(ClanMessageFactory.BuildChatMessage(response["Club"]["messages"]));
            ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
        }
    }
    #endregion

    #region SendReplay
    public void SendReplay(string replayData) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "sendReplay";

        form.AddField("data", replayData);

        GetService(className, methodName, form, SendReplayCB);
    }

    public void SendReplayCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            ClanChatManager.AddMessage(ClanMessageFactory.BuildChatMessage(response["Club"]["messages"]));
            ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
            // After a successful share the stored raw replay is set to an empty string, then
            // ShareReplayEvent fires.
            PlayerPrefs.SetString("dataRawReplay", string.Empty);

            ChatEventManager.ShareReplayEvent();
        }
    }
    #endregion

    #region SendMatch
    public void SendMatch() {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "sendMatch";

        // No fields are posted.
        GetService(className, methodName, form, SendMatchCB);
    }

    public void SendMatchCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            ClanChatManager.AddMessage(ClanMessageFactory.BuildChatMessage(response["Club"]["messages"]));
            ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
            FriendlyMatchHomePanel.Init();

            //Create the match
            HomeManager homeManager = FindObjectOfType<HomeManager>();
            // homeManager is used without a null check, so a HomeManager must be present. The
            // private game is created with the player's own User.id, after the chat message and
            // friendly panel are set up.
            homeManager.CreatePrivateGame(User.id);
        }
    }
    #endregion

    #region DeleteMatch
    public void DeleteMatch(int userId) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "deleteMatch";

        form.AddField("id_user", userId);

        GetService(className, methodName, form, DeleteMatchCB);
    }

    public void DeleteMatchCB(SimpleJSON.JSONNode response) {
        // Needs both status 0 and a messages node; without a message, chat and badge are left
        // alone.
        if (response["status"].AsInt == 0 && response["Club"]["messages"] != null) {
            ClanChatManager.AddMessage(ClanMessageFactory.BuildChatMessage(response["Club"]["messages"]));
            ClubBadgeManager.SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
        }
    }
    #endregion

    #region ViewReplay
    public void ViewReplay(int id) {
        WWWForm form = new WWWForm();

        string className = "Club";
        string methodName = "viewReplay";

        form.AddField("id", id);

        GetService(className, methodName, form, ViewReplayCB);
    }

    public void ViewReplayCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {
            // The replay node is kept in the static ReplayManager.dataRaw because LoadScene in its
            // default single mode unloads the current scene's objects.
            ReplayManager.dataRaw = response["Club"]["replay_data"];
            SceneManager.LoadScene("ReplayPlayer");
        }
    }
    #endregion

}

/*
 * Drives the clan screen of a Unity UI: the chat feed, card requests and donations, the clan event
 * and donation timers, and switching between the chat, search and create sections. Clan messages
 * arrive through ChatEventManager events or are rebuilt from ClanChatManager.messageList, and each
 * becomes a prefab instance whose ChatElementScript is tracked in elementList under a (message
 * type, message id) pair. Outgoing actions such as text, card requests, donations, replays and
 * match requests go through ClubServices. One coroutine started in SetInitialStatus ticks every
 * element's timer and the donation and event countdowns once a second. Most state comes from the
 * static ClubConnectionManager.clanData, and a null value there means the player has no clan.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using SimpleJSON;


public class ChatManager : MonoBehaviour
{
    /// <summary>
    /// Set to the most recently enabled instance in OnEnable, so other code can reach the active
    /// chat screen.
    /// </summary>
    public static ChatManager instance;

    public GameObject canvas;
    public GameObject CardPressed;
    public GameObject InputPanel;
    public GameObject gotoBottomPanel;
    public GameObject askCardButton;
    public GameObject eventButton;
    public TextMeshProUGUI eventName;
    public TextMeshProUGUI eventTimer;
    public Image eventButtonImage;
    public GameObject bgPopup;
    public GameObject askCardPopup;
    public GameObject closeButton;
    public GameObject closeButtonChat;
    public PopUpPlayerShop playerInfoPopup;
    public GameObject playerInfoBgBlack;


    public GameObject chatCardParent;
    public GameObject chatContentParent;
    public GameObject chatCardPrefab;
    public GameObject chatTextOwnPrefab;
    public GameObject chatCardOwnPrefab;
    public GameObject chatTextRivalPrefab;
    public GameObject chatCardRivalPrefab;
    public GameObject chatJoinRequestPrefab;
    public GameObject chatJoinMessagePrefab;
    public GameObject chatLeaveMessagePrefab;
    public GameObject chatReplayOwnPrefab;
    public GameObject chatReplayRivalPrefab;
    public GameObject chatMatchOwnPrefab;
    public GameObject chatMatchRivalPrefab;

    public TextMeshProUGUI clubName;
    public TextMeshProUGUI clubStars;

    /// <summary>
    /// Every chat element currently on screen. Each script sits on a child of its prefab root, so
    /// removal destroys the script's parent. Lookups by (messageType, chatID) use this list.
    /// </summary>
    public List<ChatElementScript> elementList = new List<ChatElementScript>();
    /// <summary>
    /// The button panel of the one chat card whose buttons are open, so opening another card can
    /// close it first.
    /// </summary>
    private GameObject lastPanelActivated;
    private CollectionManager cm;

    /// <summary>
    /// Handle of the running UpdateTimers coroutine, kept so that SetInitialStatus can stop it
    /// before starting a new one.
    /// </summary>
    private IEnumerator timersRoutine;
    /// <summary>
    /// Cached in SetInitialStatus. The Open*Button methods look it up again if it is still null.
    /// </summary>
    private ClubServices serv;

    public Color[] colors = new Color[8];

    public ClanInfoPopUp clanInfoPopUp;
    public ClanBoxPopUp clanBoxPopUp;
    public ClanEventPopUp clanEventPopUp;

    public GameObject searchSection;
    public GameObject createSection;
    public GameObject chatSection;

    public GameObject chatTabParent;
    public GameObject createTabParent;
    public GameObject chatTab;
    public GameObject searchTab;
    public GameObject createTab;
    public GameObject boxButton;
    public GameObject clanInfoHeaderHolder;
    public GameObject infoButton;

    public Sprite userCellBg;
    public Sprite otherCellBg;
    public Sprite firstBg;
    public Sprite secondBg;
    public Sprite thirdBg;
    public Sprite numberXUser;
    public Sprite numberXOther;

    public GameObject disabledCardRequestButton;
    public TextMeshProUGUI cardRequestTimer;

    public GameObject shareReplayButton;
    public GameObject friendlyMatchButton;
    public GameObject cancelMatchButton;
    public TextMeshProUGUI cancelMatchTimer;

    /// <summary>
    /// Mirrors whether ClubConnectionManager.clanData is non-null. It is refreshed in
    /// SetInitialStatus and SetTabsStatus, and SetClubDataLabels reads it.
    /// </summary>
    public bool hasClan = true;

    public void setInputPanel(bool open)
    {
        InputPanel.SetActive(open);
    }

    public void setAskCardButton(bool open)
    {
        askCardButton.SetActive(open);
    }

    /// <summary>
    /// Cancels a pending friendly match locally, deletes it on the server for the current user,
    /// leaves the Photon room, and then swaps the cancel button back to the match button.
    /// </summary>
    public void CancelFriendlyMatch()
    {
        FriendlyMatchHomePanel.Cancel();
        FindObjectOfType<ClubServices>().DeleteMatch(User.id);
        PhotonNetwork.LeaveRoom();
        instance.SetCancelMatchButtonActive(false);
    }

    /// <summary>
    /// The cancel and friendly-match buttons are mutually exclusive, so exactly one of them is
    /// shown.
    /// </summary>
    public void SetCancelMatchButtonActive(bool activate=false)
    {
        cancelMatchButton.SetActive(activate);
        friendlyMatchButton.SetActive(!activate);
    }

    /// <summary>
    /// The disabled overlay covers the card request button while a donation cooldown is running
    /// (donationTimer &gt; 0). UpdateDonationTimer calls this again once the countdown reaches
    /// zero.
    /// </summary>
    public void SetCardRequestButtonState()
    {
        if (ClubConnectionManager.clanData == null)
        {
            return;
        }

        if (ClubConnectionManager.clanData.donationTimer > 0)
        {
            disabledCardRequestButton.SetActive(true);
        }
        else
        {
            disabledCardRequestButton.SetActive(false);
        }
    }

    /// <summary>
    /// Remaining seconds are the stored duration minus the real time elapsed since
    /// donationTimerStartedAt. For example, a duration of 3700 started 100 s ago gives 3600, which
    /// displays as "1h ". A value of 59 has no hours or minutes and shows "&lt; 1 min". Negative
    /// values also fall into that case.
    /// </summary>
    public void UpdateDonationTimer()
    {
        if (ClubConnectionManager.clanData == null)
        {
            return;
        }
        
        int currentTimer = (int)(ClubConnectionManager.clanData.donationTimer - (Time.realtimeSinceStartup - ClubConnectionManager.clanData.donationTimerStartedAt));
        TimeSpan t = TimeSpan.FromSeconds(currentTimer);
        string answer = string.Empty;
        if(t.Hours > 0)
        {
            answer += t.Hours + "h ";
        }

        if (t.Minutes > 0)
        {
            answer += t.Minutes + "min ";
        }

        if (t.Hours <= 0 && t.Minutes <= 0)
        {
            answer = "< 1 min";
        }

        if (cardRequestTimer.text != null)
        {
            cardRequestTimer.text = answer; 
        }

        // At zero or below, the timer is clamped to 0 so that SetCardRequestButtonState hides the
        // disabled overlay.
        if (currentTimer <= 0)
        {
            ClubConnectionManager.clanData.donationTimer = 0;
            SetCardRequestButtonState();
        }
    }

    /// <summary>
    /// Always removes index 0 until the list is empty, then destroys the prefab root that holds
    /// each script. An empty list does nothing.
    /// </summary>
    public void DeleteAllMessages()
    {
        while(elementList.Count > 0)
        {
            ChatElementScript script = elementList[0];
            elementList.Remove(elementList[0]);
            Destroy(script.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Callback for RemoteImageRepository. A null sprite leaves the current image in place.
    /// </summary>
    private void SetEventButtonImage(Sprite sp)
    {
        if (sp != null)
        {
            eventButtonImage.sprite = sp;
        }
    }

    /// <summary>
    /// Same countdown as UpdateDonationTimer but with days included. For example, 90061 remaining
    /// seconds gives 1 day, 1 hour, 1 minute and 1 second, which displays as "1d 1h 1min ". On
    /// expiry it zeroes eventTimer and hides the event button.
    /// </summary>
    public void UpdateEventTimer()
    {
        if (ClubConnectionManager.clanData == null)
        {
            return;
        }

        int currentTimer = (int)(ClubConnectionManager.clanData.eventTimer - (Time.realtimeSinceStartup - ClubConnectionManager.clanData.eventTimerStartedAt));
        TimeSpan t = TimeSpan.FromSeconds(currentTimer);
        string answer = string.Empty;
        if (t.Days > 0)
        {
            answer += t.Days + "d ";
        }

        if (t.Hours > 0)
        {
            answer += t.Hours + "h ";
        }

        if (t.Minutes > 0)
        {
            answer += t.Minutes + "min ";
        }

        if (t.Days <= 0 && t.Hours <= 0 && t.Minutes <= 0)
        {
            answer = "< 1 min";
        }

        if (eventTimer.text != null)
        {
            eventTimer.text = answer;
        }

        if (currentTimer <= 0)
        {
            ClubConnectionManager.clanData.eventTimer = 0;
            SetEventButtonState();
        }
    }

    /// <summary>
    /// Shows the event button only while an event countdown is running. The button image is fetched
    /// asynchronously and applied through SetEventButtonImage when it arrives.
    /// </summary>
    public void SetEventButtonState()
    {
        if (ClubConnectionManager.clanData == null)
        {
            eventButton.SetActive(false);
            return;
        }

        if (ClubConnectionManager.clanData.eventTimer > 0)
        {
            eventButton.SetActive(true);
            eventName.text = ClubConnectionManager.clanData.eventName;
            if (!string.IsNullOrEmpty(ClubConnectionManager.clanData.eventButtonImageURL))
            {
                RemoteImageRepository.GetRemoteImage(ClubConnectionManager.clanData.eventButtonImageURL, SetEventButtonImage);
            }
        }
        else
        {
            eventButton.SetActive(false);
        }
    }

    private int checkForOnlines()
    {
        return 0;
    }


    /// <summary>
    /// Rebuilds the list of requestable cards before showing the popup and its background.
    /// </summary>
    public void openAskCardsPopup()
    {
        createCards();
        bgPopup.SetActive(true);
        askCardPopup.SetActive(true);
    }

    /// <summary>
    /// The share button is clickable only when PlayerPrefs holds a non-empty "dataRawReplay", the
    /// same key SendReplayMessage sends from.
    /// </summary>
    public void SetShareReplayButtonStatus()
    {
        shareReplayButton.GetComponentInChildren<Button>().interactable = !string.IsNullOrEmpty(PlayerPrefs.GetString("dataRawReplay"));
    }

    /// <summary>
    /// The chat tab group shows only with a clan and the create tab group only without one. The
    /// chat tab is marked when neither the search section nor the create section is active.
    /// </summary>
    public void SetTabsStatus()
    {
        hasClan = !(ClubConnectionManager.clanData == null);
        chatTabParent.SetActive(hasClan);
        createTabParent.SetActive(!hasClan);

        chatTab.SetActive(!searchSection.GetActive() && !createSection.GetActive());
        searchTab.SetActive(searchSection.GetActive());
        createTab.SetActive(createSection.GetActive());
    }

    /// <summary>
    /// Registers the singleton and all handlers, then rebuilds the screen. OnDisable removes the
    /// same handlers so a disabled screen gets no events.
    /// </summary>
    private void OnEnable()
    {
        instance = this;
        ChatEventManager.ClickCard += OnClickCard;
        ChatEventManager.WantCard += SendRequestCard;
        ChatEventManager.SendText += SendTextMessage;
        ChatEventManager.ShowInfo += OnShowInfo;
        ChatEventManager.DonateCard += OnDonateCard;
        ChatEventManager.ClanMessageReceived += OnMessageAdded;
        ChatEventManager.ShareReplay += SetShareReplayButtonStatus;

        LineUpEventManager.ImproveCardDidFinish += OnCardLevelUpDidFinish;
        ShopEventManager.CardBought += OnCardBought;
        ShopEventManager.CardDonated += OnCardDonatedDidFinish;
        ShopEventManager.CardReceivedDonation += OnCardLevelUpDidFinish;
        LineUpEventManager.CardReceivedDidFinish += OnCardBought;

        SetInitialStatus();
    }

    private void OnDisable()
    {
        ChatEventManager.ClickCard -= OnClickCard;
        ChatEventManager.WantCard -= SendRequestCard;
        ChatEventManager.SendText -= SendTextMessage;
        ChatEventManager.ShowInfo -= OnShowInfo;
        ChatEventManager.SendText -= SendTextMessage;
        ChatEventManager.DonateCard -= OnDonateCard;
        ChatEventManager.ClanMessageReceived -= OnMessageAdded;
        ChatEventManager.ShareReplay -= SetShareReplayButtonStatus;

        LineUpEventManager.ImproveCardDidFinish -= OnCardLevelUpDidFinish;
        ShopEventManager.CardBought -= OnCardBought;
        ShopEventManager.CardDonated -= OnCardDonatedDidFinish;
        ShopEventManager.CardReceivedDonation -= OnCardLevelUpDidFinish;
        LineUpEventManager.CardReceivedDidFinish -= OnCardBought;
    }

    /// <summary>
    /// Order matters here. hasClan drives the sections and labels, and cm must be found before
    /// CreateNonCreatedMessages because CreateCardRequest reads it.
    /// </summary>
    public void SetInitialStatus()
    {
        hasClan = !(ClubConnectionManager.clanData == null);
        cm = FindObjectOfType<CollectionManager>();
        serv = FindObjectOfType<ClubServices>();

        CreateNonCreatedMessages();

        // Stopping the previous routine keeps a single once-per-second timer loop across repeated
        // enables.
        if (timersRoutine != null)
        {
            StopCoroutine(timersRoutine);
        }
        timersRoutine = UpdateTimers();
        StartCoroutine(timersRoutine);

        createSection.SetActive(!hasClan);
        chatSection.SetActive(hasClan);
        searchSection.SetActive(false);
        SetTabsStatus();

        SetClubDataLabels();
        SetCardRequestButtonState();
        SetEventButtonState();

        UpdateAllCardRequest();
        // The flag is forced on before it is read, so the friendly match button is always shown
        // here.
        Config.friendlyMatchButtonActive = true;
        shareReplayButton.gameObject.SetActive(Config.shareReplayButtonActive);
        friendlyMatchButton.gameObject.SetActive(Config.friendlyMatchButtonActive);
        SetShareReplayButtonStatus();
    }

    /// <summary>
    /// The collection-change handlers each refresh every card request element, whatever card
    /// changed.
    /// </summary>
    void OnCardLevelUpDidFinish(CardData cd, int exp)
    {
        UpdateAllCardRequest();
    }

    void OnCardDonatedDidFinish(CardData cd, int exp, int exp2)
    {
        UpdateAllCardRequest();
    }

    void OnCardBought(CardData cd)
    {
        UpdateAllCardRequest();
    }

    /// <summary>
    /// Labels read clanData only when hasClan is true. Otherwise they are blanked. The box button
    /// also requires Config.clubBoxEnabled.
    /// </summary>
    void SetClubDataLabels()
    {
        if (hasClan)
        {
            clubStars.text = ClubConnectionManager.clanData.stars.ToString();
            clubName.text = ClubConnectionManager.clanData.name;
        }
        else
        {
            clubStars.text = string.Empty;
            clubName.text = string.Empty;
        }

        boxButton.SetActive(hasClan && Config.clubBoxEnabled);
        clanInfoHeaderHolder.SetActive(hasClan);
        infoButton.SetActive(hasClan);
    }


    // Update is called once per frame
    void Update()
    {
        // ScrollRect's verticalNormalizedPosition runs from 0 at the bottom to 1 at the top. The
        // go-to-bottom panel therefore appears when the view is in the upper half and the content
        // is taller than the canvas.
        float position = chatContentParent.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition;
        int childCount = chatContentParent.transform.childCount;
        float heigth = chatContentParent.GetComponent<RectTransform>().rect.height;
        float canvasHeigth = canvas.GetComponent<RectTransform>().rect.height;

        if (position > 0.5f && heigth > canvasHeigth)
        {
            gotoBottomPanel.SetActive(true);
        }
        else
        {
            gotoBottomPanel.SetActive(false);
        }

        // A click anywhere outside the input panel and the go-to-bottom panel closes the input
        // panel.
        if (InputPanel.GetActive())
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (!IsOver(InputPanel) && !IsOver(gotoBottomPanel))
                {
                    setInputPanel(false);
                }
            }
        }
    }

    /// <summary>
    /// Closes the open card button panel, if any, and forgets it.
    /// </summary>
    public void deactivateLastPanel()
    {
        if (lastPanelActivated != null)
        {
            lastPanelActivated.SetActive(false);
            lastPanelActivated = null;
        }
    }

    /// <summary>
    /// Closes the top-most popup. Player info takes priority and its close buttons are swapped
    /// back. Otherwise, an open ask-card popup has its spawned cards destroyed. The background is
    /// hidden in every case.
    /// </summary>
    public void closePopUp()
    {
        if (playerInfoPopup.gameObject.GetActive())
        {
            playerInfoPopup.gameObject.SetActive(false);
            playerInfoBgBlack.SetActive(false);
            closeButton.SetActive(true);
            closeButtonChat.SetActive(false);
        }
        else if (!playerInfoPopup.gameObject.GetActive() && askCardPopup.GetActive())
        {
            for (int i = 0; i < chatCardParent.transform.childCount; i++)
            {
                Destroy(chatCardParent.transform.GetChild(i).gameObject);
            }
            bgPopup.SetActive(false);
            askCardPopup.SetActive(false);
        }
        bgPopup.SetActive(false);
    }

    public void ClosePlayerInfoPopUp()
    {
        playerInfoBgBlack.SetActive(false);
        playerInfoPopup.gameObject.SetActive(false);
    }



    /// <summary>
    /// World corners 0 and 2 are the bottom-left and top-right of the rect. The mouse is projected
    /// through the main camera at the parent canvas's plane distance, so the hit test is a plain
    /// box check in world space.
    /// </summary>
    bool IsOver(GameObject go)
    {
        Vector3[] v = new Vector3[4];
        go.GetComponent<RectTransform>().GetWorldCorners(v);
        Vector2 point = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, this.GetComponentInParent<Canvas>().planeDistance));
        if (point.x >= v[0].x && point.y >= v[0].y && point.x <= v[2].x && point.y <= v[2].y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps at most one card's button panel open by closing the previous one before opening and
    /// recording this one.
    /// </summary>
    void OnClickCard(GameObject card, int position)
    {
        if (lastPanelActivated != null)
        {
            lastPanelActivated.SetActive(false);
            lastPanelActivated = null;
        }
        ChatCard chatCard = card.GetComponentInChildren<ChatCard>();
        chatCard.panelButtons.SetActive(true);
        lastPanelActivated = chatCard.panelButtons;
    }

    /// <summary>
    /// Old cards are destroyed, the scroll content is reset to its start position, and the
    /// coroutine then spawns the new set.
    /// </summary>
    public void createCards()
    {
        for (int i = 0; i < chatCardParent.transform.childCount; i++)
        {
            Destroy(chatCardParent.transform.GetChild(i).gameObject);
        }
        chatCardParent.transform.parent.gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        StartCoroutine(createCardsCoroutine());
    }

    /// <summary>
    /// Only owned cards get a button. Player cards use InitCard and the rest use InitMagicCard.
    /// Yielding after each card spreads the instantiation over frames.
    /// </summary>
    IEnumerator createCardsCoroutine()
    {
        List<CardData> divisionCards = GameObject.FindObjectOfType<CollectionManager>().GetWantableChatCards();
        foreach (CardData c in divisionCards)
        {
            GameObject cloneCard = null;
            if (c.owned)
            {
                cloneCard = (GameObject)Instantiate(chatCardPrefab, Vector3.zero, Quaternion.identity);
                cloneCard.transform.SetParent(chatCardParent.transform, false);
                ChatCard script = cloneCard.GetComponent<ChatCard>();
                if (c.isPlayer)
                {
                    script.InitCard(c);
                }
                else if (!c.isPlayer)
                {
                    script.InitMagicCard(c);
                }
            }
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    /// <summary>
    /// Raises the SendText event, which is handled here by SendTextMessage, and clears the field
    /// right after.
    /// </summary>
    public void SendText(TMP_InputField content)
    {
        ChatEventManager.SendTextEvent(content.text);
        content.text = string.Empty;
    }

    public void gotoBottom()
    {
        chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }

    /// <summary>
    /// Maps the card to its CardType and donates through the ClubServices instance cached in
    /// SetInitialStatus.
    /// </summary>
    void OnDonateCard(CardData cd, int userID)
    {
        CardType type = CardType.Player;
        if (!cd.isPlayer)
        {
            type = CardType.Magic;
        }
        serv.DonateCard(cd.id, userID, type);
    }

    /// <summary>
    /// Remembers the pressed card and swaps the screen close button for the chat close button.
    /// closePopUp swaps them back.
    /// </summary>
    void OnShowInfo(GameObject go, CardData cd)
    {
        CardPressed = go;
        closeButton.SetActive(false);
        closeButtonChat.SetActive(true);
        playerInfoBgBlack.SetActive(true);
        playerInfoPopup.gameObject.SetActive(true);
        playerInfoPopup.Init(cd);
    }


    /// <summary>
    /// Each Create* call resets the content position to zero, so the scroll position is saved first
    /// and restored afterwards to keep the reader's place. Each message type is tested separately
    /// and routed to its builder.
    /// </summary>
    void OnMessageAdded(ClanMessage message)
    {
        //Content position

        float position = chatContentParent.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition;

        if (message is ClanTextMessage)
        {
            CreateSendText((ClanTextMessage)message);
        }

        if (message is ClanCardRequest)
        {
            CreateCardRequest((ClanCardRequest)message);
        }

        if (message is ClanJoinRequest)
        {
            CreateClanJoinRequest((ClanJoinRequest)message);
        }

        if (message is ClanJoinMessage)
        {
            CreateJoinMessage((ClanJoinMessage)message);
        }

        if (message is ClanLeaveMessage)
        {
            CreateLeaveMessage((ClanLeaveMessage)message);
        }

        if (message is ClanReplayMessage)
        {
            CreateReplayMessage((ClanReplayMessage)message);
        }

        if (message is ClanMatchMessage)
        {
            CreateMatchMessage((ClanMatchMessage)message);
        }

        chatContentParent.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = position;
    }

    /// <summary>
    /// Re-fetches the current collection data for every card request element, looking up players or
    /// magic cards by id according to the stored cardData.isPlayer.
    /// </summary>
    private void UpdateAllCardRequest()
    {
        CollectionManager collectionManager = FindObjectOfType<CollectionManager>();
        foreach (ChatElementScript element in elementList)
        {
            if (element is ChatCardScript)
            {
                if (((ChatCardScript)element).cardData.isPlayer)
                {
                    ((ChatCardScript)element).UpdateWithCardData(collectionManager.GetPlayerById(((ChatCardScript)element).cardData.id));
                }
                else
                {
                    ((ChatCardScript)element).UpdateWithCardData(collectionManager.GetMagicById(((ChatCardScript)element).cardData.id));
                }
            }
        }
    }

    /// <summary>
    /// Reuses an element with the same type and id by re-initialising it. Otherwise it instantiates
    /// the prefab under the chat content and tracks the script found on child index 1.
    /// </summary>
    private void CreateJoinMessage(ClanJoinMessage message)
    {
        ChatJoinScript script = (ChatJoinScript)GetMessage(ChatMessageType.JoinMessage, message.messageId);

        if (script == null)
        {
            GameObject cloneText = null;

            cloneText = (GameObject)Instantiate(chatJoinMessagePrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            cloneText.transform.localPosition = Vector3.zero;
            cloneText.transform.GetChild(1).gameObject.GetComponent<ChatJoinScript>().Init(message);

            elementList.Add(cloneText.transform.GetChild(1).gameObject.GetComponent<ChatJoinScript>());
        }
        else
        {
            script.Init(message);
        }
    }
    /// <summary>
    /// Same reuse-or-create pattern as CreateJoinMessage, also with the script on child index 1.
    /// </summary>
    private void CreateLeaveMessage(ClanLeaveMessage message)
    {
        ChatLeaveScript script = (ChatLeaveScript)GetMessage(ChatMessageType.LeaveMessage, message.messageId);

        if (script == null)
        {
            GameObject cloneText = null;

            cloneText = (GameObject)Instantiate(chatLeaveMessagePrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            cloneText.transform.localPosition = Vector3.zero;
            chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            cloneText.transform.GetChild(1).gameObject.GetComponent<ChatLeaveScript>().Init(message);

            elementList.Add(cloneText.transform.GetChild(1).gameObject.GetComponent<ChatLeaveScript>());
        }
        else
        {
            script.Init(message);
        }
    }

    /// <summary>
    /// The own or rival prefab is chosen by comparing the sender with User.id. The script lives on
    /// child index 0.
    /// </summary>
    private void CreateSendText(ClanTextMessage message)
    {
        ChatTextScript script = (ChatTextScript)GetMessage(ChatMessageType.Text, message.messageId);

        if (script == null)
        {
            GameObject cloneText = null;
            if (message.userID == User.id)
            {
                cloneText = (GameObject)Instantiate(chatTextOwnPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            else
            {
                cloneText = (GameObject)Instantiate(chatTextRivalPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            cloneText.transform.localPosition = Vector3.zero;
            chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            cloneText.transform.GetChild(0).gameObject.GetComponent<ChatTextScript>().Init(message);

            elementList.Add(cloneText.transform.GetChild(0).gameObject.GetComponent<ChatTextScript>());
        }
        else
        {
            script.Init(message);
        }
    }

    private void CreateCardRequest(ClanCardRequest message)
    {
        //find original if gameobject exists
        ChatCardScript script = (ChatCardScript)GetMessage(ChatMessageType.Request, message.messageId);

        //get local card info
        CardData cd = null;
        // A failing player lookup is swallowed. When no player is found, the id is looked up as a
        // magic card. If neither lookup matches, cd stays null and is passed to Init as is.
        try
        {
            cd = cm.GetPlayerById(message.GetCardId());
        }
        catch
        {
        }
        if (cd == null)
        {
            cd = cm.GetMagicById(message.GetCardId());
        }

        //si no existe, creamos el prefab y le pasamos los datos
        if (script == null)
        {
            // Own or rival prefab is chosen by the requester's userID, as for text messages.
            GameObject cloneText;
            if (message.userID == User.id)
            {
                cloneText = (GameObject)Instantiate(chatCardOwnPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            else
            {
                cloneText = (GameObject)Instantiate(chatCardRivalPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            cloneText.transform.localPosition = Vector3.zero;

            cloneText.transform.GetChild(0).gameObject.GetComponent<ChatCardScript>().Init(message, cd);

            elementList.Add(cloneText.transform.GetChild(0).gameObject.GetComponent<ChatCardScript>());
        }
        //si existe, le pasamos los datos
        else
        {
            script.Init(message, cd);
        }
    }

    /// <summary>
    /// Join requests use a single prefab regardless of sender.
    /// </summary>
    private void CreateClanJoinRequest(ClanJoinRequest message)
    {
        ChatJoinRequestScript script = (ChatJoinRequestScript)GetMessage(ChatMessageType.JoinRequest, message.messageId);

        //si no existe, creamos el prefab y le pasamos los datos
        if (script == null)
        {
            GameObject cloneText = (GameObject)Instantiate(chatJoinRequestPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            cloneText.transform.localPosition = Vector3.zero;

            cloneText.transform.GetChild(0).gameObject.GetComponent<ChatJoinRequestScript>().Init(message);

            elementList.Add(cloneText.transform.GetChild(0).gameObject.GetComponent<ChatJoinRequestScript>());
        }
        //si existe, le pasamos los datos
        else
        {
            script.Init(message);
        }
    }

    /// <summary>
    /// Replay messages follow the own/rival reuse-or-create pattern with the script on child index
    /// 0.
    /// </summary>
    private void CreateReplayMessage(ClanReplayMessage message)
    {
        //find original if gameobject exists
        ChatReplayScript script = (ChatReplayScript)GetMessage(ChatMessageType.ReplayMessage, message.messageId);

        //si no existe, creamos el prefab y le pasamos los datos
        if (script == null)
        {
            GameObject cloneText;
            if (message.userID == User.id)
            {
                cloneText = (GameObject)Instantiate(chatReplayOwnPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            else
            {
                cloneText = (GameObject)Instantiate(chatReplayRivalPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            cloneText.transform.localPosition = Vector3.zero;

            cloneText.transform.GetChild(0).gameObject.GetComponent<ChatReplayScript>().Init(message);

            elementList.Add(cloneText.transform.GetChild(0).gameObject.GetComponent<ChatReplayScript>());
        }
        //si existe, le pasamos los datos
        else
        {
            script.Init(message);
        }
    }

    /// <summary>
    /// Match messages are tracked under ChatMessageType.MatchRequest, the same type
    /// CreateNonCreatedMessages checks.
    /// </summary>
    private void CreateMatchMessage(ClanMatchMessage message)
    {
        //find original if gameobject exists
        ChatMatchScript script = (ChatMatchScript)GetMessage(ChatMessageType.MatchRequest, message.messageId);

        //si no existe, creamos el prefab y le pasamos los datos
        if (script == null)
        {
            GameObject cloneText;
            if (message.userID == User.id)
            {
                cloneText = (GameObject)Instantiate(chatMatchOwnPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            else
            {
                cloneText = (GameObject)Instantiate(chatMatchRivalPrefab, Vector3.zero, Quaternion.identity, chatContentParent.transform);
            }
            chatContentParent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            cloneText.transform.localPosition = Vector3.zero;

            cloneText.transform.GetChild(0).gameObject.GetComponent<ChatMatchScript>().Init(message);

            elementList.Add(cloneText.transform.GetChild(0).gameObject.GetComponent<ChatMatchScript>());
        }
        //si existe, le pasamos los datos
        else
        {
            script.Init(message);
        }
    }

    /// <summary>
    /// Sends the request with the card's type, then closePopUp closes the ask-card popup and clears
    /// its cards.
    /// </summary>
    private void SendRequestCard(CardData cd)
    {
        ClubServices cs = FindObjectOfType<ClubServices>();
        CardType type = CardType.Magic;
        if (cd.isPlayer)
        {
            type = CardType.Player;
        }
        cs.RequestCard(cd.id, type);
        closePopUp();
    }

    /// <summary>
    /// Empty text is not sent, but the input panel is closed either way.
    /// </summary>
    private void SendTextMessage(string message)
    {
        ClubServices cs = FindObjectOfType<ClubServices>();
        if (cs != null && !string.IsNullOrEmpty(message))
        {
            cs.SendTextMessage(message);
        }
        setInputPanel(false);
    }

    /// <summary>
    /// Sends the replay stored under "dataRawReplay" only when ClubServices exists and the string
    /// is non-empty.
    /// </summary>
    public void SendReplayMessage()
    {
        ClubServices clubServices = FindObjectOfType<ClubServices>();
        string rawMatch = PlayerPrefs.GetString("dataRawReplay");
        if (clubServices != null && !string.IsNullOrEmpty(rawMatch))
        {
            clubServices.SendReplay(rawMatch);
        }
    }

    public void SendMatchRequest()
    {
        ClubServices clubServices = FindObjectOfType<ClubServices>();
        clubServices.SendMatch();
    }

    /// <summary>
    /// Runs until stopped, once per second. It ticks every tracked element's timer, then the
    /// donation and event countdowns. Disabling the object also stops it, which is why
    /// SetInitialStatus restarts it.
    /// </summary>
    public IEnumerator UpdateTimers()
    {
        while (true)
        {
            foreach (ChatElementScript tempScript in elementList)
            {
                tempScript.UpdateTimer();
            }
            UpdateDonationTimer();
            UpdateEventTimer();
            yield return new WaitForSeconds(1.0f);
        }
    }


    /// <summary>
    /// Builds elements for stored messages that have no element yet. Messages that already have one
    /// are skipped, so their elements are not re-initialised here.
    /// </summary>
    public void CreateNonCreatedMessages()
    {
        foreach (ClanMessage message in ClanChatManager.messageList)
        {
            if (message is ClanTextMessage && !IsMessageCreated(ChatMessageType.Text, (message).messageId))
            {
                CreateSendText((ClanTextMessage)message);
            }
            if (message is ClanCardRequest && !IsMessageCreated(ChatMessageType.Request, message.messageId))
            {
                CreateCardRequest((ClanCardRequest)message);
            }
            if (message is ClanJoinRequest && !IsMessageCreated(ChatMessageType.JoinRequest, message.messageId))
            {
                CreateClanJoinRequest((ClanJoinRequest)message);
            }
            if (message is ClanLeaveMessage && !IsMessageCreated(ChatMessageType.LeaveMessage, message.messageId))
            {
                CreateLeaveMessage((ClanLeaveMessage)message);
            }
            if (message is ClanJoinMessage && !IsMessageCreated(ChatMessageType.JoinMessage, message.messageId))
            {
                CreateJoinMessage((ClanJoinMessage)message);
            }
            if (message is ClanReplayMessage && !IsMessageCreated(ChatMessageType.ReplayMessage, message.messageId))
            {
                CreateReplayMessage((ClanReplayMessage)message);
            }
            if (message is ClanMatchMessage && !IsMessageCreated(ChatMessageType.MatchRequest, message.messageId))
            {
                CreateMatchMessage((ClanMatchMessage)message);
            }
        }
    }

    /// <summary>
    /// Identity is the (type, id) pair, so equal ids under different message types count as
    /// different elements.
    /// </summary>
    public bool IsMessageCreated(ChatMessageType type, int id)
    {
        foreach (ChatElementScript script in elementList)
        {
            if (script.chatID == id && script.messageType == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes only the first match. It destroys the prefab root and drops the message from
    /// ClanChatManager as well. The break ends the loop right after removal, so the shifted indexes
    /// are never revisited.
    /// </summary>
    public void DeleteMessage(ChatMessageType type, int id)
    {
        for (int i = 0; i < elementList.Count; i++)
        {
            if (elementList[i].chatID == id && elementList[i].messageType == type)
            {
                ChatElementScript script = elementList[i];
                elementList.Remove(elementList[i]);
                Destroy(script.transform.parent.gameObject);
                ClanChatManager.RemoveMessageIfExists(script.chatID, type);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first element matching type and id, or null. The Create* methods use the result
    /// to decide between re-initialising and instantiating.
    /// </summary>
    public ChatElementScript GetMessage(ChatMessageType type, int id)
    {
        for (int i = 0; i < elementList.Count; i++)
        {
            if (elementList[i].chatID == id && elementList[i].messageType == type)
            {
                return elementList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Requests clan info for the current clan id, which requires clanData to be non-null.
    /// </summary>
    public void OpenClubInfoButton()
    {
        if (serv == null)
        {
            serv = FindObjectOfType<ClubServices>();
        }
        serv.GetClanInfo(ClubConnectionManager.clanData.id);
    }

    public void OpenClubBoxButton()
    {
        if (serv == null)
        {
            serv = FindObjectOfType<ClubServices>();
        }
        serv.GetClanBoxInfo();
    }

    /// <summary>
    /// Requests details of the current clan event by eventId, which also requires clanData.
    /// </summary>
    public void OpenClubEventButton()
    {
        if (serv == null)
        {
            serv = FindObjectOfType<ClubServices>();
        }
        serv.GetClanEventInfo(ClubConnectionManager.clanData.eventId);
    }

    /// <summary>
    /// Shows the info popup, fills it from the raw JSON, and refreshes the tabs.
    /// </summary>
    public void CreateClubInfoPopUp(JSONNode rawData)
    {
        clanInfoPopUp.gameObject.SetActive(true);
        clanInfoPopUp.Init(rawData);
        SetTabsStatus();
    }

    public void CreateClubBoxPopUp(JSONNode rawData)
    {
        clanBoxPopUp.gameObject.SetActive(true);
        clanBoxPopUp.Init(rawData);
        SetTabsStatus();
    }

    public void CreateClubEventPopUp(JSONNode rawData)
    {
        clanEventPopUp.gameObject.SetActive(true);
        clanEventPopUp.Init(rawData);
        SetTabsStatus();
    }

    public void CloseClubInfoButton()
    {
        clanInfoPopUp.gameObject.SetActive(false);
        SetTabsStatus();
    }

    /// <summary>
    /// Shows only the search section and refreshes its clan list from ClanSearchManager.
    /// </summary>
    public void OpenSearchSection()
    {
        searchSection.SetActive(true);
        createSection.SetActive(false);
        chatSection.SetActive(false);
        searchSection.GetComponent<ClanSearchManager>().RefreshClanList();
        SetTabsStatus();
    }

    public void CloseSearchSection()
    {
        searchSection.SetActive(false);
        SetTabsStatus();
    }

    /// <summary>
    /// Hiding search goes through CloseSearchSection, which also refreshes the tabs.
    /// </summary>
    public void OpenCreateSection()
    {
        createSection.SetActive(true);
        chatSection.SetActive(false);
        CloseSearchSection();
        SetTabsStatus();
    }

    /// <summary>
    /// Shows only the chat section and hides the search and create sections.
    /// </summary>
    public void OpenChatSection()
    {
        createSection.SetActive(false);
        searchSection.SetActive(false);
        chatSection.SetActive(true);
        SetTabsStatus();
    }
}

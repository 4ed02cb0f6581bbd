// Scene "Home", the Club section: ChatManager with its three sections (chat, search, create), the chat row
// prefabs of each message type, the ask-card popup and its cards, and the club info, event and box popups
// with their rows. Popups start hidden; ChatManager.SetInitialStatus shows the chat or the create section.
// Each button the player taps is wired as in the scene and has its own place, clear of the labels at the
// section's centre and of the footer, so `press NAME` reaches it: the chat rows stand in a column of their own
// beside the section, the popups below it; rows of a list are placed apart by a layout group.
using UnityEngine;
using UnityEngine.UI;
using TMPro;

static partial class HomeScene
{
    static void ClubPanel(GameObject panel, GameObject cardInfo)
    {
        GameObject go = B.Obj("ChatManager", panel);
        B.Add<ChatManager>(go, m =>
        {
            m.playerInfoPopup = cardInfo.GetComponent<PopUpPlayerShop>();
            // OnShowInfo shows the chat's own close button on the card info popup.
            m.closeButtonChat = At(B.Button(cardInfo, "CloseChatInfoButton", m.ClosePlayerInfoPopUp), 300f, 300f).gameObject;
            m.closeButtonChat.SetActive(false);
            m.chatSection = B.Obj("ChatSection", go);
            // Update reads the ScrollRect around the chat rows; the rows, one under the other, stand beside the section.
            m.chatContentParent = B.Grid(B.Obj("Content", At(B.Obj("ChatScroll", m.chatSection), 1200f, 600f).AddComponent<ScrollRect>().gameObject), 1);
            // The input panel holds its field and send button: a press outside it closes it (ChatManager.Update).
            At(B.Button(m.chatSection, "OpenInputButton", () => m.setInputPanel(true)), -300f, -450f);
            m.InputPanel = At(B.Obj("InputPanel", m.chatSection, false), 0f, -450f);
            ((RectTransform)m.InputPanel.transform).sizeDelta = new Vector2(800f, 120f);
            TMP_InputField input = B.Obj("ChatInput", m.InputPanel).AddComponent<TMP_InputField>();
            At(B.Button(m.InputPanel, "SendButton", () => m.SendText(input)), 300f, 0f);
            // The chat's buttons in a row along the bottom; during the cooldown the disabled button lies over the ask button.
            m.askCardButton = At(B.Button(m.chatSection, "AskCardButton", m.openAskCardsPopup), -300f, -600f).gameObject;
            m.disabledCardRequestButton = B.Button(m.askCardButton, "DisabledCardRequestButton").gameObject;
            m.disabledCardRequestButton.SetActive(false);
            m.cardRequestTimer = B.Text(m.disabledCardRequestButton, "Timer");
            // SetInitialStatus reaches for the share button's inner Button even without a club: it stays out of
            // the chat section, which is hidden then.
            m.shareReplayButton = At(B.Button(go, "ShareReplayButton", m.SendReplayMessage), -100f, -600f).gameObject;
            m.friendlyMatchButton = At(B.Button(go, "FriendlyMatchButton", m.SendMatchRequest), 100f, -600f).gameObject;
            m.eventButton = At(B.Button(m.chatSection, "EventButton", m.OpenClubEventButton), 300f, -600f).gameObject;
            m.eventButtonImage = m.eventButton.GetComponent<Image>();
            // Along the top: with a club, the club info button; without, the tabs of the search and create sections.
            m.infoButton = At(B.Button(go, "ClubInfoButton", m.OpenClubInfoButton), 300f, 750f).gameObject;
            m.boxButton = At(B.Button(go, "ClubBoxButton", m.OpenClubBoxButton), -300f, 750f).gameObject;
            m.createTabParent = At(B.Obj("CreateTabs", go), 0f, 750f);
            At(B.Button(m.createTabParent, "SearchTabButton", m.OpenSearchSection), -150f, 0f);
            At(B.Button(m.createTabParent, "CreateTabButton", m.OpenCreateSection), 150f, 0f);

            m.bgPopup = B.Obj("BgPopup", go, false);
            m.askCardPopup = At(B.Obj("AskCardPopup", go, false), 0f, -2000f);
            m.chatCardParent = B.Grid(B.Obj("Cards", B.Obj("AskCardScroll", m.askCardPopup)), 20);
            m.chatCardPrefab = ChatCardPrefab();
            m.chatTextOwnPrefab = Row<ChatTextScript>("ChatTextOwn", 0);
            m.chatTextRivalPrefab = Row<ChatTextScript>("ChatTextRival", 0);
            m.chatCardOwnPrefab = Row<ChatCardScript>("ChatCardOwn", 0, RequestRow);
            m.chatCardRivalPrefab = Row<ChatCardScript>("ChatCardRival", 0, RequestRow);
            m.chatJoinRequestPrefab = Row<ChatJoinRequestScript>("ChatJoinRequest", 0, r =>
            {
                At(B.Button(r.gameObject, "AcceptRequestButton", r.AcceptRequest), 200f, 0f);
                At(B.Button(r.gameObject, "RejectRequestButton", r.RejectRequest), 350f, 0f);
            });
            m.chatJoinMessagePrefab = Row<ChatJoinScript>("ChatJoinMessage", 1);
            m.chatLeaveMessagePrefab = Row<ChatLeaveScript>("ChatLeaveMessage", 1);
            m.chatReplayOwnPrefab = Row<ChatReplayScript>("ChatReplayOwn", 0, ReplayRow);
            m.chatReplayRivalPrefab = Row<ChatReplayScript>("ChatReplayRival", 0, ReplayRow);
            // The player cancels their own match request and plays a clubmate's.
            m.chatMatchOwnPrefab = Row<ChatMatchScript>("ChatMatchOwn", 0, r => At(B.Button(r.gameObject, "CancelMatchButton", r.CancelMatch), 200f, 0f));
            m.chatMatchRivalPrefab = Row<ChatMatchScript>("ChatMatchRival", 0, r => At(B.Button(r.gameObject, "PlayMatchButton", r.PlayMatch), 200f, 0f));

            m.searchSection = B.Obj("SearchSection", go);
            B.Add<ClanSearchManager>(m.searchSection, s =>
            {
                s.searchImputField = At(B.Obj("SearchInput", m.searchSection), -150f, 600f).AddComponent<TMP_InputField>();
                s.clearButton = At(B.Button(m.searchSection, "ClearSearchButton", s.ClearSearchText), 150f, 600f);
                s.searchButton = At(B.Button(m.searchSection, "SearchButton", s.Search), 300f, 600f);
                At(B.Button(m.searchSection, "CloseSearchButton", m.CloseSearchSection), 450f, 600f);
                // The results one under the other, each row's join button on its right.
                s.membersHolder = B.Grid(At(B.Obj("Results", m.searchSection), -250f, 450f), 1);
                s.elementPrefab = B.Prefab<ClanSearchResultElement>("ClanSearchResult", e => e.joinButton = At(B.Button(e.gameObject, "JoinButton", e.JoinButton), 400f, 0f));
            });
            m.createSection = B.Obj("CreateSection", go);
            B.Add<ClanCreateManager>(m.createSection, c =>
            {
                c.clanNameInput = B.Obj("NameInput", m.createSection).AddComponent<TMP_InputField>();
                c.clanDescInput = B.Obj("DescInput", m.createSection).AddComponent<TMP_InputField>();
                At(B.Button(m.createSection, "DecreaseStarsButton", c.DecreaseStars), -300f, 300f);
                At(B.Button(m.createSection, "IncreaseStarsButton", c.IncreaseStars), 300f, 300f);
                At(B.Button(m.createSection, "PreviousTypeButton", c.PreviousType), -300f, 150f);
                At(B.Button(m.createSection, "NextTypeButton", c.NextType), 300f, 150f);
                At(B.Button(m.createSection, "CreateClanButton", c.CreateClanButton), 0f, -150f);
                // Not enough cash: close, or close and go to the shop's cash.
                c.resourcesPopUp = At(B.Obj("ResourcesPopUp", m.createSection, false), 0f, -350f);
                At(B.Button(c.resourcesPopUp, "CloseResourcesAndGoShopButton", c.CloseResourcesAndGoShop), -150f, 0f);
                At(B.Button(c.resourcesPopUp, "CloseResourcesButton", c.CloseResourcesPopUp), 150f, 0f);
            });

            // A member row is a button: pressed, it shows its kick button to the captain (ShowKickMember).
            m.clanInfoPopUp = B.Child<ClanInfoPopUp>(go, "ClanInfoPopUp", p =>
            {
                At(p.gameObject, 0f, -3000f);
                p.membersHolder = B.Grid(At(B.Obj("Members", p.gameObject), -300f, 300f), 1);
                p.elementPrefab = B.Prefab<ClanInfoPopUpElement>("ClanInfoElement", e =>
                {
                    e.gameObject.AddComponent<Image>();
                    e.gameObject.AddComponent<Button>().onClick.AddListener(e.ShowKickMember);
                    e.kickButtonParent = B.Obj("KickButtonParent", e.gameObject, false);
                    At(B.Button(e.kickButtonParent, "KickButton", e.KickButton), 200f, 0f);
                });
                At(B.Button(p.gameObject, "CloseClubInfoButton", p.ClosePopUp), 400f, 400f);
                At(B.Button(p.gameObject, "LeaveClubButton", p.LeaveClubButton), 400f, -400f);
            }, false);
            m.clanEventPopUp = B.Child<ClanEventPopUp>(go, "ClanEventPopUp", p =>
            {
                At(p.gameObject, 0f, -4000f);
                p.elementPrefab = B.Prefab<ClanEventPopUpElement>("ClanEventElement");
                At(B.Button(p.gameObject, "CloseEventButton", p.ClosePopUp), 400f, 400f);
                At(B.Button(p.gameObject, "OpenEventRewardButton", p.OpenCurrentReward), -150f, -400f);
                At(B.Button(p.gameObject, "CloseEventRewardButton", p.CloseCurrentReward), 150f, -400f);
            }, false);
            m.clanBoxPopUp = B.Child<ClanBoxPopUp>(go, "ClanBoxPopUp", p =>
            {
                At(p.gameObject, 0f, -5000f);
                p.elementPrefab = B.Prefab<ClanBoxPopUpElement>("ClanBoxElement");
                At(B.Button(p.gameObject, "CloseBoxButton", p.ClosePopUp), 400f, 400f);
                At(B.Button(p.gameObject, "OpenBoxRewardButton", p.OpenCurrentReward), -150f, -400f);
                p.currentRewardHolder = At(B.Obj("CurrentReward", p.gameObject, false), 0f, -550f);
                At(B.Button(p.currentRewardHolder, "CloseBoxRewardButton", p.CloseCurrentReward), 150f, 0f);
            }, false);
        });
        B.Add<ClanChatManager>(B.Obj("ClanChatManager", go));
        B.Add<ClubBadgeManager>(B.Obj("ClubBadge", go));
    }

    /// <summary>A chat row prefab: the script sits on the row's child at that index (ChatManager reads it there).</summary>
    static GameObject Row<T>(string name, int index, System.Action<T> set = null) where T : Component
    {
        GameObject row = B.Prefab(name);
        if (index == 1) B.Obj("Avatar", row);
        B.Add(B.Obj("Message", row), set);
        return B.Keep(row);
    }

    /// <summary>A card request row shows the requested card as a LineupCard.</summary>
    static void RequestRow(ChatCardScript row)
    {
        row.card = ClubCard(row.gameObject).gameObject;
        row.donateButton = At(B.Button(row.gameObject, "DonateButton", row.DonateCard), 200f, 0f);
    }

    static void ReplayRow(ChatReplayScript row)
    {
        At(B.Button(row.gameObject, "ViewReplayButton", row.ViewReplay), 200f, 0f);
    }

    /// <summary>The card of a request row or of the received-cards overlay (ReceivedCardsOverlay, in the popups).</summary>
    static LineupCard ClubCard(GameObject parent)
    {
        return B.Child<LineupCard>(parent, "Card", CardStats);
    }

    /// <summary>A LineupCard's attack and defense labels, each in its holder.</summary>
    static void CardStats(LineupCard c)
    {
        c.attack = Stat<TextMeshProUGUI>(c.gameObject, "Attack");
        c.defense = Stat<TextMeshProUGUI>(c.gameObject, "Defense");
    }

    /// <summary>A card of the ask-card popup: pressed, it shows its want button (above it), which asks the club for it.</summary>
    static GameObject ChatCardPrefab()
    {
        GameObject card = B.Prefab("ChatCard");
        card.AddComponent<Image>();
        B.Add<ChatCard>(card, c =>
        {
            card.AddComponent<Button>().onClick.AddListener(c.ClickCardEvent);
            c.panelButtons = B.Obj("PanelButtons", card, false);
            c.wantButton = At(B.Button(c.panelButtons, "WantButton", c.wantButtonEvent), 0f, 150f).gameObject;
            // InitMagicCard hides the parents of the attack and defense labels.
            c.attack = Stat<Text>(card, "Attack");
            c.defense = Stat<Text>(card, "Defense");
        });
        return B.Keep(card);
    }

    /// <summary>A card's stat label inside its own holder (a magic card hides the holder).</summary>
    static T Stat<T>(GameObject card, string name) where T : Component
    {
        return B.Obj(name, B.Obj(name + "Holder", card)).AddComponent<T>();
    }
}

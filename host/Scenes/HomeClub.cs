// Scene "Home", the Club section: ChatManager with its three sections (chat, search, create), the chat row
// prefabs of each message type, the ask-card popup and its cards, and the club info, event and box popups
// with their rows. Popups start hidden; ChatManager.SetInitialStatus shows the chat or the create section.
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
            m.chatSection = B.Obj("ChatSection", go);
            // Update reads the ScrollRect around the chat rows.
            m.chatContentParent = B.Obj("Content", B.Obj("ChatScroll", m.chatSection).AddComponent<ScrollRect>().gameObject);
            // The player types into ChatInput; the send button hands the field to SendText.
            m.InputPanel = B.Obj("InputPanel", m.chatSection, false);
            TMP_InputField input = B.Obj("ChatInput", m.InputPanel).AddComponent<TMP_InputField>();
            At(B.Button(m.InputPanel, "SendButton", () => m.SendText(input)), 300f, -450f);
            // The chat's buttons in a row along the bottom.
            m.askCardButton = At(B.Button(m.chatSection, "AskCardButton", m.openAskCardsPopup), -300f, -600f).gameObject;
            m.disabledCardRequestButton = B.Obj("DisabledCardRequestButton", m.askCardButton, false);
            m.cardRequestTimer = B.Text(m.disabledCardRequestButton, "Timer");
            // SetInitialStatus reaches for the share button's inner Button even without a club: it stays out of
            // the chat section, which is hidden then.
            m.shareReplayButton = At(B.Button(go, "ShareReplayButton", m.SendReplayMessage), -100f, -600f).gameObject;
            m.friendlyMatchButton = At(B.Button(go, "FriendlyMatchButton", m.SendMatchRequest), 100f, -600f).gameObject;
            m.eventButton = At(B.Button(m.chatSection, "EventButton", m.OpenClubEventButton), 300f, -600f).gameObject;
            m.eventButtonImage = m.eventButton.GetComponent<Image>();

            m.bgPopup = B.Obj("BgPopup", go, false);
            m.askCardPopup = B.Obj("AskCardPopup", go, false);
            m.chatCardParent = B.Obj("Cards", B.Obj("AskCardScroll", m.askCardPopup));
            m.chatCardPrefab = ChatCardPrefab();
            m.chatTextOwnPrefab = Row<ChatTextScript>("ChatTextOwn", 0);
            m.chatTextRivalPrefab = Row<ChatTextScript>("ChatTextRival", 0);
            m.chatCardOwnPrefab = Row<ChatCardScript>("ChatCardOwn", 0, RequestRow);
            m.chatCardRivalPrefab = Row<ChatCardScript>("ChatCardRival", 0, RequestRow);
            m.chatJoinRequestPrefab = Row<ChatJoinRequestScript>("ChatJoinRequest", 0);
            m.chatJoinMessagePrefab = Row<ChatJoinScript>("ChatJoinMessage", 1);
            m.chatLeaveMessagePrefab = Row<ChatLeaveScript>("ChatLeaveMessage", 1);
            m.chatReplayOwnPrefab = Row<ChatReplayScript>("ChatReplayOwn", 0);
            m.chatReplayRivalPrefab = Row<ChatReplayScript>("ChatReplayRival", 0);
            m.chatMatchOwnPrefab = Row<ChatMatchScript>("ChatMatchOwn", 0);
            m.chatMatchRivalPrefab = Row<ChatMatchScript>("ChatMatchRival", 0);

            m.searchSection = B.Obj("SearchSection", go);
            B.Add<ClanSearchManager>(m.searchSection, s => s.elementPrefab = B.Prefab<ClanSearchResultElement>("ClanSearchResult"));
            m.createSection = B.Obj("CreateSection", go);
            B.Add<ClanCreateManager>(m.createSection, c =>
            {
                c.clanNameInput = B.Obj("NameInput", m.createSection).AddComponent<TMP_InputField>();
                c.clanDescInput = B.Obj("DescInput", m.createSection).AddComponent<TMP_InputField>();
                c.resourcesPopUp = B.Obj("ResourcesPopUp", m.createSection, false);
            });

            // A member row's kick button shows when the captain taps the row (ShowKickMember).
            m.clanInfoPopUp = B.Child<ClanInfoPopUp>(go, "ClanInfoPopUp", p => p.elementPrefab = B.Prefab<ClanInfoPopUpElement>("ClanInfoElement", e =>
            {
                e.kickButtonParent = B.Obj("KickButtonParent", e.gameObject, false);
                B.Button(e.kickButtonParent, "KickButton", e.KickButton);
            }), false);
            m.clanEventPopUp = B.Child<ClanEventPopUp>(go, "ClanEventPopUp", p => p.elementPrefab = B.Prefab<ClanEventPopUpElement>("ClanEventElement"), false);
            m.clanBoxPopUp = B.Child<ClanBoxPopUp>(go, "ClanBoxPopUp", p => p.elementPrefab = B.Prefab<ClanBoxPopUpElement>("ClanBoxElement"), false);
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
        row.donateButton = B.Button(row.gameObject, "DonateButton", row.DonateCard);
    }

    /// <summary>The card of a request row or of the received-cards overlay (ReceivedCardsOverlay, in the popups).</summary>
    static LineupCard ClubCard(GameObject parent)
    {
        return B.Child<LineupCard>(parent, "Card", c => { c.attack = Stat<TextMeshProUGUI>(c.gameObject, "Attack"); c.defense = Stat<TextMeshProUGUI>(c.gameObject, "Defense"); });
    }

    /// <summary>A card of the ask-card popup; its want button asks the club for it.</summary>
    static GameObject ChatCardPrefab()
    {
        GameObject card = B.Prefab("ChatCard");
        B.Add<ChatCard>(card, c =>
        {
            c.panelButtons = B.Obj("PanelButtons", card, false);
            c.wantButton = B.Button(c.panelButtons, "WantButton", c.wantButtonEvent).gameObject;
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

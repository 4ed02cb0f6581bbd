// Scene "Home", the hub: the header with its settings popup, the news, offer wall and Play Games buttons,
// the footer laid out along the bottom (a drag across it is a swipe), the popups of the season ranking, the
// season-end and header rewards, the news, the goalkeeper choice and the rating, and the division browser
// with its stadiums and division info popup. Buttons are wired as in the scene; popups start hidden.
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

static partial class HomeScene
{
    // SettingsPopUpManager.languageSelect and GetLanguageIndex: en fr pt es it de ar hr tr, in index order.
    static readonly string[] Languages = { "English", "Français", "Português", "Español", "Italiano", "Deutsch", "العربية", "Hrvatski", "Türkçe" };

    // The division browser's swipe clips (DivisionSection triggers "MoveLeft"/"MoveRight") end with the event
    // settingsAfterMove, after this many seconds.
    const float DivisionSwipeClip = 0.5f;

    // The keeper popup's clips (in and out) last this long.
    const float KeeperPopUpClip = 0.3f;

    /// <summary>The music, awake before the Home section announces itself (MusicManager starts playing then).</summary>
    static void Music()
    {
        GameObject go = B.Obj("Music");
        B.Add<MusicManager>(go, m => m.mySource = go.AddComponent<AudioSource>());
    }

    static HeaderMenu Header(GameObject canvas)
    {
        GameObject go = At(B.Obj("Header", canvas), 0f, 900f);   // along the top, its buttons beside its labels
        return B.Add<HeaderMenu>(go, h =>
        {
            h.homeBackButton = At(B.Button(go, "HomeBackButton", () => Object.FindObjectOfType<SectionManager>().GoHome()), -400f, 0f).gameObject;
            h.facebookButton = At(B.Button(go, "FacebookConnectButton", h.FacebookConnect), 250f, 0f).gameObject;
            At(B.Button(go, "SettingsButton", h.showSettingsPopUp), 400f, 0f);
            h.settingsPopUp = At(Settings(go), 0f, 1500f);
            // The keeper button shows the keeper popup, whose button opens the keeper selector; the popup's clips
            // show its content while the Animator's ShowPopUp is true and hide it when it turns false.
            At(B.Button(go, "KeeperButton", h.ShowKeeperPopUp), -200f, 0f);
            h.KeeperPopUp = At(B.Obj("KeeperPopUp", go), -200f, -200f);
            GameObject content = B.Obj("Content", h.KeeperPopUp, false);
            B.Button(content, "ChangeKeeperButton", () => Object.FindObjectOfType<KeeperSelectorManager>().OpenSelector());
            Animator clips = h.KeeperPopUp.AddComponent<Animator>();
            h.KeeperPopUp.AddComponent<Clip>();
            clips.AddEvent("ShowPopUp=true", KeeperPopUpClip, "Show", content);
            clips.AddEvent("ShowPopUp=false", KeeperPopUpClip, "Hide", content);
        });
    }

    /// <summary>The settings popup, hidden; its Start runs when HeaderMenu first shows it.</summary>
    static SettingsPopUpManager Settings(GameObject parent)
    {
        GameObject go = B.Obj("SettingsPopUp", parent, false);
        return B.Add<SettingsPopUpManager>(go, s =>
        {
            s.popUpSettings = go;
            // Its buttons in a column, the language list beside them.
            s.facebookButton = At(B.Button(go, "FacebookLoginButton", s.facebookBtn), 0f, 450f);
            s.musicOnButton = At(B.Button(go, "MusicOnButton", s.MusicOnBtn), -150f, 300f);
            s.musicOffButton = At(B.Button(go, "MusicOffButton", s.MusicOffBtn), 150f, 300f);
            s.effectsOnButton = At(B.Button(go, "EffectsOnButton", s.EffectsOnBtn), -150f, 150f);
            s.effectsOffButton = At(B.Button(go, "EffectsOffButton", s.EffectsOffBtn), 150f, 150f);
            At(B.Button(go, "SupportButton", s.OpenSupport), 0f, -150f);
            At(B.Button(go, "CloseButton", s.CloseBtn), 0f, -300f);
            s.languageButton = At(B.Button(go, "LanguageButton", s.languageBtn), 0f, -450f);
            s.selectLanguage = At(B.Obj("SelectLanguage", go), 600f, 0f);
            s.languages = new Image[Languages.Length];
            for (int i = 0; i < Languages.Length; i++)
            {
                int index = i;
                GameObject row = At(B.Obj("Language" + i, s.selectLanguage), 0f, 480f - 120f * i);
                s.languages[i] = row.AddComponent<Image>();
                row.AddComponent<Button>().onClick.AddListener(() => s.languageSelect(index));
                B.Text(row, "Label", Languages[i]);
            }
        });
    }

    /// <summary>The buttons footer: one per section along the bottom of the screen.</summary>
    static void Footer(GameObject footer, SectionManager sections, MenuSection[] order)
    {
        for (int i = 0; i < order.Length; i++)
        {
            MenuSection s = order[i];
            B.Button(footer, s.name + "Button", () => sections.LoadSection(s)).transform.localPosition = new Vector3(-400 + 200 * i, -900, 0);
        }
    }

    /// <summary>
    /// The Home section's news button and HomeManager's offer wall and Play Games buttons, in a row above the
    /// boxes; below it the season and tutorial buttons; the Play button below the boxes.
    /// </summary>
    static void HubPanel(GameObject panel, HomeManager m, SectionManager sections)
    {
        At(B.Button(panel, "PlayButton", m.PlayButton), 0f, -600f);
        At(B.Button(panel, "SeasonButton", () => Object.FindObjectOfType<SeasonUserRankingManager>().GetDataAndOpen()), -100f, 350f);
        At(B.Button(panel, "TutorialButton", sections.LoadTutorial), 100f, 350f);
        GameObject news = B.Obj("NewsButton", panel);
        B.Add<NewsButtonManager>(news, n =>
        {
            n.buttonHolder = B.Button(news, "OpenNewsButton", n.OpenNews).gameObject;
            // The unread badge sits on the button.
            n.badgeHolder = B.Obj("Badge", n.buttonHolder);
            n.number = B.Text(n.badgeHolder, "Number");
        });
        m.freeCoinsButton = B.Button(panel, "FreeCoinsButton", m.OpenOfferWall).gameObject;
        m.playServicesLoginBtn = B.Button(panel, "PlayGamesButton", m.LoadPlayServices).gameObject;
        m.leaderBoardBtn = B.Button(panel, "LeaderboardButton", m.LoadLeaderBoard).gameObject;
        m.achievmenetsBtn = B.Button(panel, "AchievementsButton", m.LoadAchievements).gameObject;
        GameObject[] row = { news, m.freeCoinsButton, m.playServicesLoginBtn, m.leaderBoardBtn, m.achievmenetsBtn };
        for (int i = 0; i < row.Length; i++) row[i].transform.localPosition = new Vector3(-400 + 200 * i, 500, 0);
    }

    static GameObject Hidden(GameObject parent, string name) { return B.Obj(name, parent, false); }

    static void HubPopUps(GameObject popups)
    {
        GameObject ranking = B.Obj("SeasonUserRanking", popups);
        B.Add<SeasonUserRankingManager>(ranking, m =>
        {
            m.holder = Hidden(ranking, "Holder");
            m.darkBg = Hidden(ranking, "DarkBg");
            m.membersHolder = B.Grid(B.Obj("Members", m.holder), 1);
            m.elementPrefab = B.Prefab<SeasonUserRankingElement>("SeasonUserRankingElement");
            At(B.Button(m.holder, "RankRewardsButton", () => SeasonRankManager.instance.Open()), 0f, 400f);
            At(B.Button(m.holder, "CloseButton", m.ClosePopUp), 400f, 400f);
        });
        GameObject ranks = B.Obj("SeasonRank", popups);
        B.Add<SeasonRankManager>(ranks, m =>
        {
            m.holder = Hidden(ranks, "Holder");
            m.darkBg = Hidden(ranks, "DarkBg");
            m.darkBgBox = Hidden(ranks, "DarkBgBox");
            m.popUpBoxHolder = Hidden(ranks, "BoxPopUp");
            // The ranks one under the other, left of the popup's own pictures and labels and of MyRewardButton.
            m.membersHolder = B.Grid(At(B.Obj("Ranges", m.holder), -400f, 200f), 1);
            m.elementPrefab = B.Prefab<SeasonRankElement>("SeasonRankElement", e => B.Button(e.gameObject, "BoxButton", e.OpenBoxPopUp));
            m.rankImages = B.Blanks(6);   // indexed by rank level 0..5
            At(B.Button(m.holder, "MyRewardButton", m.OpenMyBoxRewardPopUp), 0f, -400f);
            At(B.Button(m.holder, "CloseButton", m.ClosePopUp), 400f, 400f);
            At(B.Button(m.popUpBoxHolder, "CloseButton", m.ClosePopUpBox), 400f, 400f);
        });
        GameObject end = B.Obj("SeasonEndReward", popups);
        B.Add<SeasonEndRewardManager>(end, m =>
        {
            m.bg = Hidden(end, "Bg");
            m.holder = Hidden(end, "Holder");
            At(B.Button(m.holder, "OpenRewardButton", m.OpenReward), 0f, -300f);
            At(B.Button(m.holder, "CloseButton", m.Close), 400f, 400f);
        });
        GameObject reward = B.Obj("RewardOverlay", popups);
        B.Add<RewardOverlayManager>(reward, m =>
        {
            m.bg = Hidden(reward, "Bg");
            m.holder = Hidden(reward, "Holder");
            At(B.Button(m.holder, "CloseButton", m.Close), 400f, 400f);
        });
        GameObject news = B.Obj("News", popups);
        B.Add<NewsManager>(news, m =>
        {
            m.holder = Hidden(news, "Holder");
            m.newsHolder = B.Grid(At(B.Obj("List", m.holder), -400f, 200f), 1);   // left of the popup's own labels
            m.elementPrefab = B.Prefab<NewsElement>("NewsElement", e => B.Button(e.gameObject, "LinkButton", e.OpenLink));
            m.newsImageTypes = B.Blanks(3);   // indexed by NewsType - 1
            At(B.Button(m.holder, "CloseButton", m.Close), 400f, 400f);
        });
        GameObject keepers = B.Obj("KeeperSelector", popups);
        B.Add<KeeperSelectorManager>(keepers, m =>
        {
            // A popup over the screen (the popups are drawn last): its background covers the header and the section.
            m.panelHolder = At(Hidden(keepers, "Panel"), 0f, -PopUpsAt.y);
            ((RectTransform)m.panelHolder.transform).sizeDelta = new Vector2(2000f, 2000f);
            m.panelHolder.AddComponent<Image>();
            m.gridHolder = B.Grid(At(B.Obj("Grid", m.panelHolder), 0f, -200f), 4).transform;
            m.keeperPrefab = B.Prefab<KeeperGridItem>("KeeperGridItem", k => B.Button(k.gameObject, "SelectKeeperButton", () => k.SetSelected(true)));
            At(B.Button(m.panelHolder, "CloseButton", m.Close), 400f, 400f);
        });
        GameObject rate = B.Obj("Rate", popups);
        B.Add<RateManager>(rate, m =>
        {
            m.darkBg = Hidden(rate, "DarkBg");
            m.askObject = Hidden(rate, "Ask");
            // Each answer's two buttons side by side.
            At(B.Button(m.askObject, "YesButton", m.RatePossitive), -150f, -300f);
            At(B.Button(m.askObject, "NoButton", m.RateNegative), 150f, -300f);
            m.possitiveObject = Hidden(rate, "Positive");
            At(B.Button(m.possitiveObject, "RateButton", m.GoToStoreAndRate), -150f, -300f);
            At(B.Button(m.possitiveObject, "LaterButton", m.RateLaterFromPossitive), 150f, -300f);
            m.negativeObject = Hidden(rate, "Negative");
            At(B.Button(m.negativeObject, "SupportButton", m.RateNegativeToZendesk), -150f, -300f);
            At(B.Button(m.negativeObject, "LaterButton", m.RateLaterFromNegative), 150f, -300f);
        });
    }

    // ------------------------------------------------------------------ divisions

    /// <summary>
    /// The division browser: two panels (the shown one and the one swiped in) that hand stadiums and cards
    /// over through shared holders, the arrows, the division info popup and the player info popup.
    /// </summary>
    static DivisionSectionManager DivisionManager(GameObject parent, DivisionSection section, GameObject cardInfo)
    {
        Animator anim = section.GetComponent<Animator>();
        anim.AddEvent("MoveLeft", DivisionSwipeClip, "settingsAfterMove");
        anim.AddEvent("MoveRight", DivisionSwipeClip, "settingsAfterMove");
        GameObject go = B.Obj("DivisionSectionManager", parent, false);
        return B.Add<DivisionSectionManager>(go, d =>
        {
            d.divSection = section;
            d.popUpPlayerInfo = cardInfo;
            // Stadiums waiting to be shown (the neighbours) and the ones handed from panel to panel.
            d.extraStadiumsParent = B.Obj("ExtraStadiums", go);
            GameObject main = B.Obj("MainStadiums", go);
            d.mypanel = DivisionPanel(go, "Panel1", main, d.extraStadiumsParent);
            d.mypanel2 = DivisionPanel(go, "Panel2", main, d.extraStadiumsParent);
            // The swiped-in panel's cards are carried over to the shown panel.
            d.cardParent = d.mypanel.GetComponent<DivisionObjectScript>().cardParent;
            // openArrows shows child 0 (towards division 9) and child 1 (towards division 1).
            d.arrowsParent = B.Obj("Arrows", go);
            At(B.Button(d.arrowsParent, "LeftArrow", section.MoveLeft), -400f, 0f);
            At(B.Button(d.arrowsParent, "RightArrow", section.MoveRight), 400f, 0f);
            At(B.Button(go, "DivisionInfoButton", d.openDivisionInfo), 0f, 400f);
            d.popUpPlayerInfoParent = Hidden(go, "PopUps");
            At(B.Button(d.popUpPlayerInfoParent, "CloseButton", d.closePopUp), 0f, -400f);
            d.popUpDivisionInfo = Hidden(d.popUpPlayerInfoParent, "PopUpDivisionInfo");
            B.Add<PopupDivisionScript>(d.popUpDivisionInfo, p =>
            {
                p.boxImages = Images(d.popUpDivisionInfo, "BoxImage", 3);
                p.boxCardNumberTexts = new List<TextMeshProUGUI>(B.Children<TextMeshProUGUI>(d.popUpDivisionInfo, "BoxCards", 3));
            });
            B.Add<DivisionOverlayScript>(d.divOverlay = Hidden(go, "DivisionOverlay"));
        });
    }

    static GameObject DivisionPanel(GameObject parent, string name, GameObject main, GameObject extra)
    {
        GameObject go = B.Obj(name, parent);
        B.Add<DivisionObjectScript>(go, d =>
        {
            d.mainStadium = main;
            d.extraStadiumsParent = extra;
            // setCardsPosition moves the cards' holder; the cards lie apart in it, four a row, each showing its info.
            d.cardPositioningParent = B.Obj("CardPositioning", go);
            d.cardParent = B.Grid(At(B.Obj("Cards", d.cardPositioningParent), 0f, -200f), 4);
            d.cardLineupPrefab = B.Prefab<LineupCard>("DivisionCard", DivisionCard);
            d.cardLineupLockedPrefab = B.Prefab<LineupCard>("DivisionCardLocked", DivisionCard);
        }, "stadiumObject");
        return go;
    }

    /// <summary>A division's card: its stats in holders (a skill card hides them), pressed it shows its info.</summary>
    static void DivisionCard(LineupCard c)
    {
        CardStats(c);   // HomeClub.cs
        B.Button(c.gameObject, "CardInfoButton", c.ShowInfoDivision);
    }
}

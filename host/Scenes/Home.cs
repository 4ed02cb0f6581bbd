// Scene "Home": the menu with its header, the five sections (Home, Shop, Lineup, Club, Division) and
// their managers, the popups and reward animations, the resource pool and its generators. Section panels
// start shown, as laid out in the scene; SectionManager hides and shows them. Popups and animations start
// hidden where their scripts show them.
using UnityEngine;
using UnityEngine.UI;
using TMPro;

static class HomeScene
{
    // Shop tiles, one per item of the server stand-in's shop (stubs/GameServer/data.json): ShopManager fills
    // each grid's children by index from the shop data.
    const int CashTiles = 3, BoxTiles = 4, CardTiles = 6, CoinTiles = 4;
    // Box slots: BoxController.id matches the server's match_box ids 1..4.
    const int BoxSlots = 4;

    public static void Build()
    {
        GameObject canvas = B.Canvas("Canvas");
        B.Canvas("CanvasOverlay");
        GameObject camera = B.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        HeaderMenu header = Header(canvas);
        GameObject popups = B.Obj("PopUps", canvas);
        LineupPlayerPopUp lineupPopUp = LineupPopUp(popups);
        GameObject shopCardInfo = ShopCardInfo(popups, "PlayerInfoPopUp");

        // Sections share one holder that SectionManager moves; each one's content is its panel.
        GameObject holder = B.Obj("Sections", canvas);
        HomeSection home = Section<HomeSection>(holder, "Home", HomePanel);
        ShopSection shop = Section<ShopSection>(holder, "Shop", p => ShopPanel(p, shopCardInfo));
        LineupSection lineup = Section<LineupSection>(holder, "Lineup", p => LineupPanel(p, lineupPopUp));
        ChatSection club = Section<ChatSection>(holder, "Club", p => ClubPanel(p, shopCardInfo));
        DivisionSection division = Section<DivisionSection>(holder, "Division", p => { });
        division.dsm = DivisionManager(division.gameObject, division, shopCardInfo);
        B.Fill(division);
        home.registerPopUp = RegisterScene.Panel(home.panel, false).gameObject;
        home.lineupTutorialPopUp = B.Obj("LineupTutorialPopUp", home.panel, false);
        B.Fill(home);

        // The footer: one button per section.
        GameObject footer = B.Obj("Footer", canvas);
        SectionManager sections = B.Add<SectionManager>(footer, m =>
        {
            m.holder = holder;
            m.home = home; m.shop = shop; m.lineup = lineup; m.chat = club; m.division = division;
        });
        foreach (MenuSection s in new MenuSection[] { home, shop, lineup, club, division })
            B.Button(footer, s.name + "Button", () => sections.LoadSection(s));
        B.Add<FooterSpinner>(B.Obj("FooterSpinner", footer));

        Popups(popups, header);

        GameObject managers = B.Obj("HomeManager");
        B.Add<HomeManager>(managers, m =>
        {
            m.animationLvlUp = Animated<LevelUpAnimation>(popups, "LevelUpAnimation");
            m.slotsFullWindow = B.Obj("SlotsFullWindow", popups, false);
        });
        B.Add<HomeSoundManager>(managers);
        B.Add<MusicManager>(managers, m => m.mySource = managers.AddComponent<AudioSource>());

        // Flying coins, cash, experience, stars and balls (found as "PoolManager").
        GameObject pool = B.Obj("PoolManager");
        B.Add<ObjectPoolManager>(pool, p =>
        {
            p.pooledAmount = 10;
            p.coinPrefab = B.Keep(B.Prefab("Coin"));
            p.cashPrefab = B.Keep(B.Prefab("Cash"));
            p.ballPrefab = B.Keep(B.Prefab("Ball"));
            p.experiencePrefab = B.Prefab<ExperienceMovement>("Experience");
            p.starPrefab = B.Prefab<StarMovement>("Star");
        });
        B.Add<ExperienceGenerator>(pool);
        B.Add<StarGenerator>(pool);
        B.Add<CashGenerator>(pool, g => g.cashBar = header.cash.gameObject);
        B.Add<CoinGenerator>(pool, g => g.coinBar = header.coins.gameObject);
        B.Add<BallGenerator>(pool);
    }

    static T Section<T>(GameObject holder, string name, System.Action<GameObject> content) where T : MenuSection
    {
        GameObject go = B.Obj(name, holder);
        go.AddComponent<Animator>();   // MoveIn/MoveOut/MoveLeft/MoveRight triggers
        T section = go.AddComponent<T>();
        section.panel = B.Obj("Panel", go);
        content(section.panel);
        return section;
    }

    /// <summary>An object with an Animator and T, hidden until its script shows it.</summary>
    static T Animated<T>(GameObject parent, string name, System.Action<T> set = null) where T : Component
    {
        GameObject go = B.Obj(name, parent, false);
        go.AddComponent<Animator>();
        return B.Add(go, set);
    }

    static HeaderMenu Header(GameObject canvas)
    {
        GameObject go = B.Obj("Header", canvas);
        return B.Add<HeaderMenu>(go, h =>
        {
            h.settingsPopUp = Settings(go);
            h.KeeperPopUp = B.Obj("KeeperPopUp", go);
            h.KeeperPopUp.AddComponent<Animator>();
        });
    }

    /// <summary>The settings popup, hidden; its Start runs when HeaderMenu first shows it.</summary>
    static SettingsPopUpManager Settings(GameObject parent)
    {
        GameObject go = B.Obj("SettingsPopUp", parent, false);
        return B.Add<SettingsPopUpManager>(go, s =>
        {
            s.popUpSettings = go;
            // One entry per language of GetLanguageIndex: en fr pt es it de ar hr.
            s.languages = new Image[8];
            for (int i = 0; i < s.languages.Length; i++)
            {
                s.languages[i] = B.Obj("Language" + i, go).AddComponent<Image>();
                B.Text(s.languages[i].gameObject, "Label");
            }
        });
    }

    // ------------------------------------------------------------------ sections

    static void HomePanel(GameObject panel)
    {
        for (int i = 1; i <= BoxSlots; i++)
            B.Add<BoxController>(B.Obj("BoxSlot" + i, panel), b => { b.id = i; b.anim = b.gameObject.AddComponent<Animator>(); });
        B.Add<FreeBoxController>(B.Obj("FreeBox", panel));
        B.Add<GoalBoxController>(B.Obj("GoalBox", panel), b => b.anim = b.gameObject.AddComponent<Animator>());
        B.Add<VideoBoxController>(B.Obj("VideoBox", panel), b => b.anim = b.gameObject.AddComponent<Animator>());
        B.Add<NewsButtonManager>(B.Obj("NewsButton", panel));
        B.Add<FriendlyMatchHomePanel>(B.Obj("FriendlyMatchPanel", panel));
    }

    static void ShopPanel(GameObject panel, GameObject cardInfo)
    {
        GameObject go = B.Obj("ShopManager", panel);
        B.Add<ShopManager>(go, m =>
        {
            m.colors = new Color[4];
            // MoveToCash scrolls the ScrollRect that holds the content.
            m.scrollContent = B.Obj("Content", B.Obj("Scroll", go).AddComponent<ScrollRect>().gameObject);
            m.CashGrid = Grid(m.scrollContent, "CashGrid", CashTiles);
            m.BoxesGrid = Grid(m.scrollContent, "BoxesGrid", BoxTiles);
            m.NormalCardsGrid = Grid(m.scrollContent, "NormalCardsGrid", CardTiles);
            m.SundayCardsGrid = Grid(m.scrollContent, "SundayCardsGrid", CardTiles);
            m.CoinsGrid = Grid(m.scrollContent, "CoinsGrid", CoinTiles);
            m.detailedPopUpHolder = B.Obj("DetailedPopUp", go, false);
            m.detailedPopUpHolder.AddComponent<Animator>();
            B.Add<DetailedShopPopupScript>(m.detailedPopUpHolder, d =>
            {
                d.colors = new Color[4];
                d.extraMagicMainImages = Images(m.detailedPopUpHolder, "ExtraMagicImage", 4);
                d.extraMagicRarities = Images(m.detailedPopUpHolder, "ExtraMagicRarity", 4);
                d.extraplayerRarityBG = Images(m.detailedPopUpHolder, "ExtraPlayerRarityBG", 4);
                d.extraplayerRarityBorder = Images(m.detailedPopUpHolder, "ExtraPlayerRarityBorder", 4);
            });
            m.popUpPlayerInfo = cardInfo;
        });
        B.Add<OfferManager>(B.Obj("OfferManager", go), o =>
        {
            o.smallItemPrefab = B.Prefab<OfferItem>("OfferItemSmall");
            o.bigItemPrefab = B.Prefab<OfferItem>("OfferItemBig");
            o.plusItemPrefab = B.Keep(B.Prefab("OfferItemPlus"));
        });
    }

    static GameObject Grid(GameObject parent, string name, int tiles)
    {
        GameObject grid = B.Obj(name, parent);
        for (int i = 0; i < tiles; i++) B.Add<ShopItem>(B.Obj("Item" + i, grid));
        return grid;
    }

    static System.Collections.Generic.List<Image> Images(GameObject parent, string name, int count)
    {
        return new System.Collections.Generic.List<Image>(B.Children<Image>(parent, name, count));
    }

    static void LineupPanel(GameObject panel, LineupPlayerPopUp popUp)
    {
        GameObject go = B.Obj("LineUpManager", panel);
        B.Add<LineUpManager>(go, m =>
        {
            m.cardLineup = B.Prefab<LineupCard>("LineupCard");
            m.cardLocked = B.Prefab<LockedCards>("LockedCard");
            m.playerInfoPopUp = popUp;
            m.playerInfoNotOwned = ShopCardInfo(go, "PlayerInfoNotOwned");
            m.scroll = B.Obj("Scroll", go).AddComponent<ScrollRect>();
        });
        B.Add<SortingButton>(B.Obj("SortingButton", go), s => B.Text(s.gameObject, "Label"));
        B.Add<LineupTutorialManager>(B.Obj("LineupTutorialManager", go), t =>
        {
            t.sequencesHolder = B.Obj("Sequences", t.gameObject);
            B.Add<SelectNotLinedUpCardSequence>(B.Obj("SelectCard", t.sequencesHolder, false));
            B.Add<PressUseButtonSequence>(B.Obj("PressUse", t.sequencesHolder, false));
            B.Add<ChangePlayerSequence>(B.Obj("ChangePlayer", t.sequencesHolder, false));
            t.headerCover = B.Obj("HeaderCover", t.gameObject, false);
        });
    }

    static void ClubPanel(GameObject panel, GameObject cardInfo)
    {
        GameObject go = B.Obj("ChatManager", panel);
        B.Add<ChatManager>(go, m =>
        {
            m.playerInfoPopup = cardInfo.GetComponent<PopUpPlayerShop>();
            // Update reads the ScrollRect around the chat rows.
            m.chatContentParent = B.Obj("Content", B.Obj("ChatScroll", go).AddComponent<ScrollRect>().gameObject);
            m.chatCardParent = B.Obj("Cards", B.Obj("AskCardScroll", go));
            m.chatCardPrefab = B.Prefab<ChatCard>("ChatCard");
            m.chatTextOwnPrefab = Row<ChatTextScript>("ChatTextOwn", 0);
            m.chatTextRivalPrefab = Row<ChatTextScript>("ChatTextRival", 0);
            m.chatCardOwnPrefab = Row<ChatCardScript>("ChatCardOwn", 0);
            m.chatCardRivalPrefab = Row<ChatCardScript>("ChatCardRival", 0);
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
            B.Add<ClanCreateManager>(m.createSection);
            m.clanInfoPopUp = B.Child<ClanInfoPopUp>(go, "ClanInfoPopUp", p => p.elementPrefab = B.Prefab<ClanInfoPopUpElement>("ClanInfoElement"));
            m.clanEventPopUp = B.Child<ClanEventPopUp>(go, "ClanEventPopUp", p => p.elementPrefab = B.Prefab<ClanEventPopUpElement>("ClanEventElement"));
            m.clanBoxPopUp = B.Child<ClanBoxPopUp>(go, "ClanBoxPopUp", p => p.elementPrefab = B.Prefab<ClanBoxPopUpElement>("ClanBoxElement"));
            // Buttons whose label or inner button the script reaches for.
            m.shareReplayButton = B.Button(go, "ShareReplayButton").gameObject;
            m.friendlyMatchButton = B.Button(go, "FriendlyMatchButton").gameObject;
        });
        B.Add<ClanChatManager>(B.Obj("ClanChatManager", go));
        B.Add<ClubBadgeManager>(B.Obj("ClubBadge", go));
    }

    /// <summary>A chat row prefab: the script sits on the row's child at that index (ChatManager reads it there).</summary>
    static GameObject Row<T>(string name, int index) where T : Component
    {
        GameObject row = B.Prefab(name);
        if (index == 1) B.Obj("Avatar", row);
        B.Add<T>(B.Obj("Message", row));
        return B.Keep(row);
    }

    static DivisionSectionManager DivisionManager(GameObject parent, DivisionSection section, GameObject cardInfo)
    {
        GameObject go = B.Obj("DivisionSectionManager", parent, false);
        return B.Add<DivisionSectionManager>(go, d =>
        {
            d.divSection = section;
            d.popUpPlayerInfo = cardInfo;
            d.mypanel = DivisionPanel(go, "Panel1");
            d.mypanel2 = DivisionPanel(go, "Panel2");
            // openArrows shows child 0 (towards division 9) and child 1 (towards division 1).
            d.arrowsParent = B.Obj("Arrows", go);
            B.Button(d.arrowsParent, "LeftArrow", section.MoveLeft);
            B.Button(d.arrowsParent, "RightArrow", section.MoveRight);
            d.popUpDivisionInfo = B.Obj("PopUpDivisionInfo", go, false);
            B.Add<PopupDivisionScript>(d.popUpDivisionInfo, p =>
            {
                p.boxImages = Images(d.popUpDivisionInfo, "BoxImage", 3);
                p.boxCardNumberTexts = new System.Collections.Generic.List<TextMeshProUGUI>(B.Children<TextMeshProUGUI>(d.popUpDivisionInfo, "BoxCards", 3));
            });
            B.Add<DivisionOverlayScript>(d.divOverlay = B.Obj("DivisionOverlay", go, false));
        });
    }

    static GameObject DivisionPanel(GameObject parent, string name)
    {
        GameObject go = B.Obj(name, parent);
        B.Add<DivisionObjectScript>(go, d =>
        {
            d.cardLineupPrefab = B.Prefab<LineupCard>("DivisionCard");
            d.cardLineupLockedPrefab = B.Prefab<LineupCard>("DivisionCardLocked");
        }, "stadiumObject");
        return go;
    }

    // ------------------------------------------------------------------ popups

    static void Popups(GameObject popups, HeaderMenu header)
    {
        // Must be active: box taps find it with FindObjectOfType.
        B.Add<BoxPopUpController>(B.Obj("BoxPopUp", popups));
        B.Add<BoxOpenListener>(B.Obj("BoxOpenListener", popups), l => l.holder = Animated<BoxOpenAnimation>(popups, "BoxOpenAnimation", a =>
        {
            a.upgradeText = B.Text(a.gameObject, "UpgradeText").gameObject;
            a.upgradeText.AddComponent<CanvasGroup>();
            a.playerAnim = Animated<CardPlayerRewardAnimation>(a.gameObject, "PlayerReward");
            a.magicAnim = Animated<CardMagicRewardAnimation>(a.gameObject, "MagicReward");
            a.cashAnim = Animated<CashRewardAnimation>(a.gameObject, "CashReward");
            a.coinsAnim = Animated<CoinsRewardAnimation>(a.gameObject, "CoinsReward");
        }));
        B.Add<PlayerLevelUpListener>(B.Obj("PlayerLevelUpListener", popups), l => l.holder = Animated<PlayerLevelUpAnimation>(popups, "PlayerLevelUp"));
        B.Add<MagicLevelUpListener>(B.Obj("MagicLevelUpListener", popups), l => l.holder = Animated<MagicLevelUpAnimation>(popups, "MagicLevelUp"));
        B.Add<SeasonUserRankingManager>(B.Obj("SeasonUserRanking", popups), m => m.elementPrefab = B.Prefab<SeasonUserRankingElement>("SeasonUserRankingElement"));
        B.Add<SeasonRankManager>(B.Obj("SeasonRank", popups), m =>
        {
            m.elementPrefab = B.Prefab<SeasonRankElement>("SeasonRankElement");
            m.rankImages = B.Blanks(6);   // indexed by rank level 0..5
        });
        B.Add<SeasonEndRewardManager>(B.Obj("SeasonEndReward", popups));
        B.Add<RewardOverlayManager>(B.Obj("RewardOverlay", popups));
        B.Add<NewsManager>(B.Obj("News", popups), m =>
        {
            m.elementPrefab = B.Prefab<NewsElement>("NewsElement");
            m.newsImageTypes = B.Blanks(3);   // indexed by NewsType - 1
        });
        B.Add<KeeperSelectorManager>(B.Obj("KeeperSelector", popups), m => m.keeperPrefab = B.Prefab<KeeperGridItem>("KeeperGridItem"));
        B.Add<RateManager>(B.Obj("Rate", popups));
        B.Add<ReceivedCardsOverlay>(B.Obj("ReceivedCards", popups), o => o.card = B.Child<LineupCard>(o.gameObject, "Card"));
        B.Add<SkillInfoPopUp>(B.Obj("SkillInfoPopUp", popups), s => s.elementPrefab = B.Keep(B.Prefab("SkillInfoElement")));
    }

    static LineupPlayerPopUp LineupPopUp(GameObject parent)
    {
        GameObject go = B.Obj("LineupPlayerPopUp", parent, false);
        return B.Add<LineupPlayerPopUp>(go, p =>
        {
            p.progressManager = B.Child<ProgressionElementsManager>(go, "Progression", m =>
            {
                m.singleProgressionElementPrefab = B.Prefab<ProgressionNewSkill>("NewSkillProgression");
                m.doubleProgressionElementPrefab = B.Prefab<ProgressionExistingSkill>("SkillProgression");
                m.statProgressionElement = B.Prefab<ProgressionStat>("StatProgression");
            });
        });
    }

    /// <summary>The card info popup of the shop, the chat and the division cards.</summary>
    static GameObject ShopCardInfo(GameObject parent, string name)
    {
        GameObject go = B.Obj(name, parent, false);
        B.Add<PopUpPlayerShop>(go, p => p.colors = new Color[4]);   // indexed by rarity - 1
        return go;
    }
}

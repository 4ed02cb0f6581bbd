// Scene "Home": the menu with its header, the five sections (Home, Shop, Lineup, Club, Division) and
// their managers, the popups and reward animations, the resource pool and its generators. Section panels
// start shown, as laid out in the scene; SectionManager hides and shows them. Popups and animations start
// hidden where their scripts show them.
using UnityEngine;
using UnityEngine.UI;
using TMPro;

static partial class HomeScene
{
    // Box slots: BoxController.id matches the server's match_box ids 1..4.
    const int BoxSlots = 4;

    // The sections lie this far apart in their holder, so that no section's content lies under another's.
    const float SectionWidth = 10000f;

    static readonly Vector3 PopUpsAt = new Vector3(0f, -10000f, 0f);

    public static void Build()
    {
        Music();   // HomeHub.cs
        GameObject canvas = B.Canvas("Canvas");
        B.Canvas("CanvasOverlay");
        GameObject camera = B.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        HeaderMenu header = Header(canvas);
        GameObject popups = At(B.Obj("PopUps", canvas), PopUpsAt.x, PopUpsAt.y);   // apart from the sections' content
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
        Footer(footer, sections, new MenuSection[] { home, shop, lineup, club, division });   // HomeHub.cs
        B.Add<FooterSpinner>(B.Obj("FooterSpinner", footer));

        Popups(popups, header);
        popups.transform.SetAsLastSibling();   // drawn over the sections and the footer

        GameObject managers = B.Obj("HomeManager");
        B.Add<HomeManager>(managers, m =>
        {
            m.animationLvlUp = Animated<LevelUpAnimation>(popups, "LevelUpAnimation");
            m.slotsFullWindow = B.Obj("SlotsFullWindow", popups, false);
            At(B.Button(m.slotsFullWindow, "PlayAnywayButton", () => m.CloseSlotsWindow(true)), -150f, -300f);
            At(B.Button(m.slotsFullWindow, "CloseSlotsButton", () => m.CloseSlotsWindow(false)), 150f, -300f);
            HubPanel(home.panel, m, sections);   // HomeHub.cs
        });
        B.Add<HomeSoundManager>(managers);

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

    /// <summary>Side by side in the holder, as in the scene: MoveIn puts the holder where this section is on screen.</summary>
    static T Section<T>(GameObject holder, string name, System.Action<GameObject> content) where T : MenuSection
    {
        float x = SectionWidth * holder.transform.childCount;
        GameObject go = At(B.Obj(name, holder), x, 0f);
        go.AddComponent<Animator>();   // MoveIn/MoveOut/MoveLeft/MoveRight triggers
        T section = go.AddComponent<T>();
        section.sectionPositionOfHolder = new Vector3(-x, 0f, 0f);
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

    // Header, Settings: host/Scenes/HomeHub.cs

    // ------------------------------------------------------------------ sections

    static void HomePanel(GameObject panel)
    {
        Boxes(panel);   // HomeBoxes.cs
        // The friendly match waiting panel, shown while the player's request waits; its button withdraws the request
        // through the Club section's ChatManager (ChatManager.instance: that section is built after this one).
        GameObject friendly = At(B.Obj("FriendlyMatchPanel", panel), 300f, 200f);
        B.Add<FriendlyMatchHomePanel>(friendly, f =>
        {
            f.holder = B.Obj("Holder", friendly, false);
            f.timerText = B.Text(f.holder, "Timer");
            At(B.Button(f.holder, "CancelFriendlyMatchButton", () => ChatManager.instance.CancelFriendlyMatch()), 0f, -120f);
        });
    }

    static System.Collections.Generic.List<Image> Images(GameObject parent, string name, int count)
    {
        return new System.Collections.Generic.List<Image>(B.Children<Image>(parent, name, count));
    }

    // ClubPanel: host/Scenes/HomeClub.cs

    // DivisionManager, DivisionPanel: host/Scenes/HomeHub.cs

    // ------------------------------------------------------------------ popups

    static void Popups(GameObject popups, HeaderMenu header)
    {
        BoxPopUps(popups);   // HomeBoxes.cs
        LineupPopUps(popups);   // the skill info popup and the card level-up overlays (HomeLineup.cs)
        HubPopUps(popups);   // HomeHub.cs
        GameObject received = B.Obj("ReceivedCards", popups);
        B.Add<ReceivedCardsOverlay>(received, o =>
        {
            // Init shows them.
            o.bg = B.Obj("Bg", received, false);
            o.holder = B.Obj("Holder", received, false);
            o.cardAmount = B.Child<Text>(o.holder, "CardAmount");
            o.donators = B.Child<Text>(o.holder, "Donators");
            o.card = ClubCard(o.holder);
            At(B.Button(o.holder, "CloseReceivedCardsButton", o.Close), 300f, -300f);
        });
    }

    /// <summary>The card info popup of the shop, the chat and the division cards.</summary>
    static GameObject ShopCardInfo(GameObject parent, string name)
    {
        GameObject go = B.Obj(name, parent, false);
        B.Add<PopUpPlayerShop>(go, p => p.colors = new Color[4]);   // indexed by rarity - 1
        CardProgression(go);
        return go;
    }
}

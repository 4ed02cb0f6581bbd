// Scene "Game": the match, loaded additively over "LoadingScreen". BuildMatch makes the match objects
// with the manager types given, so the Tutorial and ReplayPlayer builders reuse it with their own
// subclasses (TutorialGameManager, ReplayerGameManager, ...).
//
// Layout (screen x, y = world x, y; the pointer commands use them):
//   hand          CardSlot1..3 (300..600, 70), MagicSlot1..2 (800, 950, 70)
//   board         UserKeeper (640, 200), UserCell (640, 320), RivalCell (640, 480), RivalKeeper (640, 620);
//                 tokens are named UserToken1.. / RivalToken1.. by their place in the cell, hand cards Card<id>
//                 (a card can be dragged by its name or by its slot's)
//   mulligan      MulliganCard1..3 (400..880, 1100), MulliganMagic1..2 (520, 760, 900), ContinueButton
//   buttons       EndTurnButton, OptionsButton, SurrenderButton, MuteButton, ChatButton, ChatOption0..10,
//                 HomeButton, DivisionHomeButton (final screen, once the result shows), each at its own place
// Everything else sits off the board (the HUD at x = -600), so it covers none of these.
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>The objects a builder may want to extend after BuildMatch.</summary>
    public sealed class Match
    {
        public GameManager Game;
        public BoardManager Board;
        public HandManager Hand;
        public BotAI Bot;
        public MulliganManager Mulligan;
        public GameObject Canvas, Hud;
    }

    public static void Build()
    {
        BuildMatch<GameManager, BoardManager, HandManager, BotAI, EndTurnButton, TurnChange>();
    }

    /// <summary>Puts the object at that world (screen) position and returns it.</summary>
    public static T At<T>(T c, float x, float y) where T : Component
    {
        c.transform.position = new Vector3(x, y, 0f);
        return c;
    }

    static GameObject At(GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    public static Match BuildMatch<TGame, TBoard, THand, TBot, TEndTurn, TTurnChange>()
        where TGame : GameManager where TBoard : BoardManager where THand : HandManager
        where TBot : BotAI where TEndTurn : EndTurnButton where TTurnChange : TurnChange
    {
        Match m = new Match();
        GameObject camera = B.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(640f, 360f, -100f);
        Camera cam = camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        B.Add<CameraShake>(camera, s => s.c = cam);
        GameObject lights = B.Obj("Lights");
        B.Obj("MainLight", lights).AddComponent<Light>();
        B.Obj("SmallLight", lights).AddComponent<Light>();
        B.Add<LightManager>(lights, l => l.animationSpeed = 5f);
        B.Canvas("FXCanvas");
        B.Add<StadiumBackgroundManager>(B.Obj("Stadium"));
        B.Add<GameSoundManager>(B.Obj("GameSound"));
        B.Add<GameRecorder>(B.Obj("GameRecorder"));

        m.Canvas = B.Canvas("GameCanvas");
        m.Hud = At(B.Obj("HUD", m.Canvas), -600f, 360f);
        // Players, bot and hand manager sit off the board: the rival's throw-away cards are made at their place.
        GameObject managers = At(B.Obj("Managers"), -2000f, -2000f);
        UserPlayer user = B.Child<UserPlayer>(managers, "UserPlayer");
        RemotePlayer rival = B.Child<RemotePlayer>(managers, "RemotePlayer");
        m.Game = B.Obj("GameManager").AddComponent<TGame>();
        m.Bot = B.Child<TBot>(managers, "BotAI", b => b.timeBetweenPlays = 1f);
        m.Hand = Hand<THand>(managers, m.Canvas, m.Game);
        user.hand = m.Hand;
        user.cardPrefab = rival.cardPrefab = m.Hand.cardPrefab;
        m.Board = Board<TBoard>(m.Canvas, m.Game, user, rival);

        GameManager gm = m.Game;
        gm.userPlayer = user;
        gm.remotePlayer = rival;
        gm.board = m.Board;
        gm.handManager = m.Hand;
        gm.userKeeper = Keeper(m.Board.gameObject, "UserKeeper", user, 200f);
        gm.remoteKeeper = Keeper(m.Board.gameObject, "RivalKeeper", rival, 620f);
        gm.secondHalfOverlay = B.Obj("SecondHalfOverlay", m.Hud, false);
        gm.VersusAnim = B.Obj("VersusAnim", m.Hud, false);
        gm.VersusAnim.AddComponent<Animator>();   // UserStart / RivalStart
        B.Add<VersusController>(gm.VersusAnim);
        // The in-match UI, shown when the mulligan ends.
        gm.parentUI = B.Obj("GameUI", m.Canvas, false);
        gm.TimeAnim = B.Obj("TimeAnim", gm.parentUI, false);
        gm.TimeAnim.AddComponent<Animator>();
        B.Add<TimeAnimation>(gm.TimeAnim);
        gm.countDownUser = B.Obj("CountDownUser", gm.parentUI).AddComponent<Image>();
        gm.countDownRival = B.Obj("CountDownRival", gm.parentUI).AddComponent<Image>();
        B.Child<ManaBar>(gm.parentUI, "ManaBar", b => b.manaPoints = B.Children<Image>(b.gameObject, "ManaPoint", 5));
        B.Child<TEndTurn>(m.Canvas, "EndTurn", e =>
        {
            e.endTurnButton = At(B.Button(e.gameObject, "EndTurnButton", gm.EndTurn), 1200f, 400f);
            e.endTurnButton.GetComponentInChildren<I18N>().section = "buttons";
        });
        B.Fill(gm);

        m.Mulligan = Mulligan(m.Canvas, gm);
        B.Child<TTurnChange>(m.Hud, "TurnChange", t => t.go = B.Obj("Banner", t.gameObject, false));
        B.Child<GoalAnimation>(m.Hud, "Score", g => g.goalOverlay = B.Obj("GoalOverlay", g.gameObject, false));
        Animated<AlertMessagesIngame>(m.Hud, "Alert").GetComponent<Animator>().AddEvent("animate", 2f, "AnimationDidEnd");
        Chats(m.Hud);
        Options(m.Canvas);
        FX();
        FinalScreen();
        B.Canvas("CanvasOverlay");
        return m;
    }

    static T Animated<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = B.Obj(name, parent);
        go.AddComponent<Animator>();
        return B.Add<T>(go);
    }

    // ------------------------------------------------------------------ hand and board

    static THand Hand<THand>(GameObject managers, GameObject canvas, GameManager gm) where THand : HandManager
    {
        GameObject hand = B.Obj("HandManager", managers);
        GameObject slots = B.Obj("Hand", canvas);
        return B.Add<THand>(hand, h =>
        {
            h.gm = gm;
            h.maxCards = 3;
            h.maxMagicCards = 2;
            h.cardPrefab = HandCard<Card>("HandCard", Popup<MulliganCard>("PopUpCard"));
            h.magicPrefab = HandCard<CardMagic>("HandMagic", Popup<MulliganMagicCard>("PopUpMagic"));
            h.cardSlot1 = Slot(slots, "CardSlot1", 300f, 70f);
            h.cardSlot2 = Slot(slots, "CardSlot2", 450f, 70f);
            h.cardSlot3 = Slot(slots, "CardSlot3", 600f, 70f);
            h.magicSlot1 = Slot(slots, "MagicSlot1", 800f, 70f);
            h.magicSlot2 = Slot(slots, "MagicSlot2", 950f, 70f);
        });
    }

    static GameObject Slot(GameObject parent, string name, float x, float y)
    {
        GameObject slot = At(B.Obj(name, parent), x, y);
        slot.AddComponent<Slot>();
        return slot;
    }

    /// <summary>A hand card prefab: a wrapper (moved into a slot) around the card, an Image the pointer hits.</summary>
    static GameObject HandCard<T>(string name, GameObject popUp) where T : Card
    {
        GameObject wrapper = B.Prefab(name);
        GameObject card = B.Obj("Card", wrapper);
        card.AddComponent<Image>();
        B.Add<T>(card, c => c.popUpCardPrefab = popUp);
        card.AddComponent<HostName>();
        return B.Keep(wrapper);
    }

    /// <summary>The big card shown while a hand card is held (the mulligan's card).</summary>
    static GameObject Popup<T>(string name) where T : Component
    {
        GameObject go = B.Prefab(name);
        go.AddComponent<Image>();
        B.Add<T>(go);
        return B.Keep(go);
    }

    static TBoard Board<TBoard>(GameObject canvas, GameManager gm, UserPlayer user, RemotePlayer rival) where TBoard : BoardManager
    {
        GameObject board = B.Obj("Board");
        return B.Add<TBoard>(board, b =>
        {
            b.gameManager = gm;
            b.canv = canvas.GetComponent<Canvas>();
            b.tokenPrefab = Token("UserToken");
            b.tokenEnemyPrefab = Token("RivalToken");
            b.initialPlayPosition = At(B.Obj("InitialPlayPosition", board), 640f, 400f);
            b.userCell = Cell(board, "UserCell", user, 320f);
            b.rivalCell = Cell(board, "RivalCell", rival, 480f);
            b.targetHead = B.Obj("TargetHead", board, false);
            b.skillDarkBg = B.Obj("SkillDarkBg", board, false);
            b.arrowManager = B.Child<CubePoolManager>(board, "Arrow", a =>
            {
                GameObject arrow = B.Prefab("ArrowCube");
                GameObject cube = B.Obj("Cube", arrow);
                cube.AddComponent<MeshRenderer>();
                B.Add<CubeProjectyle>(cube);
                a.objectPref = B.Keep(arrow);
            });
        });
    }

    /// <summary>A cell of the board: case N holds the N places of a row of N tokens (180 apart).</summary>
    static Cell Cell(GameObject board, string name, Player owner, float y)
    {
        GameObject go = At(B.Obj(name, board), 640f, y);
        go.AddComponent<BoxCollider>().size = new Vector3(900f, 160f, 1f);
        return B.Add<Cell>(go, c =>
        {
            c.owner = owner;
            GameObject[] cases = new GameObject[5];
            for (int n = 1; n <= 5; n++)
            {
                cases[n - 1] = B.Obj("case" + n, go);
                for (int i = 0; i < n; i++) At(B.Obj("Place" + i, cases[n - 1]), 640f + (i - (n - 1) / 2f) * 180f, y);
            }
            c.case1 = cases[0]; c.case2 = cases[1]; c.case3 = cases[2]; c.case4 = cases[3]; c.case5 = cases[4];
        });
    }

    public static Keeper Keeper(GameObject board, string name, Player owner, float y)
    {
        GameObject go = At(B.Obj(name, board), 640f, y);
        go.AddComponent<BoxCollider>().size = new Vector3(160f, 80f, 1f);
        return B.Add<Keeper>(go, k =>
        {
            k.owner = owner;
            k.outlineObj = B.Obj("Outline", go, false);
            k.outlineObj.AddComponent<ParticleSystem>();
        });
    }

    /// <summary>A token prefab: PlayerToken with its renderers and effects, a collider, and its name for the commands.</summary>
    public static GameObject Token(string name)
    {
        GameObject go = B.Prefab(name);
        go.AddComponent<BoxCollider>().size = new Vector3(140f, 140f, 1f);
        B.Add<PlayerToken>(go, t =>
        {
            t.anim = go.AddComponent<Animator>();
            t.outlineObject = B.Obj("Outline", go, false);
            t.outlineObject.AddComponent<ParticleSystem>();
            t.importantOutlineObject = B.Obj("ImportantOutline", go, false);
            t.importantOutlineObject.AddComponent<SpriteRenderer>();
            t.tauntObject = B.Obj("Taunt", go, false);
            t.tauntObject.AddComponent<SpriteRenderer>();
            t.zzzObject = B.Obj("zzz", go, false);
            t.deathIcon = B.Obj("Death", go, false);
            t.frozenEffect = B.Obj("Frozen", go, false);
            t.doubleStrikeEffect = B.Obj("DoubleStrike", go, false);
            t.silencedEffect = B.Obj("Silenced", go, false);
            t.defenseOvertimeEffect = B.Obj("DefenseOvertime", go, false);
            t.attackOvertimeEffect = B.Obj("AttackOvertime", go, false);
        });
        go.AddComponent<PlayerAnimationHalfTime>();
        go.AddComponent<HostName>();
        return B.Keep(go);
    }

    // ------------------------------------------------------------------ mulligan

    static MulliganManager Mulligan(GameObject canvas, GameManager gm)
    {
        GameObject go = B.Obj("Mulligan", canvas);
        GameObject container = B.Obj("MulliganContainer", go, false);
        return B.Add<MulliganManager>(go, m =>
        {
            m.gm = gm;
            m.mulliganContainer = container;
            m.continueButton = At(B.Button(container, "ContinueButton", m.MulliganEnd), 1100f, 900f).gameObject;
            m.waitingForRivalText = B.Text(container, "WaitingForRival").gameObject;
            m.initialHandText = B.Text(container, "InitialHand").gameObject;
            m.changeCardText = B.Text(container, "ChangeCard").gameObject;
            m.timeLeftLabel = B.Text(container, "TimeLeft");
            m.whoStartsLabel = B.Text(container, "WhoStarts");
            m.cardBigPrefab = MulliganPrefab<MulliganCard>("MulliganCard", c => c.OnClicked);
            m.magicCardPrefab = MulliganPrefab<MulliganMagicCard>("MulliganMagicCard", c => c.OnClicked);
            m.cardSlot1 = Slot(container, "MulliganCard1", 400f, 1100f);
            m.cardSlot2 = Slot(container, "MulliganCard2", 640f, 1100f);
            m.cardSlot3 = Slot(container, "MulliganCard3", 880f, 1100f);
            m.magicSlot1 = Slot(container, "MulliganMagic1", 520f, 900f);
            m.magicSlot2 = Slot(container, "MulliganMagic2", 760f, 900f);
        });
    }

    /// <summary>A mulligan card: a button that marks it for the swap.</summary>
    static GameObject MulliganPrefab<T>(string name, System.Func<T, UnityEngine.Events.UnityAction> click) where T : Component
    {
        GameObject go = B.Prefab(name);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        T card = B.Add<T>(go);
        button.onClick.AddListener(click(card));
        return B.Keep(go);
    }

    // ------------------------------------------------------------------ chat, options, FX, final screen

    static void Chats(GameObject hud)
    {
        UserChat user = Chat<UserChat>(hud, "UserChat", -600f, 100f);
        for (int i = 0; i <= 10; i++)
        {
            int option = i;
            At(B.Button(user.chatMenu, "ChatOption" + i, () => user.ShowReplyUser(option)), 60f, 320f + i * 60f);
        }
        At(B.Button(user.chatButton, "ChatButton", () => user.ShowChat(user.chatMenu)), 60f, 250f);
        Chat<RivalChat>(hud, "RivalChat", -600f, 600f);
    }

    static T Chat<T>(GameObject parent, string name, float x, float y) where T : Chat
    {
        GameObject go = At(B.Obj(name, parent), x, y);
        go.AddComponent<AudioSource>();
        return B.Add<T>(go, c =>
        {
            c.chatMenu = ChatPart(go, "ChatMenu", c, false);
            c.chatReply = ChatPart(go, "ChatReply", c, false);
            c.chatButton = ChatPart(go, "ChatButtonHolder", c, true);
            // The reply's "run" clip ends by closing it.
            c.chatReply.GetComponent<Animator>().AddEvent("run=true", 0.3f, "OnAnimationEnd", ChatAnimationController.AnimationType.reply);
            c.emojis = new GameObject[5];
            for (int i = 0; i < 5; i++) c.emojis[i] = B.Keep(B.Prefab("Emoji" + i));
            c.text = new string[0];
            c.clips = new AudioClip[11];
            c.replyAnim = B.Obj("ReplyAnim", c.chatReply);
        });
    }

    static GameObject ChatPart(GameObject chat, string name, Chat owner, bool active)
    {
        GameObject go = B.Obj(name, chat, active);
        go.AddComponent<Animator>();
        B.Add<ChatAnimationController>(go, a =>
        {
            a.chatU = owner as UserChat;
            a.chatR = owner as RivalChat;
        });
        return go;
    }

    static void Options(GameObject canvas)
    {
        GameObject go = B.Obj("GameOptions", canvas);
        B.Add<GameOptions>(go, o =>
        {
            o.options = B.Obj("OptionsMenu", go, false);
            At(B.Button(o.options, "SurrenderButton", o.Surrender), 1200f, 600f);
            At(B.Button(o.options, "MuteButton", o.SilenceGame), 1200f, 540f);
            At(B.Button(go, "OptionsButton", o.ShowOptions), 1200f, 680f);
        });
    }

    static void FX()
    {
        GameObject go = B.Obj("FXManager");
        B.Add<FXManager>(go, f => f.projectileFX = B.Prefab<ThrowSkillParticle>("ThrowSkillParticle", p => p.gameObject.AddComponent<ParticleSystem>()));
        GameObject hit = B.Prefab("HitFXParent");
        B.Add<HitFX>(hit);
        B.Keep(hit, "FX/HitFXParent");
    }

    /// <summary>The result screen over the board: FinalScreenManager, its layout and the button back Home.</summary>
    static void FinalScreen()
    {
        GameObject canvas = B.Canvas("FinalCanvas");
        GameObject go = At(B.Obj("FinalScreen", canvas), 640f, 360f);
        B.Add<FinalScreenManager>(go, f =>
        {
            f.infoText = B.Obj("InfoText", go).AddComponent<Text>();
            f.infoText.gameObject.AddComponent<I18N>().section = "endgame";
            f.endGameLayout = B.Obj("EndGameLayout", go);
            f.endGameLayout.AddComponent<Animator>();   // "state": 1 win, 2 draw, 3 lose, 4 division up
            B.Add<EndGameAnimation>(f.endGameLayout);
            f.disconnectedPanel = B.Obj("Disconnected", go, false);
            f.rivalDisconnectedPanel = B.Obj("RivalDisconnected", go, false);
            f.rivalSurrendered = B.Obj("RivalSurrendered", go, false);
            f.cantLoseStarsText = B.Obj("CantLoseStars", go, false);
            f.divisionUpParent = B.Obj("DivisionUp", go);
            // The result clips show the way out: Home after a win, draw or loss, Home with the division-up after
            // a promotion ("state" 4).
            Animator result = f.endGameLayout.GetComponent<Animator>();
            result.gameObject.AddComponent<Clip>();
            GameObject home = EndButton(f.endGameLayout, "EndButtons", "HomeButton", c => c.goHome, 200f);
            GameObject divisionUp = EndButton(f.endGameLayout, "DivisionEndButtons", "DivisionHomeButton", c => c.goHomeWithDivision, 350f);
            for (int state = 1; state <= 3; state++) result.AddEvent("state=" + state, 1f, "Show", home);
            result.AddEvent("state=4", 1f, "Show", divisionUp);
        });
    }

    /// <summary>A hidden end-of-match button with its press animation, wired to the controller's method.</summary>
    static GameObject EndButton(GameObject layout, string name, string button, System.Func<EndAnimButtonController, UnityEngine.Events.UnityAction> click, float y)
    {
        GameObject go = B.Obj(name, layout, false);
        go.AddComponent<Animator>();
        EndAnimButtonController controller = go.AddComponent<EndAnimButtonController>();
        At(B.Button(go, button, click(controller)), 1200f, y);
        return go;
    }
}

/// <summary>
/// Host only: names the objects the pointer commands address. A token on the board is named after its
/// side and its place in its cell's list ("UserToken1", "RivalToken2"; "...TokenOut" once it has left the
/// cell); a card in a hand slot after its card id ("Card6", "Card102").
/// </summary>
class HostName : MonoBehaviour
{
    void Update()
    {
        PlayerToken token = GetComponent<PlayerToken>();
        Card card = GetComponent<Card>();
        if (token != null && token.owner != null)
        {
            BoardManager board = FindObjectOfType<BoardManager>();
            if (board == null) return;
            bool user = token.owner is UserPlayer;
            int place = System.Array.IndexOf((user ? board.userCell : board.rivalCell).GetTokens(), token);
            name = (user ? "UserToken" : "RivalToken") + (place < 0 ? "Out" : (place + 1).ToString());
        }
        else if (card != null && card.data != null && card.GetComponentInParent<Slot>() != null)
            name = "Card" + card.data.id;
    }
}

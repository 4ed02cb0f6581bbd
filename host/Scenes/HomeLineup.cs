// Scene "Home", the Lineup section: LineUpManager with its grids and card prefabs (lineup card with its
// Use / Improve / Info panel, locked card), the sorting button, the "not enough cash" popup, the lineup
// tutorial (its three sequences and the pointer hand), the card popup with its level progression rows and
// level carousel, the skill info popup and the card level-up overlays with their clips' events.
// The lineup sits apart from the other sections' content and each grid is a row of its own, its cards placed
// in their order by a GridLayoutGroup, so a press lands on what the player aims at; buttons within one popup
// stand further apart than their size.
using UnityEngine;
using UnityEngine.UI;

static partial class HomeScene
{
    static readonly Vector3 LineupAt = new Vector3(4000f, 0f, 0f), LineupPopUpAt = new Vector3(4000f, -2000f, 0f),
        LevelUpAt = new Vector3(4000f, 2000f, 0f);

    static void LineupPanel(GameObject panel, LineupPlayerPopUp popUp)
    {
        // First, so that it is drawn under the cards: the hand points and takes no press.
        B.Add<TutorialPointerHand>(B.Obj("TutorialPointerHand", panel), h =>
        {
            h.img = h.gameObject.AddComponent<Image>();
            h.img.enabled = false;
        });
        // The cards and controls are in the panel, which the section shows and hides. LineUpManager sits beside
        // the panel: still enabled when the section is left, it hears SectionUnLoaded and stores the lineup.
        GameObject content = At(B.Obj("LineupContent", panel), LineupAt.x, LineupAt.y);
        GameObject go = At(B.Obj("LineUpManager", panel.transform.parent.gameObject), LineupAt.x, LineupAt.y);
        LineUpManager manager = B.Add<LineUpManager>(go, m =>
        {
            m.cardLineup = LineupCardPrefab();
            m.cardLocked = LockedCardPrefab();
            m.numberOfCards = At(B.Text(content, "NumberOfCards"), -300f, 150f);
            m.energy = At(B.Text(content, "Energy"), -300f, -150f);
            m.lineupGrid = CardGrid(content, "LineupGrid", 0f);
            m.lineupMagicGrid = CardGrid(content, "LineupMagicGrid", -600f);
            m.unlockedGrid = CardGrid(content, "UnlockedGrid", -1200f);
            m.lockedGrid = CardGrid(content, "LockedGrid", -1800f);
            m.playerInfoPopUp = popUp;
            m.popUpBlackBg = B.Obj("PopUpBlackBg", content, false);
            m.playerInfoNotOwned = At(ShopCardInfo(content, "PlayerInfoNotOwned"), 1600f, 0f);
            m.notEnoughCashPopUp = At(B.Obj("NotEnoughCashPopUp", content, false), 1300f, 0f);
            At(B.Button(m.notEnoughCashPopUp, "GoShopButton", m.ClosePopUpAndGoShop), 0f, -120f);
            At(B.Button(m.notEnoughCashPopUp, "CloseCashPopUpButton", m.ClosePopUpResources), 0f, 120f);
            m.scroll = B.Obj("Scroll", content).AddComponent<ScrollRect>();
        }, "CardPressed");
        Button sort = At(B.Button(content, "SortingButton"), -300f, 0f);
        sort.onClick.AddListener(B.Add<SortingButton>(sort.gameObject, s => s.grid = manager.unlockedGrid).click);
        B.Add<LineupTutorialManager>(B.Obj("LineupTutorialManager", content), t =>
        {
            t.sequencesHolder = B.Obj("Sequences", t.gameObject);
            B.Add<SelectNotLinedUpCardSequence>(B.Obj("SelectCard", t.sequencesHolder, false));
            B.Add<PressUseButtonSequence>(B.Obj("PressUse", t.sequencesHolder, false));
            B.Add<ChangePlayerSequence>(B.Obj("ChangePlayer", t.sequencesHolder, false));
            t.headerCover = B.Obj("HeaderCover", t.gameObject, false);
        });
    }

    /// <summary>A row of cards from x = 0 on, far enough from the next row for a card's panel buttons.</summary>
    static GameObject CardGrid(GameObject content, string name, float y)
    {
        return B.Grid(At(B.Obj(name, content), 1200f, y), 20);
    }

    /// <summary>
    /// An owned card: pressed, it opens its panel (Use, Improve, Info) drawn over it; tagged "Card" so that
    /// LineUpManager keeps an open panel when the press selected another card.
    /// </summary>
    static GameObject LineupCardPrefab()
    {
        GameObject card = B.Prefab("LineupCard");
        card.tag = "Card";
        card.AddComponent<Image>();
        LineupCard c = B.Add<LineupCard>(card, l =>
        {
            card.AddComponent<Button>().onClick.AddListener(l.ClickCardEvent);
            // A magic card hides the parents of these two labels.
            l.attack = B.Text(B.Obj("Attack", card), "Value");
            l.defense = B.Text(B.Obj("Defense", card), "Value");
            l.panelButtons = B.Obj("PanelButtons", card, false);
            ((RectTransform)l.panelButtons.transform).sizeDelta = new Vector2(100f, 600f);
            l.useButton = At(B.Button(l.panelButtons, "UseButton", l.useButtonEvent), 0f, 120f).gameObject;
            l.improveButton = At(B.Button(l.panelButtons, "ImproveButton", l.improveButtonEvent), 0f, -120f).gameObject;
            l.infoButton = At(B.Button(l.panelButtons, "InfoButton", l.ShowInfo), 0f, 240f).gameObject;
        });
        c.panelButtons.transform.SetAsLastSibling();
        return B.Keep(card);
    }

    static GameObject LockedCardPrefab()
    {
        GameObject card = B.Prefab("LockedCard");
        card.AddComponent<Image>();
        B.Add<LockedCards>(card, l => card.AddComponent<Button>().onClick.AddListener(l.OpenInfo));
        return B.Keep(card);
    }

    /// <summary>The card popup (hidden): stats, its buttons, the next level's rows and the level carousel.</summary>
    static LineupPlayerPopUp LineupPopUp(GameObject parent)
    {
        GameObject go = B.Obj("LineupPlayerPopUp", parent, false);
        go.transform.localPosition = LineupPopUpAt;
        go.AddComponent<Image>();   // the border UpdatePanelBorder sets
        return B.Add<LineupPlayerPopUp>(go, p =>
        {
            At(B.Button(go, "PopUpCloseButton", p.CloseBtn), -300f, 300f);
            p.buttonImprove = At(B.Button(go, "PopUpImproveButton", p.ImproveCard), -300f, 150f).gameObject;
            At(B.Button(go, "PopUpUseButton", p.useCard), -300f, 0f);
            At(B.Button(go, "ProgressionButton", p.ShowPlayerInfo), -300f, -150f);
            p.progressManager = At(B.Child<ProgressionElementsManager>(go, "Progression", m =>
            {
                m.singleProgressionElementPrefab = ProgressionRow<ProgressionNewSkill>("NewSkillProgression", r => r.OpenEffectInfo);
                m.doubleProgressionElementPrefab = ProgressionRow<ProgressionExistingSkill>("SkillProgression", r => r.OpenEffectInfo);
                m.statProgressionElement = B.Prefab<ProgressionStat>("StatProgression");
            }), 300f, 0f);
            LevelCarousel(go);
        });
    }

    /// <summary>A skill row of the progression: pressed, it explains its effect in the skill info popup.</summary>
    static GameObject ProgressionRow<T>(string name, System.Func<T, UnityEngine.Events.UnityAction> press) where T : Component
    {
        GameObject row = B.Prefab(name);
        row.AddComponent<Image>();
        row.AddComponent<Button>().onClick.AddListener(press(B.Add<T>(row)));
        return B.Keep(row);
    }

    /// <summary>The card at each level: the holder shows once getCardInfo answers; the arrows move a level.</summary>
    static void LevelCarousel(GameObject popUp)
    {
        GameObject go = At(B.Obj("LevelCarousel", popUp), 0f, -700f);
        B.Add<ProgressionCarousel>(go, c =>
        {
            c.holder = B.Obj("Holder", go, false);
            c.leftleftPos = At(B.Obj("LeftLeftPos", c.holder), -500f, 0f).transform;
            c.leftPos = At(B.Obj("LeftPos", c.holder), -250f, 0f).transform;
            c.centerPos = B.Obj("CenterPos", c.holder).transform;
            c.rightPos = At(B.Obj("RightPos", c.holder), 250f, 0f).transform;
            c.rightrightPos = At(B.Obj("RightRightPos", c.holder), 500f, 0f).transform;
            c.dotsHolder = At(B.Obj("Dots", c.holder), 0f, -200f).transform;
            // The right arrow shows the next level (the cards move left), the left arrow the one before.
            c.leftButton = At(B.Button(c.holder, "CarouselLeftButton", c.MoveRight), -250f, 200f).gameObject;
            c.rightButton = At(B.Button(c.holder, "CarouselRightButton", c.MoveLeft), 250f, 200f).gameObject;
            At(B.Button(c.holder, "CarouselCloseButton", c.Close), 0f, 350f);
            c.levelLabelBg = At(B.Obj("LevelLabel", c.holder), 0f, 200f).AddComponent<Image>();
            c.levelText = B.Text(c.levelLabelBg.gameObject, "LevelText");
            c.cardPrefab = B.Prefab<MulliganCard>("ProgressionCard");
            c.magicCardPrefab = B.Prefab<MulliganMagicCard>("ProgressionMagicCard");
            GameObject dot = B.Prefab("ProgressionDot");
            dot.AddComponent<Image>();
            c.dotPrefab = B.Keep(dot);
        });
    }

    /// <summary>
    /// The skill info popup and the card level-up overlays (hidden until a level-up). The overlay's clip,
    /// played on entry, counts the copies down, shows the next level's stats and ends; Continue fades it out.
    /// </summary>
    static void LineupPopUps(GameObject popups)
    {
        B.Add<SkillInfoPopUp>(B.Obj("SkillInfoPopUp", popups), s =>
        {
            s.popUp = B.Obj("PopUp", s.gameObject, false);
            s.elementsHolder = s.popUp.transform;
            GameObject row = B.Prefab("SkillInfoElement");
            B.Obj("Icon", row).AddComponent<Image>();
            B.Text(row, "Text");
            s.elementPrefab = B.Keep(row);
        });
        B.Add<PlayerLevelUpListener>(B.Obj("PlayerLevelUpListener", popups), l => l.holder = LevelUpOverlay<PlayerLevelUpAnimation>(popups, "PlayerLevelUp", a => a.ContinueButton));
        B.Add<MagicLevelUpListener>(B.Obj("MagicLevelUpListener", popups), l => l.holder = LevelUpOverlay<MagicLevelUpAnimation>(popups, "MagicLevelUp", a => a.ContinueButton));
    }

    static T LevelUpOverlay<T>(GameObject popups, string name, System.Func<T, UnityEngine.Events.UnityAction> continueButton) where T : Component
    {
        T overlay = At(Animated<T>(popups, name), LevelUpAt.x, LevelUpAt.y);
        Animator clip = overlay.GetComponent<Animator>();
        for (int i = 0; i < 8; i++) clip.AddEvent(Animator.Entry, 0.5f + 0.1f * i, "DecreaseCardAmount");
        clip.AddEvent(Animator.Entry, 1.5f, "UpdateWithNewData");
        clip.AddEvent(Animator.Entry, 2f, "AnimationDidFinish");
        At(B.Button(overlay.gameObject, name + "ContinueButton", continueButton(overlay)), 0f, -300f);
        return overlay;
    }

    static T At<T>(T o, float x, float y) where T : Object
    {
        GameObject go = o as GameObject ?? ((Component)(Object)o).gameObject;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return o;
    }
}

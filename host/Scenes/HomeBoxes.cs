// Scene "Home", the boxes of the Home section: the four match-box slots (BoxController.id = the server's
// match_box ids 1..4), the free, goal and video boxes, the box info popup (unlock, speed up, buy out, not
// enough coins) and the box opening animation with its reward animations. Each box and button the player taps
// has its own place on the screen, clear of the labels and images beside it, so `press NAME` reaches it; the
// buttons are wired as in the scene.
using UnityEngine;
using UnityEngine.UI;

static partial class HomeScene
{
    /// <summary>The slots in a row, then the free, goal and video boxes above them.</summary>
    static void Boxes(GameObject panel)
    {
        for (int i = 1; i <= BoxSlots; i++)
        {
            GameObject slot = At(B.Obj("BoxSlot" + i, panel), -300 + 200 * (i - 1), -400);
            slot.AddComponent<Image>();
            B.Add<BoxController>(slot, b =>
            {
                b.id = i;
                b.anim = slot.AddComponent<Animator>();
                slot.AddComponent<Button>().onClick.AddListener(b.OpenInfo);
            });
        }

        GameObject free = At(B.Obj("FreeBox", panel), -200, -250);
        B.Add<FreeBoxController>(free, b => b.openButton = At(B.Button(free, "FreeBoxOpenButton", b.OpenBox), 0, -120));

        // The goal and video boxes hide their progress bar (the slider's parent) while the open button shows.
        GameObject goal = At(B.Obj("GoalBox", panel), 0, -250);
        B.Add<GoalBoxController>(goal, b =>
        {
            b.anim = goal.AddComponent<Animator>();
            b.slider = B.Obj("Slider", B.Obj("ProgressBar", goal)).AddComponent<Image>();
            b.openButton = At(B.Button(goal, "GoalBoxOpenButton", b.OpenBox), 0, -120);
        });

        GameObject video = At(B.Obj("VideoBox", panel), 200, -250);
        B.Add<VideoBoxController>(video, b =>
        {
            b.anim = video.AddComponent<Animator>();
            GameObject bar = At(B.Obj("ProgressBar", video), 0, -120);
            b.slider = B.Obj("Slider", bar).AddComponent<Image>();
            B.Button(bar, "WatchVideoButton", b.ViewVideo);
            b.openButton = At(B.Button(video, "VideoBoxOpenButton", b.OpenBox), 0, -120);
        });
    }

    /// <summary>The box info popup (active, its panels hidden) and the opening animation that BoxOpenListener shows.</summary>
    static void BoxPopUps(GameObject popups)
    {
        // Above the screen's other objects, which are drawn over the popups in this scene's order.
        GameObject go = At(B.Obj("BoxPopUp", popups), 0, 1000);
        B.Add<BoxPopUpController>(go, p =>
        {
            p.popUpBg = B.Obj("BoxPopUpBg", go, false);
            p.boxPopUpHolder = B.Obj("BoxPopUpHolder", go, false);
            p.timeleftHolder = B.Obj("TimeLeft", p.boxPopUpHolder);
            p.timeLeft = B.Text(p.timeleftHolder, "TimeLeftText");
            p.unlockButton = At(B.Button(p.boxPopUpHolder, "BoxUnlockButton", p.StartUnlock), -150, -200);
            p.timeButtonText = B.Text(p.unlockButton.gameObject, "Time");
            p.buyAccelerateButton = At(B.Button(p.boxPopUpHolder, "BoxSpeedUpButton", p.BuyAcceleration), 0, -200);
            p.priceAccelerationText = B.Text(p.buyAccelerateButton.gameObject, "Price");
            p.buyTimeoutButton = At(B.Button(p.boxPopUpHolder, "BoxBuyOutButton", p.BuyTimeout), 150, -200);
            p.priceBuyOutText = B.Text(p.buyTimeoutButton.gameObject, "Price");
            At(B.Button(p.boxPopUpHolder, "BoxPopUpCloseButton", p.Close), 300, 300);
            p.notEnoughCoinsHolder = B.Obj("NotEnoughCoins", go, false);
            At(B.Button(p.notEnoughCoinsHolder, "NotEnoughCoinsShopButton", p.CloseAndGoShop), 0, -150);
            At(B.Button(p.notEnoughCoinsHolder, "NotEnoughCoinsCloseButton", p.CloseNotEnoughCoins), 300, 150);
            p.redPriceColor = Color.red;
            p.whitePriceColor = Color.white;
        });

        // The clips' events: the opening clip opens the first reward, a reward's "out" clip ends in RewardDidFinish,
        // the "fadeout" clip in CloseAnimation.
        B.Add<BoxOpenListener>(B.Obj("BoxOpenListener", popups), l => l.holder = Animated<BoxOpenAnimation>(popups, "BoxOpenAnimation", a =>
        {
            a.upgradeText = B.Text(a.gameObject, "UpgradeText").gameObject;
            a.upgradeText.AddComponent<CanvasGroup>();
            a.playerAnim = Reward<CardPlayerRewardAnimation>(a.gameObject, "PlayerReward");
            a.magicAnim = Reward<CardMagicRewardAnimation>(a.gameObject, "MagicReward");
            a.cashAnim = Reward<CashRewardAnimation>(a.gameObject, "CashReward");
            a.coinsAnim = Reward<CoinsRewardAnimation>(a.gameObject, "CoinsReward");
            a.GetComponent<Animator>().AddEvent(Animator.Entry, 1f, "OpenFirstReward");   // the opening clip
            a.GetComponent<Animator>().AddEvent("fadeout", 0.5f, "CloseAnimation");
            // A tap on the reveal fades the shown reward out; its "out" clip goes on to the next one.
            ((RectTransform)B.Button(a.gameObject, "BoxOpenTap", a.HideAllRewards).transform).sizeDelta = new Vector2(1000f, 1000f);
            At(a.gameObject, 0, 2500);   // clear of the other popups' labels
        }));
    }

    static T Reward<T>(GameObject parent, string name) where T : Component
    {
        T reward = Animated<T>(parent, name);
        reward.GetComponent<Animator>().AddEvent("out", 0.5f, "RewardDidFinish");
        return reward;
    }

    static GameObject At(GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static Button At(Button button, float x, float y)
    {
        At(button.gameObject, x, y);
        return button;
    }
}

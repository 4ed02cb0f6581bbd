/*
 * Runs the same popup flow as the magic version, but for player cards. Init fills the name,
 * attack, defense, mana, level and experience, and shows a full "amount / amount" counter. The
 * animation can then step the counter down and switch to next-level stats. ContinueButton fades
 * the popup out, raises LineUpEventManager.LevelUptoMenuEvent and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using System;

public class PlayerLevelUpAnimation : MonoBehaviour
{
    public RawImage BgImage;
    private CardData cd;
    private int amount;
    public Image imageAmount;
    Animator Anim;
    /// <summary>
    /// tick counts down from numTicks (8); each DecreaseCardAmount call lowers it by one.
    /// </summary>
    float tick, numTicks = 8f;

    public TextMeshProUGUI playerName, attack, defense, energy, level, amountText, experienceText;

    private bool AnimBgBool;


    public Image rarityBorder;
    public Image rarityBG;
    public Image face;
    public Image levelBG;

    public CanvasGroup cg;


    void Start()
    {
        tick = numTicks;

        Anim = GetComponent<Animator>();

        startAnimBg();

        Anim.enabled = true;
    }

    public void Init(CardData cd, int amount)
    {
        SectionManager.canSwipeSection = false;
        Debug.Log("Disabled swipe");
        imageAmount.fillAmount = 1;
        tick = numTicks;

        // Fetched here because the listener calls Init before activating the object, so on first
        // use Start has not run yet.
        Anim = GetComponent<Animator>();

        Anim.enabled = true;

        cg.alpha = 1;

        this.cd = cd;

        this.amount = amount;
        playerName.text = cd.name;
        attack.text = cd.attack.ToString();
        defense.text = cd.defense.ToString();
        energy.text = cd.mana.ToString();
        level.text = "Level " + cd.lvl.ToString();
        experienceText.text = "+ " + cd.improveExp + " EXP.";

        // The counter starts full, for example "40 / 40", and DecreaseCardAmount counts it down.
        amountText.text = amount + " / " + amount;

        UpdateInterfaceImages();

        startAnimBg();
    }

    public void AnimationDidFinish()
    {
        HomeEventManager.LevelUpEvent();
        // Leaves the Animator frozen until continueAnim fires ExitAnimation and re-enables it.
        Anim.enabled = false;
    }

    public void UpdateInterfaceImages()
    {
        face.sprite = CardImageHelper.GetPlayerSprite(cd.id);
        rarityBG.sprite = CardImageHelper.GetRarityBg((int)cd.rarity);
        levelBG.color = CardImageHelper.GetRarityTintColor((int)cd.rarity);
        rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);

        // Keeps the rarity tint but forces alpha to 0.65.
        Color tempColor = new Color(levelBG.color.r, levelBG.color.g, levelBG.color.b, 0.65f);
        levelBG.color = tempColor;
    }

    public void DecreaseCardAmount()
    {
        tick--;

        // Truncated share of amount left: amount 10 with tick 7 gives 7/8 × 10 = 8.75, shown as "8
        // / 10".
        int amountTemp = (int)((tick / (float)numTicks) * (float)amount);

        amountText.text = amountTemp + " / " + amount;
    }

    public void UpdateWithNewData()
    {
        try
        {
            // If cd.nextData is null, this line throws before any stat text changes, and the
            // exception is only logged.
            attack.text = cd.nextData.attack.ToString();
            defense.text = cd.nextData.defense.ToString();
            level.text = "Level " + (cd.lvl + 1).ToString();
        }
        catch (Exception e)
        {
            Debug.Log("Error: " + e);
        }
    }

    public void continueAnim()
    {
        Anim.SetTrigger("ExitAnimation");
        Anim.enabled = true;
    }

    void initOffsetImage()
    {
        BgImage.uvRect = new Rect(BgImage.uvRect.x, 0, BgImage.uvRect.width, BgImage.uvRect.height);
    }

    public void startAnimBg()
    {
        AnimBgBool = true;
    }

    public void stopAnimBg()
    {
        AnimBgBool = false;
        initOffsetImage();
        gameObject.SetActive(false);
    }

    public void ContinueButton()
    {
        StartCoroutine(FadeOut());
    }

    public IEnumerator FadeOut()
    {
        float alpha = cg.alpha;
        while (alpha > 0f)
        {
            yield return new WaitForEndOfFrame();
            // 1.8 alpha per second, about 0.56 s from full opacity.
            alpha -= 1.8f * Time.deltaTime;
            cg.alpha = alpha;
        }

        if (alpha <= 0.1f)
        {
            alpha = 0F;
            LineUpEventManager.LevelUptoMenuEvent();
            gameObject.SetActive(false);
        }
    }


    void Update()
    {
        if (AnimBgBool)
        {
            // The offset moves 0.01 per frame, so scroll speed follows the frame rate.
            BgImage.uvRect = new Rect(BgImage.uvRect.x, BgImage.uvRect.y - 0.01f, BgImage.uvRect.width, BgImage.uvRect.height);
        }
    }
}

/*
 * Shows the level-up popup for a magic card. A listener activates the object and calls Init, which
 * fills the texts and rarity art, resets the counter and the scrolling background, and blocks
 * section swiping. The other public methods step the counter down, show the next level, pause or
 * resume the Animator and stop the background. ContinueButton fades the CanvasGroup out, raises
 * LineUpEventManager.LevelUptoMenuEvent and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class MagicLevelUpAnimation : MonoBehaviour
{
    public RawImage BgImage;
    private CardData cd;
    private int amount;
    public Image imageAmount;
    Animator Anim;
    /// <summary>
    /// tick counts down from numTicks (8) in DecreaseCardAmount; Start and Init both reset it.
    /// </summary>
    float tick, numTicks = 8f;
    
    public TextMeshProUGUI playerName, energy, level, amountText, experienceText, improvedText;
    public TextMeshProUGUI boostSkillText, damageSkillText, healSkillText;

    /// <summary>
    /// While true, Update scrolls BgImage's texture every frame.
    /// </summary>
    private bool AnimBgBool;

    public Image rarityBorder;
    public Image rarityBG;
    public Image face;
    public Image levelBG;

    public GameObject boostObj, healObj, dmgObj;

    public CanvasGroup cg;

    void Start()
    {
        tick = numTicks;

        Anim = GetComponent<Animator>();

        startAnimBg();

        Anim.enabled = true;
    }

    void OnEnabled()
    {
        Anim.enabled = true;
    }

    public void Init(CardData cd, int amount )
    {
        SectionManager.canSwipeSection = false;
        Debug.Log("Disabled swipe");
        imageAmount.fillAmount = 1;
        tick =numTicks;

        // Fetched here as well as in Start because the listener activates the object and calls
        // Init at once, and Start has not run yet at that point on first use.
        Anim = GetComponent<Animator>();

        Anim.enabled = true;

        this.cd = cd;
        this.amount = amount;
        playerName.text = cd.name;

        energy.text = cd.mana.ToString();
        level.text = "Level " + cd.lvl.ToString();
        experienceText.text = "+ " + cd.improveExp + " EXP.";

        cg.alpha = 1;

        amountText.text = string.Empty;
        SetSkillText(true);

        UpdateInterfaceImages();
        startAnimBg();

        ActivateSkillIcon();
    }

    public void AnimationDidFinish()
    {
        Debug.Log("Animation finished, levelUP");
        HomeEventManager.LevelUpEvent();
        // Disabling the Animator leaves it on its current pose; continueAnim fires ExitAnimation
        // and re-enables it to move on.
        Anim.enabled = false;
    }

    public void ActivateSkillIcon()
    {
    }

    public void UpdateInterfaceImages()
    {
        face.sprite = CardImageHelper.GetMagicImage(cd.id);
        rarityBG.sprite = CardImageHelper.GetRarityBg((int)cd.rarity);
        levelBG.color = CardImageHelper.GetRarityTintColor((int)cd.rarity);
        rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)cd.rarity);

        // Keeps the rarity tint's RGB but forces alpha to 0.65.
        Color tempColor = new Color(levelBG.color.r, levelBG.color.g, levelBG.color.b, 0.65f);
        levelBG.color = tempColor;
    }

    public void DecreaseCardAmount()
    {
        tick--;

        // Scales amount by the share of ticks left and truncates: with amount 40, tick going from
        // 8 to 7 gives 7/8 × 40 = 35, shown as "35 / 40"; eight calls after a reset reach "0 /
        // 40".
        int amountTemp = (int)((tick / (float)numTicks) * (float)amount);

        amountText.text = amountTemp + " / " + amount;
    }

    public void UpdateWithNewData()
    {
        if (level != null)
        {
            // Shows the next level; cd.lvl itself is left unchanged.
            level.text = "Level " + (cd.lvl + 1).ToString();

            SetSkillText(false);
        }
    }
    public void SetSkillText(bool before = false)
    {
        improvedText.text = string.Empty;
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
        // Puts the texture offset back to y = 0 so the next showing starts from the same place.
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
            // Fades at 1.8 alpha per second, so from full opacity it takes about 0.56 s.
            alpha -= 1.8f * Time.deltaTime;
            cg.alpha = alpha;
        }
        if (alpha <= 0.1f)
        {
            alpha = 0F;
            LineUpEventManager.LevelUptoMenuEvent();
            gameObject.SetActive(false);
        }
        yield return null;
    }


    void Update()
    {
        if (AnimBgBool)
        {
            // The offset moves 0.01 per frame, not per second, so scroll speed follows the frame
            // rate.
            BgImage.uvRect = new Rect(BgImage.uvRect.x, BgImage.uvRect.y - 0.01f, BgImage.uvRect.width, BgImage.uvRect.height);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

/// <summary>
/// The user's mana: a "current/max" label and one image per mana point. Available points are full,
/// spent points empty, and points above the max are greyed. At the start of the user's turn the
/// refilled points fill one after the other. Cards spend mana through Player.SetCurrentMana without
/// telling the bar, so the bar follows the user's Player every frame.
/// </summary>
public class ManaBar : MonoBehaviour {

    // "current/max"
    public TextMeshProUGUI manaText;

    // One image per mana point, from the first to the fifth
    public Image[] manaPoints;

    // Seconds each refilled point takes to fill
    private const float pointFillTime = 0.15f;

    private GameManager gm;

    // The values the bar shows
    private int shownMana = -1;
    private int shownMaxMana = -1;

    // While the refill plays, the bar does not follow the player
    private bool isFilling;
    private Coroutine fillRoutine;

    void Update()
    {
        if (isFilling)
        {
            return;
        }

        if (gm == null)
        {
            gm = FindObjectOfType<GameManager>();
        }

        if (gm != null && gm.userPlayer != null)
        {
            if (gm.userPlayer.currentMana != shownMana || gm.userPlayer.maxMana != shownMaxMana)
            {
                UpdateManaText(gm.userPlayer.currentMana, gm.userPlayer.maxMana);
            }
        }
    }

    /// <summary>
    /// Plays the refill of manaDiff points up to maxMana, from currentMana, the mana left before
    /// the refill. For example manaDiff 3, max 3 and current 0 fills the first three points.
    /// </summary>
    public void SumaMana(int manaDiff, int maxMana, int currentMana)
    {
        if (!gameObject.activeInHierarchy)
        {
            UpdateManaText(maxMana, maxMana);
            return;
        }

        StopAllFilling();
        fillRoutine = StartCoroutine(FillRoutine(maxMana - manaDiff, maxMana));
    }

    /// <summary>
    /// Shows current and max mana on the label and the points at once.
    /// </summary>
    public void UpdateManaText(int currentMana, int maxMana)
    {
        shownMana = currentMana;
        shownMaxMana = maxMana;

        if (manaText != null)
        {
            manaText.text = currentMana + "/" + maxMana;
        }

        if (!isFilling)
        {
            ShowPoints(currentMana, maxMana);
        }
    }

    void ShowPoints(int currentMana, int maxMana)
    {
        if (manaPoints == null)
        {
            return;
        }

        for (int i = 0; i < manaPoints.Length; i++)
        {
            if (manaPoints[i] == null)
            {
                continue;
            }
            manaPoints[i].fillAmount = i < currentMana ? 1f : 0f;
            manaPoints[i].color = i < maxMana ? Color.white : Color.grey;
        }
    }

    void StopAllFilling()
    {
        if (fillRoutine != null)
        {
            StopCoroutine(fillRoutine);
            fillRoutine = null;
        }
        isFilling = false;
    }

    // Starts from the points of the mana left, then fills each point from fromPoint to maxMana - 1.
    IEnumerator FillRoutine(int fromPoint, int maxMana)
    {
        if (fromPoint < 0)
        {
            fromPoint = 0;
        }

        ShowPoints(fromPoint, maxMana);
        isFilling = true;

        if (manaPoints != null)
        {
            for (int i = fromPoint; i < maxMana && i < manaPoints.Length; i++)
            {
                Image point = manaPoints[i];
                if (point == null)
                {
                    continue;
                }

                float t = 0f;
                while (t < pointFillTime)
                {
                    t += Time.deltaTime;
                    point.fillAmount = Mathf.Clamp(t / pointFillTime, 0f, 1f);
                    yield return null;
                }
                point.fillAmount = 1f;
            }
        }

        isFilling = false;
        fillRoutine = null;

        // The player's mana may have changed during the refill.
        shownMana = -1;
    }
}

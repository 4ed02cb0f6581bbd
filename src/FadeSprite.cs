using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Full-screen black image that SceneLoadingManager fades in before changing scenes and fades out
/// once the match is shown. While clear it is disabled, so it does not catch the player's touches.
/// </summary>
public class FadeSprite : MonoBehaviour {

    // Seconds of a fade
    private const float fadeTime = 0.5f;

    private Image blackness;

    void Awake()
    {
        blackness = GetComponent<Image>();
        SetAlpha(0f);
        if (blackness != null)
        {
            blackness.enabled = false;
        }
    }

    /// <summary>
    /// Fades to opaque black.
    /// </summary>
    public IEnumerator FadeIn()
    {
        if (blackness != null)
        {
            blackness.enabled = true;
        }
        // The fade runs inside the caller's coroutine, so it needs nothing started on this object.
        IEnumerator fade = Fade(1f);
        while (fade.MoveNext())
        {
            yield return fade.Current;
        }
    }

    /// <summary>
    /// Fades to clear, then disables the image.
    /// </summary>
    public IEnumerator FadeOut()
    {
        IEnumerator fade = Fade(0f);
        while (fade.MoveNext())
        {
            yield return fade.Current;
        }
        if (blackness != null)
        {
            blackness.enabled = false;
        }
    }

    IEnumerator Fade(float targetAlpha)
    {
        if (blackness == null)
        {
            yield break;
        }

        float startAlpha = blackness.color.a;
        float t = 0f;
        while (t < fadeTime)
        {
            t += Time.deltaTime;
            SetAlpha(Mathf.Lerp(startAlpha, targetAlpha, t / fadeTime));
            yield return null;
        }
        SetAlpha(targetAlpha);
    }

    void SetAlpha(float alpha)
    {
        if (blackness != null)
        {
            Color c = blackness.color;
            c.a = alpha;
            blackness.color = c;
        }
    }
}

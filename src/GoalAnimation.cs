/*
 * On each Goal event it shows the goal overlay for 4 s and animates the scorer's score text. After
 * 0.9 s the text turns gold and shows the owner's new score. It then scales to 1.6, pulses to 1.8
 * and shrinks back to normal size and white. The home text is used when the scorer is the
 * UserPlayer, and the rival text otherwise.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GoalAnimation : MonoBehaviour {
    public GameObject goalOverlay;
    public Text scoreHome;
    public Text scoreRival;

	ScoreManager sm;
    float scaleSize = 1.6f;
    float emphasisSize = 1.8f;
    float scaleTime = 0.5f;
    float emphasisTime = 0.3f;

    void OnEnable () {
        GameEventManager.Goal += new GameEventManager.GoalEventHandler(GoalAnim);
    }

    void OnDisable()
    {
        GameEventManager.Goal -= new GameEventManager.GoalEventHandler(GoalAnim);
    }

    void GoalAnim(Player owner)
    {
        goalOverlay.SetActive(true);
        StartCoroutine(ShowGoalOverlay());
        Vector3 starScale = new Vector3(scaleSize, scaleSize, 1f);
        Vector3 emphasisScale = new Vector3(emphasisSize, emphasisSize, 1f);
        if (owner is UserPlayer)
        {
            StartCoroutine(scoreScale(new Vector3(1, 1, 1), starScale, emphasisScale, scaleTime, emphasisTime, scoreHome, owner.score));
        }
        else
        {
            StartCoroutine(scoreScale(new Vector3(1, 1, 1), starScale, emphasisScale, scaleTime, emphasisTime, scoreRival, owner.score));
        }


    }

    IEnumerator scoreScale(Vector3 start, Vector3 mid, Vector3 end, float scaleTime, float emphasisTime, Text scoreText, int score)
    {
        // This delay runs alongside the overlay's 4 s timer, since both coroutines start in the
        // same frame.
        yield return new WaitForSeconds(0.9f);
        scoreText.color = new Color(1, 0.8235294f, 0);
        scoreText.text = score.ToString();
        float t = 0.0f;

        while (t < scaleTime)
        {
            scoreText.transform.localScale = Vector3.Lerp(start, mid, t / scaleTime);
            yield return null;
            t += Time.deltaTime;
        }
        t = 0;
        while (t < emphasisTime)
        {
            scoreText.transform.localScale = Vector3.Lerp(mid, end, t / emphasisTime);
            yield return null;
            t += Time.deltaTime;
        }
        // Starting at 0.1 s skips part of the 0.5 s return, so its first frame is already 20% of
        // the way back: 1.8 - 0.8 × 0.2 = 1.64.
        t = 0.1f;

        while (t < scaleTime)
        {
            scoreText.transform.localScale = Vector3.Lerp(end, start, t / scaleTime);
            yield return null;
            t += Time.deltaTime;
        }
        scoreText.color = Color.white;
        // The loops stop once t reaches the duration and may end short of the target. This snaps
        // the text to exactly scale 1.
        scoreText.transform.localScale = start;
        yield return new WaitForSeconds(1.9f);
    }

    IEnumerator ShowGoalOverlay()
    {
        yield return new WaitForSeconds(4f);
        goalOverlay.SetActive(false);
    }

}

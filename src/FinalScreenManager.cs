/*
 * Runs the end-of-match screen. Win, loss and draw events fill the score, star and result texts
 * and enable the matching background. A routine then waits 1 s, writes a state number to the
 * layout's Animator (1 win, 2 draw, 3 loss, 4 win with a new division) and fades that background
 * in. A DivisionUp event received before the win switches the win path to the division routine. A
 * store-match callback fills the reward panel on wins, and disconnect and surrender events show
 * their own panel for 2 s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FinalScreenManager : MonoBehaviour {
    public GameObject disconnectedPanel;
    public GameObject rivalDisconnectedPanel;
    public GameObject rivalSurrendered;
    public Image bgWin;
    public Image bgLose;
    public Image bgDraw;
    public ParticleSystem particles;
    public Text rewardText;
    public Text infoText;
    public Text scoreText;
    public GameObject endGameLayout;
    /// <summary>
    /// progress drives the background fade and is never reset here. Once a fade has run to 1, any
    /// later DrawBg call skips its loop.
    /// </summary>
    float progress;
    float animSpeed;
    public Image userPhoto;
    public Image rivalPhoto;
    public GameObject cantLoseStarsText;
    public GameObject divisionUpParent;

    Animator animator;
    int state;
    /// <summary>
    /// newDivision is set only by OnDivisionUp and never cleared. A DivisionUp has to arrive before
    /// WinGame to change the win animation.
    /// </summary>
    bool newDivision;
    void Start()
    {
        animator = endGameLayout.GetComponent<Animator>();
        progress = 0f;
        // At speed 2 the fade from alpha 0 to 1 takes about 0.5 s.
        animSpeed = 2f;
        // Photos are set now and again whenever the photo-loaded events fire, so a photo that
        // finishes loading later still appears.
        SetUserPhoto();
        SetRivalPhoto();
    }

    void OnEnable()
    {
        GameEventManager.GameWin += new GameEventManager.GameEndWithResultEventHandler(WinGame);
        GameEventManager.GameLost += new GameEventManager.GameEndWithResultEventHandler(LoseGame);
        GameEventManager.GameDraw += new GameEventManager.GameEndWithResultEventHandler(DrawGame);
        GameEventManager.RivalDisconnected += new GameEventManager.GameEndEventHandler(RivalDisconnected);
        GameEventManager.ConnectionLost += new GameEventManager.GameEndEventHandler(LostConnection);
        GameEventManager.RivalSurrendered += new GameEventManager.GameEndEventHandler(RivalSurrendered);
        EventManager.UserPhotoLoaded += new EventManager.UserInfoUpdatedHandler(SetUserPhoto);
        EventManager.RivalPhotoLoaded += new EventManager.UserInfoUpdatedHandler(SetRivalPhoto);
        GameEventManager.StoreMatchResultDidCallBack += new GameEventManager.StoreMatchResultDidCallBackHandler(OnStoreMatchDidCallBack);
        EventManager.DivisionUp += new EventManager.LevelUpHandler(OnDivisionUp);
    }

    void OnDisable()
    {
        GameEventManager.GameWin -= new GameEventManager.GameEndWithResultEventHandler(WinGame);
        GameEventManager.GameLost -= new GameEventManager.GameEndWithResultEventHandler(LoseGame);
        GameEventManager.GameDraw -= new GameEventManager.GameEndWithResultEventHandler(DrawGame);
        GameEventManager.RivalDisconnected -= new GameEventManager.GameEndEventHandler(RivalDisconnected);
        GameEventManager.ConnectionLost -= new GameEventManager.GameEndEventHandler(LostConnection);
        GameEventManager.RivalSurrendered -= new GameEventManager.GameEndEventHandler(RivalSurrendered);
        EventManager.UserPhotoLoaded -= new EventManager.UserInfoUpdatedHandler(SetUserPhoto);
        EventManager.RivalPhotoLoaded -= new EventManager.UserInfoUpdatedHandler(SetRivalPhoto);
        GameEventManager.StoreMatchResultDidCallBack -= new GameEventManager.StoreMatchResultDidCallBackHandler(OnStoreMatchDidCallBack);
        EventManager.DivisionUp -= new EventManager.LevelUpHandler(OnDivisionUp);
    }

    private void SetUserPhoto() {
        userPhoto.sprite = FacebookFacade.userPicture;
    }
    
    private void SetRivalPhoto() {
        rivalPhoto.sprite = FacebookFacade.rivalPicture;
    }
    
    /// <summary>
    /// Only a win fills the reward panel; cash and box values sent with other results are ignored.
    /// </summary>
    public void OnStoreMatchDidCallBack(GameResult res, int cash, BoxData box = null) {
        if (res == GameResult.Win) {
            endGameLayout.GetComponent<EndGameAnimation>().SetReward(cash, box);
        }
    }

    public void OnDivisionUp(int division) {
        newDivision = true;
    }

    public void WinGame(int homeScore, int rivalScore, int starsWon)
    {
        // Stars won get a leading plus, so 3 is shown as "+3".
        rewardText.text = "+" + starsWon.ToString();
        infoText.GetComponent<I18N>().setKey("match_win");
        scoreText.text = homeScore + "-" + rivalScore;
        bgWin.enabled = true;
		if (!newDivision) {
			StartCoroutine (WinGameRoutine ());
		} else {
			StartCoroutine (DivisionRewardRoutine ());
		}
    }

    public void DrawGame(int homeScore, int rivalScore, int stars)
    {
        infoText.GetComponent<I18N>().setKey("match_draw");
        scoreText.text = homeScore + "-" + rivalScore;
        bgDraw.enabled = true;
        StartCoroutine(DrawGameRoutine());
    }

    public void LoseGame(int homeScore, int rivalScore, int starsLost)
    {
        // Stars lost are written as given, with no sign added. A zero loss also shows the
        // cantLoseStarsText notice when that object is assigned.
        rewardText.text = starsLost.ToString();
        infoText.GetComponent<I18N>().setKey("match_lose");
        scoreText.text = homeScore + "-" + rivalScore;
        bgLose.enabled = true;
        if(starsLost == 0 && cantLoseStarsText != null)
        {
            cantLoseStarsText.SetActive(true);
        }
        StartCoroutine(LoseGameRoutine());
    }

    public void RivalDisconnected()
    {
        StartCoroutine(RivalDisconnectedRoutine());
    }

    public void RivalSurrendered()
    {
        StartCoroutine(RivalSurrenderedRoutine());
    }

    public void LostConnection()
    {
        StartCoroutine(LostConnectionRoutine());
    }

    IEnumerator DrawBg()
    {
        yield return new WaitForSeconds(1.5f);
        // state matches at most one of the three branches. Each fade changes only the alpha and
        // keeps the image's own colour.
        if (state == 1 || state == 4)
        {
            Color c = bgWin.color;
            while (progress < 1f)
            {
                c.a = Mathf.Lerp(0f, 1f, progress);
                bgWin.color = c;
                yield return new WaitForEndOfFrame();
                progress += Time.deltaTime * animSpeed;
            }
        }
        if (state == 3)
        {
            Color c = bgLose.color;
            while (progress < 1f)
            {
                c.a = Mathf.Lerp(0f, 1f, progress);
                bgLose.color = c;
                yield return new WaitForEndOfFrame();
                progress += Time.deltaTime * animSpeed;
            }
        }
        if (state == 2)
        {
            Color c = bgDraw.color;
            while (progress < 1f)
            {
                c.a = Mathf.Lerp(0f, 1f, progress);
                bgDraw.color = c;
                yield return new WaitForEndOfFrame();
                progress += Time.deltaTime * animSpeed;
            }
        }
    }

    IEnumerator EndGameRoutine()
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(6f);
        animator.enabled = false;
    }

    IEnumerator WinGameRoutine()
    {
        yield return new WaitForSeconds(1f);
        state = 1;
        animator.SetInteger("state", state);
        particles.Play();
        // DrawBg waits a further 1.5 s, so the background starts fading about 2.5 s after the
        // result event.
        StartCoroutine(DrawBg());
    }

    IEnumerator DivisionRewardRoutine()
    {
        yield return new WaitForSeconds(1f);
        if (divisionUpParent != null) {
            // Loads the stadium prefab for the user's current division by name from Resources. For
            // example, division 2 loads "StadiumPrefabs/Stadium_2". It is parented under
            // divisionUpParent and then placed at local position (-5, -15, 0).
            GameObject div = (GameObject)Instantiate(Resources.Load<GameObject>("StadiumPrefabs/Stadium_" + User.userDivision), divisionUpParent.transform, true);
            div.transform.localPosition = new Vector3(-5, -15, 0);
            div.SetActive(true);
        }
        state = 4;
        animator.SetInteger("state", state);
        particles.Play();
        StartCoroutine(DrawBg());
    }

    IEnumerator LoseGameRoutine()
    {
        yield return new WaitForSeconds(1f);
        state = 3;
        animator.SetInteger("state", state);
        StartCoroutine(DrawBg());
    }

    IEnumerator DrawGameRoutine()
    {
        yield return new WaitForSeconds(1f);
        state = 2;
        animator.SetInteger("state", state);
        StartCoroutine(DrawBg());
    }

    IEnumerator RivalDisconnectedRoutine()
    {
        // Each notice panel is shown for 2 s and then hidden; these routines leave state and the
        // Animator untouched.
        rivalDisconnectedPanel.SetActive(true);
        yield return new WaitForSeconds(2f);
        rivalDisconnectedPanel.SetActive(false);
    }

    IEnumerator RivalSurrenderedRoutine()
    {
        rivalSurrendered.SetActive(true);
        yield return new WaitForSeconds(2f);
        rivalSurrendered.SetActive(false);
    }

    IEnumerator LostConnectionRoutine()
    {
        disconnectedPanel.SetActive(true);
        yield return new WaitForSeconds(2f);
        disconnectedPanel.SetActive(false);
    }
}

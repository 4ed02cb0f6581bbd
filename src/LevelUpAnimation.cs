/*
 * Controls the level-up overlay. HomeManager activates it and then raises LevelUpAnim, which fills
 * in the player level and the keeper defense before and after. While the overlay is enabled,
 * section swiping is turned off. The background scrolls each frame between startAnimBg and
 * stopAnimBg, and stopAnimBg also resets the scroll and hides the overlay. continueAnim pulses the
 * button and triggers the Animator's ExitAnimation. The sound methods only raise HomeEventManager
 * events.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class LevelUpAnimation : MonoBehaviour {

    public RawImage BgImage;

    public TextMeshProUGUI currentLevelKeeper;
    public TextMeshProUGUI nextLevelKeeper;

    public TextMeshProUGUI levelPlayer;

    private Animator Anim;
    public Button MyButton;
    /// <summary>
    /// Shared by both halves of the button pulse and reset to 0 after each half.
    /// </summary>
    private float Progress = 0.0f;

    private bool AnimBgBool = false;

    private float AnimSpeed = 5;

    /// <summary>
    /// Subtracted from the button's scale. Its z of 1 takes z to 0 when the scale starts at 1.
    /// </summary>
    private Vector3 scale = new Vector3(0.4f, 0.5f, 1);

    void Start ()
    {
        Anim = GetComponent<Animator>();
    }

	void OnEnable()
	{
		EventManager.LevelUpAnim += OnLevelUpAnim;
		SectionManager.canSwipeSection = false;
	}

	void OnDisable()
	{
		EventManager.LevelUpAnim -= OnLevelUpAnim;
	}

	private void OnLevelUpAnim(int newLvl)
	{
		levelPlayer.text = newLvl.ToString ();
        // Shows defense minus one as the old value, on the basis that User.keeper.defense already
        // holds the new level.
        currentLevelKeeper.text = (User.keeper.defense - 1).ToString();
        nextLevelKeeper.text = User.keeper.defense.ToString();
	}

    public void continueAnim()
    {
        AnimButton();

        Anim.SetTrigger("ExitAnimation");
        Anim.enabled = true;
    }

    private void initOffsetImage()
    {
        BgImage.uvRect = new Rect(BgImage.uvRect.x, 0f, BgImage.uvRect.width, BgImage.uvRect.height);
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

    private void AnimButton()
    {
        StartCoroutine(AnimButtonR());   
    }

    IEnumerator AnimButtonR()
    {
        // Disabling the button for the whole pulse stops a second tap from starting an overlapping
        // coroutine.
        MyButton.interactable = false;

        Vector3 minPos = MyButton.transform.localScale - scale;

        Vector3 pos = MyButton.transform.localScale;

        // At AnimSpeed 5, each half lasts about 0.2 s. For example, a scale of (1,1,1) shrinks to
        // (0.6,0.5,0) and returns.
        while (Progress < 1.0f)
        {
            MyButton.transform.localScale = Vector3.Lerp(pos, minPos, Progress);
            yield return new WaitForEndOfFrame();
            Progress += Time.deltaTime * AnimSpeed;
        }

        Progress = 0.0f;

        while (Progress < 1.0f)
        {
            MyButton.transform.localScale = Vector3.Lerp(minPos, pos, Progress);
            yield return new WaitForEndOfFrame();
            Progress += Time.deltaTime * AnimSpeed;
        }

        Progress = 0.0f;

        yield return new WaitForEndOfFrame();

        MyButton.interactable = true;
    }

    void Update()
    {
        if (AnimBgBool)
        {
            // Scrolls 0.01 UV units per frame, so the speed depends on frame rate.
            BgImage.uvRect = new Rect(BgImage.uvRect.x, BgImage.uvRect.y - 0.01f, BgImage.uvRect.width, BgImage.uvRect.height);
        }
    }

    public void BoingSound()
    {
        HomeEventManager.BoingEvent();
    }

    public void FallSound()
    {
        HomeEventManager.BoxFallEvent();
    }

    public void CompleteSound()
    {
        HomeEventManager.BarCompleteEvent();
    }

    public void YeahSound()
    {
        HomeEventManager.YeahEvent();
    }
}

/*
 * Shows the goal box, which fills as goals are scored, then opens, then waits out a cooldown
 * before filling again. GoalBoxData picks the status from the timer and goal counts, and the
 * controller redraws the progress bar, goal text, panel and button to match. Awake stores the
 * box's resting pose so the empty and timeout states can put it back after the opening animation
 * has moved it. External callers drive it through SetData, SetGoalAmount and SetTimer, and OpenBox
 * passes opening to BoxServices.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;
using DG.Tweening;


public class GoalBoxController : MonoBehaviour {
    public GoalBoxData data;

    public TextMeshProUGUI goalsText;
    public TextMeshProUGUI timeLeftText;
    public TextMeshProUGUI openText;

    public Button openButton;
    public Image slider;
    public Image panel;
    public Sprite waitingPanel;
    public Sprite openPanel;

    public Animator anim;
    /// <summary>
    /// Full width, in layout units, of the progress bar when the goal count is reached.
    /// </summary>
    private const float MaxSizeProgressBar = 320f;

    public Transform boxTransform;

    // initial rotation
    Quaternion originalRotation;
    Vector3 originalPosition;

    public void SetData (GoalBoxData data) {
        this.data = data;
        UpdateInterfaceData ();
    }

    public void Awake () {
        originalRotation = boxTransform.localRotation;
        originalPosition = boxTransform.localPosition;
    }

    public void UpdateInterfaceData () {
        UpdateSlider ();
        UpdateGoalText ();
        

        switch (data.status) {
            case BoxStatus.Empty:
                SetEmptyState ();
                break;
            case BoxStatus.ReadyToOpen:
                SetCanOpenState ();
                break;
            case BoxStatus.WaitingTimeout:
                SetTimeoutState ();
                break;
            default:
                break;
        }
    }

    private void UpdateSlider () {
        // sizeDelta is a struct copy, so it must be written back to take effect.
        Vector2 newSize = slider.GetComponent<RectTransform>().sizeDelta;
        if (data.goalsCurrent == 0) {
            newSize.x = 0;
            slider.GetComponent<RectTransform>().sizeDelta = newSize;
        } else {
            // Width scales linearly: 3 of 10 goals gives 3 * 320 / 10 = 96, and going past the
            // target is clamped at 320.
            float remap = data.goalsCurrent * MaxSizeProgressBar / data.goalsNeeded;
            newSize.x = remap;
            if (newSize.x > MaxSizeProgressBar)
                newSize.x = MaxSizeProgressBar;
            slider.GetComponent<RectTransform>().sizeDelta = newSize;
        }
    }

    private void UpdateGoalText () {
        goalsText.text = data.goalsCurrent + "/" + data.goalsNeeded;
    }

    public void SetGoalAmount (int amount) {
        // Goals only count while the box is filling; this neither re-evaluates the status nor
        // redraws, which happens on the next UpdateInterfaceData.
        if (data.status == BoxStatus.Empty) {
            data.goalsCurrent = amount;
            anim.enabled = false;
        }
    }


    private void SetCanOpenState () {
        data.status = BoxStatus.ReadyToOpen;
        // The animated, openable look needs an assigned button; otherwise only the status changes.
        if (openButton != null) {
            anim.enabled = true;
            openButton.gameObject.SetActive (true);
            openButton.interactable = true;
            openText.gameObject.SetActive (true);
            slider.gameObject.transform.parent.gameObject.SetActive (false);
            panel.sprite = openPanel;
            timeLeftText.gameObject.SetActive (false);
        }
    }

    public void UpdateTimer () {
        if (data.status == BoxStatus.WaitingTimeout) {
            TimeSpan time = TimeSpan.FromSeconds (data.timeLeft);
            // Zero seconds produces an empty string, and whole days are dropped because only
            // Hours, Minutes and Seconds are read.
            string format = string.Empty;
            if (time.Hours > 0) {
                format = format + time.Hours + "h ";
            }
            if (time.Minutes > 0) {
                format = format + time.Minutes + "min ";
            }

            if (time.Seconds > 0) {
                format = format + time.Seconds + "s";
            }
            if (timeLeftText != null) {
                timeLeftText.text = format;
            }
        }
    }

    public void SetTimer (int time) {
        if (data.status == BoxStatus.WaitingTimeout) {
            data.timeLeft = time;
            // Expiry always goes to Empty without comparing goal counts.
            if (data.timeLeft <= 0) {
                SetEmptyState ();
            } else {
                UpdateTimer ();
            }
        }
    }

    private void SetTimeoutState () {
        data.status = BoxStatus.WaitingTimeout;
        UpdateTimer ();
        // Restores the pose cached in Awake before stopping the animator, so the box does not
        // freeze mid-animation.
        boxTransform.localPosition = originalPosition;
        boxTransform.localRotation = originalRotation;
        anim.enabled = false;
        if (openButton != null) {
            openButton.gameObject.SetActive (true);
            openText.gameObject.SetActive (false);
            openButton.interactable = false;
            timeLeftText.gameObject.SetActive (true);
            slider.gameObject.transform.parent.gameObject.SetActive (false);
        }
        panel.sprite = waitingPanel;
    }

    private void SetEmptyState () {
        data.status = BoxStatus.Empty;
        panel.sprite = waitingPanel;
        boxTransform.localPosition = originalPosition;
        boxTransform.localRotation = originalRotation;
        anim.enabled = false;
        if (openButton != null) {
            openButton.gameObject.SetActive (false);
            timeLeftText.gameObject.SetActive (false);
            slider.gameObject.transform.parent.gameObject.SetActive (true);
        }
        // Redraws the bar, whose parent may have just been reactivated.
        UpdateSlider ();
    }

    public void OpenBox () {
        BoxServices services = FindObjectOfType<BoxServices> ();
        services.OpenGoalBox ();
    }
}

public class GoalBoxData {
    public BoxStatus status;
    public int goalsCurrent;
    public int goalsNeeded;
    public int timeLeft;
    public int timeLeftWhenCreated;
    
    public GoalBoxData (int goalsCurrent, int goalsNeeded, int timeLeft) {
        this.goalsCurrent = goalsCurrent;
        this.goalsNeeded = goalsNeeded;
        this.timeLeft = timeLeft;
        // End-of-countdown timestamp: seconds left plus Time.realtimeSinceStartup.
        timeLeftWhenCreated = timeLeft+ (int)Time.realtimeSinceStartup;
        UpdateStatus();
    }

    public void UpdateStatus () {
        // A running cooldown wins over the goal count; with no timer, 5 of 5 goals is ReadyToOpen
        // and 4 of 5 is Empty.
        if (timeLeft > 0) {
            status = BoxStatus.WaitingTimeout;
        } else {
			if(this.goalsCurrent >= this.goalsNeeded) {
				status = BoxStatus.ReadyToOpen;
			}else {
				status = BoxStatus.Empty;
			}
        }
    }

    public void AddGoals (int goals) {
        this.goalsCurrent += goals;
        UpdateStatus();
    }
}

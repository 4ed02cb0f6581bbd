/*
 * Shows the video box, which fills as rewarded videos are watched, then opens, then cools down
 * before refilling. VideoBoxData derives the status from the timer and video counts, and the
 * controller shows the matching panel, button, countdown and fill bar. It restores the cached box
 * pose whenever the opening animation must stop. ViewVideo starts a video through TapJoyPRINOTRA
 * only while the box is filling, and OpenBox hands opening to BoxServices.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;
using DG.Tweening;

public class VideoBoxController : MonoBehaviour {
    public VideoBoxData data;
    public int timerWhenCreated;

    public Button openButton;
    public Image slider;
    public Image panel;
    public TextMeshProUGUI countdownText;
    public TextMeshProUGUI openText;
    public TextMeshProUGUI videoProgressText;

    public Animator anim;
    private const float MaxSizeProgressBar = 320f;

    public Transform boxTransform;

    // initial rotation
    Quaternion originalRotation;
    Vector3 originalPosition;

    public Sprite waitingPanel;
    public Sprite openPanel;

    public void Awake () {
        // With the feature off, the object is deactivated, but the pose is still cached below
        // since Awake carries on.
        if (!Config.videoBoxEnabled) {
            gameObject.SetActive (false);
        }
        originalRotation = boxTransform.localRotation;
        originalPosition = boxTransform.localPosition;
    }

    public void SetData (VideoBoxData data) {
        // A null data leaves the previous data and UI in place.
        if (data == null)
            return;
        this.data = data;
        UpdateInterfaceData ();
    }

    public void UpdateInterfaceData () {
        UpdateSlider ();
        // The progress text, for example "2/5", is written before the state switch and regardless
        // of status.
        videoProgressText.text = data.videosSeen+"/"+data.videosNeeded;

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


    public void SetTimer (int time) {
        if (data.status == BoxStatus.WaitingTimeout) {
            data.timeLeft = time;
            // Expiry moves to Empty, where the fill bar and video count show again.
            if (data.timeLeft <= 0) {
                SetEmptyState ();
            } else {
                UpdateTimer ();
            }
        }
    }

    public void UpdateTimer () {
        if (data.status == BoxStatus.WaitingTimeout) {
            TimeSpan time = TimeSpan.FromSeconds (data.timeLeft);
                // Starts empty, so zero seconds writes an empty countdown; 3725 s gives "1h 2min
                // 5s".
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
            if (countdownText != null) {
                countdownText.text = format;
            }

        }
    }
    private void SetCanOpenState () {
        data.status = BoxStatus.ReadyToOpen;
        // Without an assigned button, only the status changes.
        if (openButton != null) {
            anim.enabled = true;
            openButton.gameObject.SetActive (true);
            openButton.interactable = true;
            slider.gameObject.transform.parent.gameObject.SetActive (false);
            panel.sprite = openPanel;
            countdownText.gameObject.SetActive (false);
            openText.gameObject.SetActive (true);
        }
    }

    private void SetTimeoutState () {
        data.status = BoxStatus.WaitingTimeout;
        UpdateTimer ();
        // Puts the box back in its Awake pose and stops the animator, so it rests still while
        // waiting.
        boxTransform.localPosition = originalPosition;
        boxTransform.localRotation = originalRotation;
        anim.enabled = false;
        if (openButton != null) {
            openButton.gameObject.SetActive (true);
            openText.gameObject.SetActive (false);
            openButton.interactable = false;
            countdownText.gameObject.SetActive (true);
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
            countdownText.gameObject.SetActive (false);
            slider.gameObject.transform.parent.gameObject.SetActive (true);
        }
        UpdateSlider ();
    }

    private void UpdateSlider () {
        if (data.videosSeen == 0) {
            slider.fillAmount = 0;
        } else {

            // Float division gives the fill fraction, for example 2 of 5 videos gives 0.4;
            // Image.fillAmount clamps values outside 0 to 1.
            float remap = (float)data.videosSeen / (float)data.videosNeeded;
            slider.fillAmount = remap;
        }
    }

    public void ViewVideo () {
        // Videos only count toward an empty, filling box; in other states the tap does nothing.
        if (data.status == BoxStatus.Empty) {
            TapJoyPRINOTRA.ViewVideo ();
        }
    }

    public void OpenBox () {
        BoxServices services = FindObjectOfType<BoxServices> ();
        services.OpenVideoBox ();
    }
}

public class VideoBoxData {
    public BoxStatus status;
    public int videosSeen;
    public int videosNeeded;
    public int timeLeft;
    public int timeLeftWhenCreated;

    public VideoBoxData (int videosCurrent, int videosNeeded, int timeLeft) {
        this.videosSeen = videosCurrent;
        this.videosNeeded = videosNeeded;
        this.timeLeft = timeLeft;
        timeLeftWhenCreated =timeLeft+ (int)Time.realtimeSinceStartup;
        UpdateStatus ();
    }

    public void UpdateStatus () {
        // A running cooldown takes priority; without one, enough videos make the box openable, and
        // otherwise it is Empty.
        if (timeLeft > 0) {
            status = BoxStatus.WaitingTimeout;
        } else {
            if (this.videosSeen >= this.videosNeeded) {
                status = BoxStatus.ReadyToOpen;
            } else {
                status = BoxStatus.Empty;
            }
        }
    }

    /// <summary>
    /// Each call adds numVideo (one by default) and recomputes the status, so reaching videosNeeded
    /// with no timer makes the box ReadyToOpen.
    /// </summary>
    public void AddVideo (int numVideo = 1) {
        this.videosSeen += numVideo;
        UpdateStatus ();
    }
}

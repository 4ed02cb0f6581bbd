/*
 * Drives the free box widget. FreeBoxData holds how many boxes are stored and the seconds left
 * until the next one, and the controller maps that onto the panel, button, countdown and box-count
 * sprites. An external caller feeds remaining seconds through SetTimer; reaching zero adds one box
 * and switches to the openable state. OpenBox hands opening to BoxServices.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;
using DG.Tweening;

public class FreeBoxController : MonoBehaviour {
    public FreeBoxData data;

    public Image imageBox1;
    public Image imageBox2;
    public Image panel;
    public Button openButton;
    public Sprite availableBox;
    public Sprite emptyBox;
    public Sprite waitingPanel;
    public Sprite openPanel;


    public TextMeshProUGUI countdownText;
    public TextMeshProUGUI openText;

    public void SetData(FreeBoxData data){
        this.data = data;
        UpdateInterfaceData ();
    }

    public void UpdateInterfaceData () {
        UpdateTimer();

        // Only the two statuses FreeBoxData can assign are handled; any other status leaves the UI
        // as it is.
        switch(data.status){
        case BoxStatus.ReadyToOpen:
            SetCanOpenState();
            break;
        case BoxStatus.WaitingTimeout:
            SetTimeoutState ();
            break;
        default:
            break;
        }
    }


    private void UpdateSprites () {
        if (imageBox1) {
            // Two box images show the stored count: 0 gives both empty, 1 gives the first filled,
            // and 2 or more gives both filled; a negative amount changes neither sprite.
            if (data.amount == 0) {
                imageBox1.sprite = emptyBox;
                imageBox2.sprite = emptyBox;
            } else {
                if (data.amount >= 1) {
                    imageBox1.sprite = availableBox;
                    imageBox2.sprite = emptyBox;
                }
                if (data.amount >= 2) {
                    imageBox2.sprite = availableBox;
                }
            }
        }
    }

    public void UpdateTimer () {
        if (data.status == BoxStatus.WaitingTimeout) {
            TimeSpan time = TimeSpan.FromSeconds (data.timeLeft);
            // Starts as a space so an empty countdown still has text; an hours part replaces it,
            // so 3725 s gives "1h 2min 5s" while 90 s gives " 1min 30s".
            string format = " ";
            if (time.Hours > 0) {
                    format = time.Hours + "h ";
                }
            if (time.Minutes > 0) {
                format = format + time.Minutes + "min ";
            }

            if (time.Seconds > 0) {
                format = format + time.Seconds + "s";          
            }
            if(countdownText != null){
                countdownText.text = format;
            }
        }else if(countdownText != null){
            countdownText.text = " ";
        }
    }

    public void SetTimer (int time) {
        if (data.status == BoxStatus.WaitingTimeout) {
            data.timeLeft = time;
            // Reaching zero credits one box; later ticks are ignored because the status is no
            // longer WaitingTimeout.
            if (data.timeLeft <= 0) {
                data.amount++;
                SetCanOpenState ();
            } else {
                UpdateTimer ();
            }
        }
    }


    private void SetCanOpenState () {
        data.status = BoxStatus.ReadyToOpen;
        // UI changes are skipped when countdownText is unassigned, but the status and sprites
        // still update.
        if (countdownText != null){
            countdownText.text = I18NDictionary.Get ("buttons", "button_open", "OPEN");
            openButton.interactable = true;
            openText.gameObject.SetActive(true);
            countdownText.gameObject.SetActive(false);
            panel.sprite = openPanel;
        }
        UpdateSprites();
    }

    private void SetTimeoutState () {
        data.status = BoxStatus.WaitingTimeout;
        UpdateTimer ();
        openButton.interactable = false;
        openText.gameObject.SetActive(false);
        countdownText.gameObject.SetActive(true);
        panel.sprite = waitingPanel;
        UpdateSprites ();
    }

    public void OpenBox () {
        BoxServices services = FindObjectOfType<BoxServices> ();
        services.OpenFreeBox ();
    }
}

public class FreeBoxData {
    public BoxStatus status;
    public int amount;
    public int timeLeft;
    public int timeLeftWhenCreated;

    public FreeBoxData (int amount, int timeLeft){
		this.amount = amount;
		this.timeLeft = timeLeft;
        // The Time.realtimeSinceStartup second at which the countdown ends; for example, 600 s
        // left at 120 s after startup gives 720.
        timeLeftWhenCreated =timeLeft+ (int)Time.realtimeSinceStartup;
		// Any stored box makes the box openable regardless of the timer.
		if (amount > 0) {
			status = BoxStatus.ReadyToOpen;
		} else {
			status = BoxStatus.WaitingTimeout;
		}
	}

	public void UpdateStatus () {
		if (amount > 0) {
			status = BoxStatus.ReadyToOpen;
		} else {
			status = BoxStatus.WaitingTimeout;
		}
	}
}

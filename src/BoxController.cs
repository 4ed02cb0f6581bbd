/*
 * Displays one reward box slot and handles presses on it. SetData stores a BoxData and calls
 * UpdateInterfaceData, which loads the sprites and timer and then applies one of four visual
 * states chosen by data.status. Each state method writes that status back and toggles the bars,
 * glow, empty text and bubbles. The Animator is enabled only in the ready-to-open state, and every
 * other state returns the transform to its Awake pose. OpenInfo opens the box, shows an info popup
 * or ignores the press. Box actions go to a BoxServices found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class BoxController: MonoBehaviour {    
    public int id;
	public BoxData data;
    public TextMeshProUGUI timeLeft;
    public Image image;
    public Image bg;
    public Color countdownColor;
    public Color lockedColor;
    public Image lockedBar;
    public Image countdownBar;
    public Image glow;
    public GameObject bubble;
    public TextMeshProUGUI emptyText;
    public GameObject bubbleOpen;

    public Transform boxTransform;
    private Quaternion originalRotation;
    private Vector3 originalPosition;

    public Animator anim;

    /// <summary>
    /// Captures the pose before any animation runs, so DisableCanOpenAnimation can undo whatever
    /// the Animator moved.
    /// </summary>
    public void Awake()
    {
        this.originalRotation = boxTransform.localRotation;
        this.originalPosition = boxTransform.localPosition;
    }

    /// <summary>
    /// A null argument is ignored, leaving the previous data and display unchanged.
    /// </summary>
    public void SetData(BoxData data)
    {
        if (data != null)
        {
            this.id = data.id;
            this.data = data;

            this.UpdateInterfaceData();
        }
    }

    /// <summary>
    /// Restores the Awake pose before disabling the Animator, because disabling it alone would
    /// leave the box at its last animated position.
    /// </summary>
    protected void DisableCanOpenAnimation()
    {
        boxTransform.localPosition = originalPosition;
        boxTransform.localRotation = originalRotation;
        anim.enabled = false;
    }

    public void UpdateInterfaceData()
    {
        this.LoadBgSprite();
        this.UpdateTimer();
        this.LoadBoxSprite();
        this.image.enabled = true;

        // A status outside these four cases leaves only the sprites, the timer text and the
        // enabled image set above.
        switch(data.status)
        {
            case BoxStatus.Empty:
                SetEmptyState();
                break;
            case BoxStatus.Idle:
                SetIdleState();
                break;
            case BoxStatus.ReadyToOpen:
                SetCanOpenState();
                break;
            case BoxStatus.WaitingTimeout:
                SetTimeoutState();
                break;
        }
    }

    private void LoadBoxSprite()
    {
        this.image.sprite = CardImageHelper.GetBox(data.type);
    }

    private void LoadBgSprite() {
        Sprite boxBG = null;

        // Empty reuses the Idle background; the status is cast to int and used as the index for
        // GetBoxBG.
        BoxStatus status = data.status;
        if(status == BoxStatus.Empty)
            status = BoxStatus.Idle;

        boxBG = CardImageHelper.GetBoxBG((int)status);
        
        if (bg)
        {
            bg.sprite = boxBG;
        }
    }

    public void UpdateTimer()
    {
        // Hours, Minutes and Seconds are components, and zero parts are left out: 3725 s gives "1h
        // 2min 5s", 120 s gives "2min " and 0 s gives an empty string.
        TimeSpan timeSpan = TimeSpan.FromSeconds(data.timeLeft);
        string timeString = string.Empty;

        if(timeSpan.Hours > 0)
            timeString += timeSpan.Hours + "h ";
        if(timeSpan.Minutes > 0)
            timeString += timeSpan.Minutes + "min ";
        if (timeSpan.Seconds > 0)
            timeString += timeSpan.Seconds + "s";

        if (timeLeft != null)
            this.timeLeft.text = timeString;        
	}

    /// <summary>
    /// Same format as UpdateTimer, but returned instead of written to the label.
    /// </summary>
    public string GetFormatedTimer()
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(this.data.timeLeft);
        string timeString = string.Empty;

        if (timeSpan.Hours > 0)
            timeString += timeSpan.Hours + "h ";
        if (timeSpan.Minutes > 0)
            timeString += timeSpan.Minutes + "min ";
        if (timeSpan.Seconds > 0)
            timeString += timeSpan.Seconds + "s";

        return timeString;
    }

    /// <summary>
    /// Only a box in WaitingTimeout takes the new time; any other status ignores the call. A
    /// negative value asks BoxServices to refresh all boxes instead of redrawing, while 0 still
    /// redraws, as an empty timer.
    /// </summary>
    public void SetTimer(int time)
    {
        if(data.status == BoxStatus.WaitingTimeout)
        {
            data.timeLeft = time;
            if(data.timeLeft < 0)
            {
                FindObjectOfType<BoxServices>().RefreshBoxes();
            }
            else
            {
                UpdateTimer();
            }
        }        
    }

    private void SetCanOpenState()
    {
        this.data.status = BoxStatus.ReadyToOpen;

        // Each state method changes its child objects only when its guard reference is set, but it
        // writes the status either way.
        if (this.timeLeft != null)
        {
            anim.enabled = true;
            this.timeLeft.text = string.Empty;
            LoadBgSprite();
            LoadBoxSprite();

            this.countdownBar.gameObject.SetActive(false);
            this.lockedBar.gameObject.SetActive(false);
            this.glow.gameObject.SetActive(true);
            this.emptyText.gameObject.SetActive(false);
            bubbleOpen.SetActive(true);
        }        
    }

    private void SetTimeoutState()
    {
        this.data.status = BoxStatus.WaitingTimeout;

        if (this.countdownBar != null)
        {
            DisableCanOpenAnimation();
            LoadBgSprite();
            LoadBoxSprite();

            this.countdownBar.gameObject.SetActive(true);
            this.lockedBar.gameObject.SetActive(false);
            this.glow.gameObject.SetActive(false);
            this.emptyText.gameObject.SetActive(false);
            this.timeLeft.color = this.countdownColor;

            bubble.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the box image; UpdateInterfaceData re-enables it before other states apply.
    /// </summary>
    private void SetEmptyState()
    {
        this.data.status = BoxStatus.Empty;

        if (image)
        {
            DisableCanOpenAnimation();

            image.enabled = false;
            LoadBgSprite();
            LoadBoxSprite();
            
            this.countdownBar.gameObject.SetActive(false);
            this.lockedBar.gameObject.SetActive(false);
            this.glow.gameObject.SetActive(false);
            this.emptyText.gameObject.SetActive(true);

            bubble.SetActive(false);
            bubbleOpen.SetActive(false);
        }
        
    }

    private void SetIdleState()
    {
        BoxesManager boxesManager = FindObjectOfType<BoxesManager>();
        this.data.status = BoxStatus.Idle;

        if (timeLeft)
        {
            DisableCanOpenAnimation();
            this.timeLeft.text = string.Empty;
            LoadBgSprite();
            LoadBoxSprite();

            this.countdownBar.gameObject.SetActive(false);
            this.lockedBar.gameObject.SetActive(true);
            this.glow.gameObject.SetActive(false);
            this.emptyText.gameObject.SetActive(false);

            // The idle label shows the manager's timer text for this box, in the locked color,
            // replacing the empty text set above.
            this.timeLeft.text = boxesManager.GetBoxTimer(data);
            this.timeLeft.color = this.lockedColor;

            // The bubble shows only while no box anywhere is counting down.
            if(!boxesManager.IsAnyBoxInProgress())
            {
                bubble.SetActive(true);
            }
            else
            {
                bubble.SetActive(false);
            }
        }
    }

    public void OpenBox()
    {
        BoxServices boxesManager = FindObjectOfType<BoxServices>();
        boxesManager.OpenBox(data.id, data.type);
    }

	public void OpenInfo() {
        // The pressed event is raised before the null check, so it fires even for a slot with no
        // data.
        HomeEventManager.BoxPressedEvent();

        if (this.data == null)
            return;

        // Ready boxes open at once, Empty boxes ignore the press, and Idle or counting-down boxes
        // show the info popup.
        if(data.status == BoxStatus.ReadyToOpen)
        {
            OpenBox();
        }
        else if(data.status != BoxStatus.Empty)
        {
            OpenInfoPopUp();
        }        
	}

    private void OpenInfoPopUp()
    {
        BoxPopUpController boxPopUp = FindObjectOfType<BoxPopUpController>();
        boxPopUp.gameObject.SetActive(true);
        boxPopUp.Init(data);
    }

    public void BuyTimeOut()
    {
        BoxServices boxesManager = FindObjectOfType<BoxServices>();
        boxesManager.BuyBoxTimeout(data.id);
    }
}

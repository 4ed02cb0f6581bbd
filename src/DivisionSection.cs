/*
 * Lets the player browse divisions by swiping, driving both this section's Animator and the
 * DivisionSectionManager. The browsed index starts at the user's division on MoveIn. A left swipe
 * calls MoveRight and lowers it, stopping at 1; a right swipe calls MoveLeft and raises it,
 * stopping at 9.
 */
using UnityEngine;
using UnityEngine.UI;

public class DivisionSection : MenuSection
{
    public DivisionSectionManager dsm;
    public bool moving = false;

    private int current_division = 0;
    private int max_division = 1;
    private int min_division = 9;

    public float fadeSpeed;
    public CanvasGroup homeCanvasGroup;

    bool canMoveOut = false;

    void OnEnable()
    {
        HomeEventManager.LeftSwipe += MoveRight;
        HomeEventManager.RightSwipe += MoveLeft;
    }

    void OnDisable()
    {
        HomeEventManager.LeftSwipe -= MoveRight;
        HomeEventManager.RightSwipe -= MoveLeft;
    }


    /// <summary>
    /// Swipes are ignored while a move is running. This class never resets moving, so the public
    /// field must be set back to false from outside before the next swipe.
    /// </summary>
    public void MoveLeft()
    {
        if (!dsm.isActiveAndEnabled || moving || current_division >= min_division || !dsm.canSwipe)
        {
            return;
        }
        current_division += 1;
        moving = true;
        anim.SetTrigger("MoveLeft");
        dsm.MoveLeft();
    }

    public void MoveRight()
    {
        if (!dsm.isActiveAndEnabled || moving || current_division <= max_division || !dsm.canSwipe)
        {
            return;
        }
        current_division -= 1;
        moving = true;
        anim.SetTrigger("MoveRight");
        dsm.MoveRight();
    }

    public override void MoveIn()
    {
        current_division = User.userDivision;
        dsm.gameObject.SetActive(true);
        dsm.MoveIn();
        base.MoveIn();
    }

    /// <summary>
    /// The manager is told to move out before its object is deactivated, the reverse of the order
    /// in MoveIn.
    /// </summary>
    public override void MoveOut()
    {
        dsm.MoveOut();
        dsm.gameObject.SetActive(false);
        base.MoveOut();
    }

    public void CanMoveOut()
    {
        FindObjectOfType<SectionManager>().DirectGoHome();
    }

    public void GoHome()
    {
        anim.SetTrigger("MoveOut");
        CanMoveOut();
    }

    public void setIdle()
    {
        anim.SetTrigger("Idle");
    }

    public void settingsAfterMove()
    {
        dsm.settingsAfterMove();
    }
}

/*
 * Home menu section. On Awake it announces itself as loaded, logs the home screen, and opens the
 * register popup for users with neither a name nor a Facebook id. Moving in shows the division
 * stadium and, when HomeManager.doLineupTutorial is set, the lineup tutorial with section swiping
 * switched off. Moving out hides both.
 */
using UnityEngine;

public class HomeSection : MenuSection
{
    public GameObject registerPopUp;
    public GameObject lineupTutorialPopUp;
    public GameObject divisionStadiumHolder;

    protected override void Init()
    {
        // Base setup runs first, filling sectionManager, holder and anim before the section
        // announces itself.
        base.Init();

        EventManager.SectionLoadedEvent(this);
        AnalyticScreensEventManager.HomeEvent();
        CheckIfRegisterNeeded();
    }

    private void CheckIfRegisterNeeded()
    {
        if (string.IsNullOrEmpty(User.name) && string.IsNullOrEmpty(User.idFB))
        {
            AnalyticScreensEventManager.UserRegisterEvent();
            registerPopUp.SetActive(true);
        }
    }

    public override void MoveIn()
    {
        holder.transform.localPosition = sectionPositionOfHolder;
        divisionStadiumHolder.SetActive(true);
        CheckTutorialLineup();
        base.MoveIn();
    }

    public void CheckTutorialLineup()
    {
        if (HomeManager.doLineupTutorial)
        {
            lineupTutorialPopUp.SetActive(true);
            SectionManager.canSwipeSection = false;
            Debug.Log("Disabled swipe");
        }
    }

    public override void MoveOut()
    {
        lineupTutorialPopUp.SetActive(false);
        divisionStadiumHolder.SetActive(false);
        base.MoveOut();
    }
}

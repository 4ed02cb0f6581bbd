/*
 * Switches between the menu sections and keeps the active one in the static currentSection. Swipes
 * are read from touch each frame, or from the mouse when SwipeMouse is called. They are sent out
 * through HomeEventManager, and this same object listens to those events. A left swipe moves shop
 * → home → lineup, and a right swipe moves the other way. LoadSection applies the gates and side
 * effects first: the club division check, the chat message count, the first shop visit and the
 * loaddivision flag. Only then does it move the old section out, move the new one in and log
 * analytics.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SectionManager : MonoBehaviour
{
    #region Public Variables
    public GameObject holder;

    /// <summary>
    /// Static and set to true on every OnEnable; other code can set it to false to make swipe
    /// events do nothing.
    /// </summary>
    public static bool canSwipeSection;
    public MenuSection home;
    public MenuSection shop;
    public MenuSection lineup;
    public MenuSection chat;
    public MenuSection division;
    /// <summary>
    /// LoadSection calls MoveOut on it, so it must be set before any section change; Start sets it
    /// to home.
    /// </summary>
    public static MenuSection currentSection;

    /// <summary>
    /// True when going into the division section, or leaving it for home or shop; false for every
    /// other change.
    /// </summary>
    public bool loaddivision;
    #endregion


    #region Private Variables
    Vector2 firstPressPos;
    Vector2 secondPressPos;
    Vector2 currentSwipe;
    private static System.Action atn;
    /// <summary>
    /// Minimum horizontal travel, in screen pixels, and maximum vertical travel that still counts
    /// as a sideways swipe.
    /// </summary>
    protected float swipeSensitivity = 100.0f;
    #endregion

    /// <summary>
    /// Per instance, so the clock event fires once during the life of this component.
    /// </summary>
    bool firstTimeSesionShop = true;
    #region Default Methods
    void OnEnable()
    {
        canSwipeSection = true;
        EventManager.BuyCash += OnBuyCash;
        HomeEventManager.RightSwipe += OnRightSwipe;
        HomeEventManager.LeftSwipe += OnLeftSwipe;
    }

    void OnDisable()
    {
        EventManager.BuyCash -= OnBuyCash;
        HomeEventManager.RightSwipe -= OnRightSwipe;
        HomeEventManager.LeftSwipe -= OnLeftSwipe;
    }

    void Start()
    {
        currentSection = home;
    }
    #endregion
    void OnBuyCash()
    {
        LoadSection(shop);
    }
    /// <summary>
    /// Only home and shop react; on lineup, chat or division a left swipe does nothing.
    /// </summary>
    void OnLeftSwipe()
    {
        if (canSwipeSection)
        {
            if (currentSection is HomeSection)
            {
                LoadSection(lineup);
            }
            else if (currentSection is ShopSection)
            {
                LoadSection(home);
            }
        }
    }
    /// <summary>
    /// Only home and lineup react; on shop, chat or division a right swipe does nothing.
    /// </summary>
    void OnRightSwipe()
    {
        if (canSwipeSection)
        {
            if (currentSection is HomeSection)
            {
                LoadSection(shop);
            }
            else if (currentSection is LineupSection)
            {
                LoadSection(home);
            }
        }
    }
    #region Public Methods
    public void LoadSection(MenuSection sectionToLoad)
    {
        // Higher division numbers are lower ranks. With minDivisionClubs 5, a user in division 7
        // gets the popup and returns before any other step, while a user in division 5 gets
        // through.
        if (sectionToLoad is ChatSection && Config.minDivisionClubs < User.userDivision)
        {
            UIOverlayManager.CreateInfoPopupWithAnimatedSpeaker(I18NDictionary.Get("club", "not_enough_division_title", "NECESITAS DIVISIÓN ") + Config.minDivisionClubs, I18NDictionary.Get("club", "not_enough_division_message", "Para acceder a la sección de clubes necesitas estar al menos en división  ") + Config.minDivisionClubs, null);
            return;
        }

        // Saves the message count whenever the current section is chat, whatever section is
        // requested next.
        if (currentSection is ChatSection && ClanChatManager.messageList != null)
        {
            PlayerPrefs.SetInt("num_social_messages", ClanChatManager.messageList.Count);
        }

        // Fires the first time shop is requested, even if shop is already showing.
        if (firstTimeSesionShop && sectionToLoad is ShopSection)
        {
            HomeEventManager.ClockEvent();
            firstTimeSesionShop = false;
        }


        if (sectionToLoad is DivisionSection)
        {
            loaddivision = true;
        }
        else if (sectionToLoad is HomeSection && currentSection is DivisionSection)
        {
            loaddivision = true;
        }
        else if (sectionToLoad is ShopSection && currentSection is DivisionSection)
        {
            loaddivision = true;
        }
        else { loaddivision = false; }


        // Asking for the section already showing runs only the side effects above. currentSection
        // is assigned before LogSectionEvent, because that method reads it.
        if (sectionToLoad != currentSection)
        {
            HomeEventManager.SwipeEvent();



            currentSection.MoveOut();

            EventManager.SectionUnLoadedEvent(currentSection);
            currentSection = sectionToLoad;

         LogSectionEvent();
        sectionToLoad.MoveIn();}
    }

    /// <summary>
    /// From the division section the move goes through DivisionSection.GoHome; from anywhere else
    /// it loads home directly.
    /// </summary>
    public void GoHome()
    {
        if (currentSection is DivisionSection)
        {
            ((DivisionSection)currentSection).GoHome();
        }
        else { DirectGoHome(); }
    }
    public void DirectGoHome()
    {
        LoadSection(home);
    }

    /// <summary>
    /// Raises the section-loaded event, then the analytics screen event that matches the type of
    /// currentSection.
    /// </summary>
    public void LogSectionEvent()
    {
        EventManager.SectionLoadedEvent(currentSection);

        if (currentSection is ShopSection)
        {
            AnalyticScreensEventManager.StoreEvent();

        }
        if (currentSection is HomeSection)
        {
            AnalyticScreensEventManager.HomeEvent();

        }
        if (currentSection is LineupSection)
        {

            AnalyticScreensEventManager.LineupEvent();
        }
        if (currentSection is ChatSection)
        {

            AnalyticScreensEventManager.ChatEvent();
        }
        if (currentSection is DivisionSection)
        {

            AnalyticScreensEventManager.DivisionEvent();
        }
    }

    public void LoadTutorial()
    {
        // Raises the loading-started event before the tutorial scene load begins.
        EventManager.SceneLoadingStartedEvent();
        SceneManager.LoadScene("Tutorial");
    }

    #endregion

    #region Update Methods
    /// <summary>
    /// Back key: on home it asks whether to quit, elsewhere it returns home; it is ignored while a
    /// UIOverlayPRINOTRA is open.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && FindObjectOfType<UIOverlayPRINOTRA>() == null)
        {
            if (currentSection is HomeSection)
            {
                Tellevik.CallOnPause();
                UIOverlayManager.CreateAcceptCancelOverlay(I18NDictionary.Get("info", "quit_game_title", "Quit Top Stars?"),
                               I18NDictionary.Get("info", "quit_game_message", "Do you really want to exit Top Stars?"),
                               SceneLoadingManager.ExitApp);
            }
            else
            {
                LoadSection(home);
            }
        }

        // Runs every frame; SwipeMouse is not called here.
        SwipeMobile();
    }
    /// <summary>
    /// Mouse version of SwipeMobile, using button 0 down and up as press and release.
    /// </summary>
    public void SwipeMouse()
    {
        if (Input.GetMouseButtonDown(0))
        {
            firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (firstPressPos != Vector2.zero)
            {
                secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                // Example: a drag from (300,200) to (150,230) gives (−150, 30), which passes and
                // normalizes to about (−0.98, 0.20), a left swipe. A drag of (100, 90) passes the
                // filter, but its normalized y is about 0.67, so neither left nor right fires.
                if (Mathf.Abs(currentSwipe.x) >= swipeSensitivity && Mathf.Abs(currentSwipe.y) <= swipeSensitivity)
                {
                    currentSwipe.Normalize();

                    //swipe upwards
                    if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {

                    }
                    //swipe down
                    if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {

                    }
                    //swipe left
                    if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        LeftSwipe();

                    }
                    //swipe right
                    if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        RightSwipe();

                    }



                }
            }
        }
    }
    /// <summary>
    /// Only the first touch is read. A swipe is measured from its Began position to its Ended
    /// position with the same thresholds as SwipeMouse.
    /// </summary>
    public void SwipeMobile()
    {

        //get first finger's position
        if (Input.touches.Length > 0)
        {
            Touch t = Input.GetTouch(0);

            if (t.phase == TouchPhase.Began)
            {
                firstPressPos = new Vector2(t.position.x, t.position.y);
            }

            if (t.phase == TouchPhase.Ended)
            {


                secondPressPos = new Vector2(t.position.x, t.position.y);

                currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                if (Mathf.Abs(currentSwipe.x) >= swipeSensitivity && Mathf.Abs(currentSwipe.y) <= swipeSensitivity)
                {
                    currentSwipe.Normalize();

                    //swipe upwards
                    if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {

                    }
                    //swipe down
                    if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {

                    }
                    //swipe left
                    if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        LeftSwipe();

                    }
                    //swipe right
                    if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        RightSwipe();

                    }



                }
            }

        }

    }
    /// <summary>
    /// Only raises the event; OnLeftSwipe, subscribed in OnEnable, does the section change.
    /// </summary>
    public void LeftSwipe()
    {
        HomeEventManager.LeftSwipeEvent();
    }
    public void RightSwipe()
    {
        HomeEventManager.RightSwipeEvent();
    }


    #endregion

}

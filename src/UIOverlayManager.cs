/*
 * Static factories for popup overlays. Each one loads a prefab by its Resources path under
 * UI/Prefabs/Overlays, instantiates it, takes its UIOverlayPRINOTRA component and parents it under
 * the object named CanvasOverlay. When that lookup fails it falls back to the first Canvas found.
 * It then fills in the text and stores the optional callback, which the overlay runs on Close. The
 * tutorial, kicked-from-club and club-joined variants also return the component so the caller can
 * keep driving it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOverlayManager : MonoBehaviour
{
    /// <summary>
    /// Sets title and message. A null callback is stored as is, and Close skips it.
    /// </summary>
    public static void CreateInfoPopupWithAnimatedSpeaker(string title, string message, System.Action newCallback = null)
    {
        // The cast expects the loaded asset to be a GameObject; a wrong path makes Resources.Load
        // return null, and Instantiate then throws.
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/InfoPopUp"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try
        {
            // GameObject.Find returns null when no active object has that name, and reading
            // .transform then throws, which sends control to the catch. Passing false to SetParent
            // keeps the prefab's local layout instead of its world position.
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }



        ourComponent.SetTitle(title);
        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);
    }

    /// <summary>
    /// The title parameter is not applied; only the message and callback reach the combat popup.
    /// </summary>
    public static void CreateCombatPopupWithAnimatedSpeaker(string title, string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/CombatPopUp"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try
        {
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }
        

        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);
    }

    /// <summary>
    /// Same steps as the info popup, on the accept/cancel prefab; the callback runs only through
    /// the overlay's Close, not its Cancel.
    /// </summary>
    public static void CreateAcceptCancelOverlay(string title, string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/AcceptCancelOverlayParent"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try
        {
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }

        ourComponent.SetTitle(title);
        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);
    }


    /// <summary>
    /// No title is set, so the prefab's own title text stays.
    /// </summary>
    public static void CreateDisconnectedOverlay(string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/DisconnectedParent"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try
        {
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }

        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);
    }

    /// <summary>
    /// Same message-only setup as the disconnected overlay, on the generic error prefab.
    /// </summary>
    public static void CreateErrorOverlay(string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/GenericErrorParent"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try{
        ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }

        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);
    }

    /// <summary>
    /// Returns the overlay so the caller can keep a reference to it, for example to call SetMessage
    /// or Close later.
    /// </summary>
    public static UIOverlayPRINOTRA CreateInfoPopupTutorial(string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/TutorialInfoPopUp"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try {
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }
        
        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);

        return ourComponent;
    }
    
    /// <summary>
    /// Same as CreateInfoPopupTutorial, using the lineup tutorial prefab.
    /// </summary>
    public static UIOverlayPRINOTRA CreateLineupInfoPopupTutorial(string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/LineupTutorialInfoPopUp"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try {
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }
        
        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);

        return ourComponent;
    }
    
    /// <summary>
    /// Message-only overlay on the kicked-from-club prefab, returned to the caller.
    /// </summary>
    public static UIOverlayPRINOTRA CreateKickedFromClub(string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/KickedFromClubParent"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try
        {
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }

        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);

        return ourComponent;
    }
    
    /// <summary>
    /// Message-only overlay on the ClanJoinedAlert prefab, returned to the caller.
    /// </summary>
    public static UIOverlayPRINOTRA CreateClubJoined(string message, System.Action newCallback = null)
    {
        var uiOverlayPrefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Overlays/ClanJoinedAlert"));
        UIOverlayPRINOTRA ourComponent = uiOverlayPrefab.GetComponent<UIOverlayPRINOTRA>();

        try
        {
            ourComponent.transform.SetParent(GameObject.Find("CanvasOverlay").transform, false);
        }catch{
            ourComponent.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        }

        ourComponent.SetMessage(message);
        ourComponent.SetCallBack(newCallback);

        return ourComponent;
    }
}

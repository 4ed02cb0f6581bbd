/*
 * Connects to Tapjoy once loading data finishes, then creates three placements and requests
 * content for those enabled in Config. The home placement is shown when the home section loads and
 * its content is ready. The static ViewVideo and ViewOfferWall methods show the video and
 * offer-wall placements, or report that none is available. After each dismissal a placement asks
 * for fresh content, and a dismissed video raises VideoSeenEvent.
 */
using UnityEngine;
using TapjoyUnity;
using System.Xml;

public class TapJoyPRINOTRA : MonoBehaviour
{
    /// <summary>
    /// Static and shared by all instances. They stay null until HandleConnectSuccess runs, so the
    /// static View methods return early before a connection exists.
    /// </summary>
    private static TJPlacement offerWall;
    private static TJPlacement videoBox;
    private static TJPlacement home;

    private void OnEnable()
    {
        LoadingEventManager.GetDataDidFinish += Initialize;
        EventManager.SectionLoaded += this.OnSectionLoaded;
        //Placements
        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TJPlacement.OnContentShow += HandlePlacementContentShow;
        TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
        TJPlacement.OnContentReady += HandlePlacementContentReady;
        Tapjoy.OnConnectSuccess += HandleConnectSuccess;
    }

    private void OnDisable()
    {
        LoadingEventManager.GetDataDidFinish -= Initialize;
        EventManager.SectionLoaded -= this.OnSectionLoaded;
        TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
        TJPlacement.OnContentShow -= HandlePlacementContentShow;
        TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
        TJPlacement.OnContentReady -= HandlePlacementContentReady;
        Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
    }

    public void OnSectionLoaded(MenuSection section)
    {
        // Shows the home placement only if its content has already loaded. Nothing is requested
        // here.
        if (section is HomeSection && home != null && home.IsContentReady())
        {
            home.ShowContent();
        }
    }

    /*
     * Handle TJ Placements
     */

    // Placements
    public void HandlePlacementRequestFailure(TJPlacement placement, string error)
    {
        Debug.Log("TJ: Content request failed: " + error);
    }

    public void HandlePlacementContentReady(TJPlacement placement)
    {
        Debug.Log("TJ: Content ready to show");
    }

    public void HandlePlacementContentShow(TJPlacement placement)
    {
        Debug.Log("TJ: Showing Content");
    }

    /// <summary>
    /// Requesting again right after dismissal preloads content for the next show.
    /// </summary>
    public void HandlePlacementContentDismiss(TJPlacement placement)
    {
        Debug.Log("TJ: Dismissing Content");
        placement.RequestContent();

        // VideoSeenEvent fires only when the dismissed placement has the video placement's name.
        if (placement.GetName() == videoBox.GetName())
        {
            EventManager.VideoSeenEvent();
        }
    }

    private void HandleConnectSuccess()
    {
        Debug.Log("Tapjoy connected");

        var gameVersion = FindObjectOfType<Services>().gameVersion;
        Debug.Log(gameVersion + ":1:" + User.id);
        // The user id combines the game version, a literal ":1:" and User.id.
        Tapjoy.SetUserID(gameVersion + ":1:" + User.id);

        // Cohort variable slot 1 holds the user's division with a "Division_" prefix.
        Tapjoy.SetUserCohortVariable(1, "Division_" + User.userDivision);

        //Placements
        offerWall = TJPlacement.CreatePlacement("offerwall_topstarsfootball");
        videoBox = TJPlacement.CreatePlacement("ver_video");
        home = TJPlacement.CreatePlacement("home_topstars");
        // Each placement requests content only when its Config flag is set, so a disabled one is
        // never preloaded.
        if (Config.videoBoxEnabled) videoBox.RequestContent();
        if (Config.freeCoinsShop) offerWall.RequestContent();
        if (Config.freeCoinsHomeButton) home.RequestContent();
    }

    /// <summary>
    /// If content isn't ready, an error overlay appears only when none is available. A new request
    /// is made either way, so a later call may succeed.
    /// </summary>
    public static void ViewVideo()
    {
        if (videoBox == null)
            return;

        if (videoBox.IsContentReady())
        {
            videoBox.ShowContent();
        }
        else
        {
            if (!videoBox.IsContentAvailable())
            {
                UIOverlayManager.CreateErrorOverlay(I18NDictionary.Get("error", "video_unavailable", "Lo sentimos, no hay videos disponibles en este momento. Por favor prueba de nuevo más tarde."));
            }

            videoBox.RequestContent();
        }
    }

    /// <summary>
    /// Same flow as ViewVideo, applied to the offer wall.
    /// </summary>
    public static void ViewOfferWall()
    {
        if (offerWall == null)
            return;

        if (offerWall.IsContentReady())
        {
            offerWall.ShowContent();
        }
        else
        {
            if (!offerWall.IsContentAvailable())
            {
                UIOverlayManager.CreateErrorOverlay(I18NDictionary.Get("error", "offerwall_unavailable", "Lo sentimos, no hay coins gratis disponibles en este momento. Por favor prueba de nuevo más tarde."));
            }

            offerWall.RequestContent();
        }
    }

    /// <summary>
    /// Reads the tapjoy XML resource. The first child of the first body element is taken as the iOS
    /// key and the second as the Android key. Only the Android value is passed to Connect, and only
    /// when no connection exists yet.
    /// </summary>
    private void Initialize(bool hasUser)
    {
        XmlDocument doc = new XmlDocument();
        XmlNodeList bodyList;
        var textAsset = Resources.Load<TextAsset>("Xml/tapjoy");
        doc.LoadXml(textAsset.text);
        bodyList = doc.GetElementsByTagName("body");

        var SDK_IOS = bodyList[0].ChildNodes.Item(0).InnerText;
        var SDK_ANDROID = bodyList[0].ChildNodes.Item(1).InnerText;

        if (!Tapjoy.IsConnected)
        {
            Tapjoy.Connect(SDK_ANDROID);
        }
    }

    /// <summary>
    /// Logs only when the request actually returned content.
    /// </summary>
    private void HandlePlacementRequestSuccess(TJPlacement placement)
    {
        if (placement.IsContentAvailable())
        {
            Debug.Log("TJ: Content request OK: ");
        }
    }
}

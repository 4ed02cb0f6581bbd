/*
 * Sends game milestones and purchases to AppsFlyer as tracked events. While enabled, the component
 * subscribes three handlers to the onboarding, tutorial and division-up events and removes them on
 * disable, so each of those game events becomes one AppsFlyer event. Purchased and Registered are
 * static and are called directly. Every method except Registered sets the customer user ID from
 * User.id before sending. Events carry a string-to-string dictionary of values.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerPRINOTRA : MonoBehaviour
{
    /// <summary>
    /// Adding in OnEnable and removing in OnDisable pairs each += with a -=. This stops a disabled
    /// or destroyed component from being invoked and keeps a re-enable from subscribing twice.
    /// </summary>
    private void OnEnable()
    {
        OnboardingEventManager.FirstGameFinished += FirstGameFinished;
        TutorialEventManager.TutorialEnded += TutorialFinished;
        AnalyticOthersEventManager.DivisionUp += DivisionUp;
    }
    private void OnDisable()
    {
        OnboardingEventManager.FirstGameFinished -= FirstGameFinished;
        TutorialEventManager.TutorialEnded -= TutorialFinished;
        AnalyticOthersEventManager.DivisionUp -= DivisionUp;
    }

    /// <summary>
    /// Sets currency code and customer ID before every event so each purchase is attributed to the
    /// current user even if no other event ran first. Revenue is sent as float text in the invariant
    /// culture.
    /// </summary>
    public static void Purchased(float precio, string currency)
    {
        AppsFlyer.setCurrencyCode(currency);
        AppsFlyer.setCustomerUserID(User.id.ToString());
        Dictionary<string, string> appsflyerEventValues = new Dictionary<string, string>();
        appsflyerEventValues.Add(AFInAppEvents.CURRENCY, currency);
        appsflyerEventValues.Add(AFInAppEvents.REVENUE, precio.ToString(System.Globalization.CultureInfo.InvariantCulture));
        AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, appsflyerEventValues);
    }

    public static void FirstGameFinished()
    {
        AppsFlyer.setCustomerUserID(User.id.ToString());
        Dictionary<string, string> appsflyerEventValues = new Dictionary<string, string>();
        appsflyerEventValues.Add("engagement_type", "early_engagement");
        AppsFlyer.trackRichEvent("first_game_finished", appsflyerEventValues);        
    }

    public static void DivisionUp(int division, int level)
    {
        AppsFlyer.setCustomerUserID(User.id.ToString());
        Dictionary<string, string> appsflyerEventValues = new Dictionary<string, string>();
        // The reported division is one below the argument: division 3 sends the value "2" and the
        // event name "division_up_2".
        appsflyerEventValues.Add("division", (division - 1).ToString());
        appsflyerEventValues.Add("engagement_type", "late_engagement");
        AppsFlyer.trackRichEvent("division_up_"+ (division - 1), appsflyerEventValues); 
    }

    public static void TutorialFinished()
    {
        AppsFlyer.setCustomerUserID(User.id.ToString());
        Dictionary<string, string> appsflyerEventValues = new Dictionary<string, string>();
        appsflyerEventValues.Add("engagement_type", "tutorial_finished");
        AppsFlyer.trackRichEvent("tutorial_finished", appsflyerEventValues); 
    }

    public static void Registered()
    {
        // Sends a plain event that uses the same string as both name and value, and does not set
        // the customer ID first.
        AppsFlyer.trackEvent("registration", "registration");
    }

    
}

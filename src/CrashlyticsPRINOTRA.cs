/*
 * Gives Crashlytics crash reports context about the player and the backend traffic. While the
 * component is enabled it listens to loading and service events. It stores the last request and
 * the last response, both whole and cut into numbered 1024-character keys. Once data loading
 * finishes, it sets the user identifier and the level, division, coins, cash, lineup card keys and
 * language. LogBackendError and LogPhotonError record custom exceptions when other code calls
 * them.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;

public class CrashlyticsPRINOTRA : MonoBehaviour
{
    #region default methods
    /// <summary>
    /// Subscribes to the static events here and unsubscribes in OnDisable, so handlers only run
    /// while the component is enabled.
    /// </summary>
    void OnEnable()
    {
        LoadingEventManager.GetDataDidFinish += GetDataDidFinish;
        ServicesEventManager.ServiceRequestDidStart += OnRequestDidStart;
        ServicesEventManager.ServiceRequestDidFinish += OnRequestDidFinish;

    }
    void OnDisable()
    {
        LoadingEventManager.GetDataDidFinish -= GetDataDidFinish;
        ServicesEventManager.ServiceRequestDidStart -= OnRequestDidStart;
        ServicesEventManager.ServiceRequestDidFinish -= OnRequestDidFinish;
    }
    #endregion
    void OnRequestDidStart(string request)
    {
        Crashlytics.SetKeyValue("last_request", request);
    }
    /// <summary>
    /// Clears slots 1 to 57 first, so slices left over from an earlier, longer response do not stay
    /// attached; a null response ends in the catch and is only logged.
    /// </summary>
    void OnRequestDidFinish(string response)
    {
        try
        {
            Crashlytics.SetKeyValue("last_response", response);
            int count = 1;
            int charsPerLog = 1024;
            for (int i = 1; i <= 57; i++)
            {
                Crashlytics.SetKeyValue("last_response_" + i, string.Empty);
            }
            // Example for a 2500-character response: slices start at 0 and 1024 and take 1024
            // characters each; at 2048 the slice is cut to 452, filling last_response_1 to
            // last_response_3.
            for (int i = 0; i < response.Length; i += charsPerLog)
            {
                if (i + charsPerLog >= response.Length)
                {
                    charsPerLog = response.Length - i;
                }
                Crashlytics.SetKeyValue("last_response_" + count, response.Substring(i, charsPerLog));
                count++;

                // Stops after slot 57, so at most 57 × 1024 characters are kept and the rest is
                // dropped.
                if (count > 57)
                {
                    break;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Trouble when logging response from backend: " + e.ToString());
        }
    }
    public void LogBackendError(string lastRequest, string lastResponse)
    {
        Crashlytics.RecordCustomException("Backend", lastRequest, lastResponse);
    }
    /// <summary>
    /// Any exception raised while recording is swallowed, so callers are never interrupted by
    /// reporting.
    /// </summary>
    public static void LogPhotonError(string error)
    {
        try
        {
            Crashlytics.RecordCustomException("Photon", error, StackTraceUtility.ExtractStackTrace());
        }
        catch
        {
        }
    }

    /// <summary>
    /// Without a loaded user, the device's unique identifier becomes the Crashlytics user id; the
    /// extra keys are only set for a real user.
    /// </summary>
    void GetDataDidFinish(bool hasUser)
    {
        if (hasUser)
        {
            Crashlytics.SetUserIdentifier(User.id.ToString());
            Crashlytics.SetKeyValue("level", User.userLevel.ToString());
            Crashlytics.SetKeyValue("division", User.userDivision.ToString());
            Crashlytics.SetKeyValue("coins", User.coins.ToString());
            Crashlytics.SetKeyValue("cash", User.cash.ToString());
            CollectionManager cm = FindObjectOfType<CollectionManager>();
            if (cm != null)
            {
                string playerString = string.Empty;
                string magicString = string.Empty;
                // Keys are joined with a trailing comma; for lineup keys 3 and 7 the value is
                // "3,7,". Language is only set when a CollectionManager is found.
                foreach (KeyValuePair<int, CardData> card in cm.lineupCards)
                {
                    playerString = playerString + card.Key + ",";
                }
                foreach (KeyValuePair<int, CardData> card in cm.lineupMagicCards)
                {
                    magicString = magicString + card.Key + ",";
                }
                Crashlytics.SetKeyValue("lineup_players", playerString);
                Crashlytics.SetKeyValue("lineup_magics", magicString);
                Crashlytics.SetKeyValue("language", Config.language);

            }
        }
        else
        {
            Crashlytics.SetUserIdentifier(SystemInfo.deviceUniqueIdentifier);
        }
    }
    void InitWithData(string id)
    {

    }
}

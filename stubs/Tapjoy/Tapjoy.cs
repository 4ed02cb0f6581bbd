// Stand-in for the Tapjoy SDK (TapjoyUnity), an ad and offer-wall service: not rebuilt.
// Connect succeeds at once; placement requests succeed with content ready; showing a placement
// raises OnContentShow then OnContentDismiss, as a watched video or a closed offer wall would. An offer
// wall (a placement named "offerwall...") covers the game, which pauses; the player completes one offer, for
// which Tapjoy's server credits the game's server through its currency callback (setting GAME_TAPJOY_CALLBACK,
// a URL: GET ?snuid=<user id>&currency=N); then the game resumes.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public delegate void OnConnectSuccessHandler();
        public static event OnConnectSuccessHandler OnConnectSuccess;

        public static bool IsConnected { get; private set; }

        public static bool Connect(string sdkKey)
        {
            IsConnected = true;
            UnityEngine.Debug.Log("Tapjoy: connected");
            if (OnConnectSuccess != null)
                OnConnectSuccess();
            return true;
        }

        internal static string UserId;

        public static void SetUserID(string userId)
        {
            UserId = userId;
            UnityEngine.Debug.Log("Tapjoy: user " + userId);
        }

        public static void SetUserCohortVariable(int variableIndex, string value)
        {
            UnityEngine.Debug.Log("Tapjoy: cohort " + variableIndex + " = " + value);
        }
    }

    public class TJPlacement
    {
        public delegate void OnRequestSuccessHandler(TJPlacement placement);
        public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
        public delegate void OnContentReadyHandler(TJPlacement placement);
        public delegate void OnContentShowHandler(TJPlacement placement);
        public delegate void OnContentDismissHandler(TJPlacement placement);

        public static event OnRequestSuccessHandler OnRequestSuccess;
        public static event OnRequestFailureHandler OnRequestFailure;
        public static event OnContentReadyHandler OnContentReady;
        public static event OnContentShowHandler OnContentShow;
        public static event OnContentDismissHandler OnContentDismiss;

        readonly string name;
        bool ready;

        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

        public string GetName() { return name; }
        public bool IsContentAvailable() { return ready; }
        public bool IsContentReady() { return ready; }

        public void RequestContent()
        {
            if (!Tapjoy.IsConnected)
            {
                if (OnRequestFailure != null)
                    OnRequestFailure(this, "Not connected");
                return;
            }
            ready = true;
            if (OnRequestSuccess != null)
                OnRequestSuccess(this);
            if (OnContentReady != null)
                OnContentReady(this);
        }

        public void ShowContent()
        {
            UnityEngine.Debug.Log("Tapjoy: showing " + name);
            ready = false;
            if (OnContentShow != null)
                OnContentShow(this);
            if (name.StartsWith("offerwall"))
                CompleteOffer();
            if (OnContentDismiss != null)
                OnContentDismiss(this);
        }

        /// <summary>Coins of the one offer the player completes on the offer wall.</summary>
        const int OfferCurrency = 20;

        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

        void CompleteOffer()
        {
            UnityEngine.StandInEngine.SetPaused(true);
            string callback = Environment.GetEnvironmentVariable("GAME_TAPJOY_CALLBACK");
            if (!string.IsNullOrEmpty(callback) && Tapjoy.UserId != null)
            {
                try { client.GetStringAsync(callback + "?snuid=" + Uri.EscapeDataString(Tapjoy.UserId) + "&currency=" + OfferCurrency).Wait(); }
                catch (Exception e) { UnityEngine.Debug.Log("Tapjoy: currency callback failed: " + e.Message); }
            }
            UnityEngine.StandInEngine.SetPaused(false);
        }
    }

    /// <summary>Base of the project's Tapjoy callback component.</summary>
    public class TapjoyRuntimeCallbacks : UnityEngine.MonoBehaviour
    {
        public virtual string GetFyberUserId() { return null; }
    }
}

namespace TapjoyUnity.Internal
{
    /// <summary>Hooks through which the plug-in learns about Unity's scenes; the stand-in keeps them.</summary>
    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<int, object> GetSceneAt;
        public static Func<object, string> ToJson;

        public static void OnSceneLoaded(object scene, int buildIndex, string name, string path, int loadSceneMode) { }
        public static void OnSceneUnloaded(object scene, int buildIndex, string name, string path) { }
    }
}

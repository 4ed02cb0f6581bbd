// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: not rebuilt.
// FB.Init calls back at once; login succeeds as a local test identity taken from settings
// (environment variables GAME_FB_ID, GAME_FB_NAME, GAME_FB_EMAIL); FB.API answers "/me?fields=..."
// and "/<id>/picture..." from that identity; app events and purchases are printed.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppInviteResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppInviteResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>
        /// onHideUnity is never called here, unlike the SDK, which calls it when its dialogs hide
        /// or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            UnityEngine.Debug.Log("FB: ActivateApp");
        }

        /// <summary>
        /// No dialog is shown and every requested permission counts as granted, where the SDK lets
        /// the user decline them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = new AccessToken
            {
                UserId = Setting("GAME_FB_ID", "100000000000001"),
                Permissions = new List<string>(permissions ?? new string[0])
            };
            if (callback != null)
                callback(new Result { RawResult = JsonSerializer.Serialize(new { user_id = AccessToken.CurrentAccessToken.UserId }) });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// method and formData are ignored and nothing is sent, so POST and DELETE get GET's
        /// answers, while the SDK sends the request to the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result = new Result();
            if (!IsLoggedIn)
                result.Error = "Not logged in";
            else if (query.StartsWith("/me"))
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string> {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "first_name", Setting("GAME_FB_NAME", "Tester") },
                    { "email", Setting("GAME_FB_EMAIL", "tester@example.com") } });
            else if (query.Contains("/picture"))
            {
                string id = query.Split('/')[1];
                result.RawResult = JsonSerializer.Serialize(new { data = new { url = Setting("GAME_FB_PICTURE_URL", "") + id } });
            }
            else
                result.Error = "Unknown query " + query;
            if (callback != null)
                callback(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            UnityEngine.Debug.Log("FB: LogAppEvent " + logEvent + (valueToSum != null ? " " + valueToSum : "") + (parameters != null ? " " + JsonSerializer.Serialize(parameters) : ""));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            UnityEngine.Debug.Log("FB: LogPurchase " + logPurchase + " " + currency);
        }

        public static class Mobile
        {
            /// <summary>
            /// No invite dialog opens, and the callback gets an empty result at once.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                UnityEngine.Debug.Log("FB: AppInvite " + appLinkUrl);
                if (callback != null)
                    callback(new Result { RawResult = "{}" });
            }
        }
    }
}

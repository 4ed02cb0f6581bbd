// Stand-in for Google Play Games and Unity's Social API, a sign-in service: not rebuilt.
// Sign-in succeeds as the local test identity (environment variable GAME_FB_NAME, else "Player");
// achievements, scores and the leaderboard and achievements screens print what they are given.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
    }
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
    public interface IAchievement { }

    class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName
        {
            get
            {
                if (!authenticated) return string.Empty;
                string name = Environment.GetEnvironmentVariable("GAME_FB_NAME");
                return string.IsNullOrEmpty(name) ? "Player" : name;
            }
        }
        /// <summary>
        /// Calls back true synchronously, inside the call; Unity's Authenticate asks the active
        /// social platform, can report false, and answers later.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(new IAchievement[0]);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Play Games: achievement " + achievementID + " " + progress + "%");
            callback(user.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Play Games: score " + score + " on " + board);
            callback(user.authenticated);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Play Games: achievements screen");
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get { return Activate(); } }

        /// <summary>
        /// Only makes and keeps the one instance; the Google Play Games plugin's Activate also
        /// installs it as Social.Active, whereas Social above answers on its own.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            if (instance == null)
                instance = new PlayGamesPlatform();
            return instance;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            UnityEngine.Debug.Log("Play Games: increment " + achievementID + " by " + steps);
            callback(UnityEngine.Social.localUser.authenticated);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            UnityEngine.Debug.Log("Play Games: leaderboard " + leaderboardId);
        }
    }
}


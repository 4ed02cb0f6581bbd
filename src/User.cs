/*
 * Holds the player's profile in static fields that other code reads directly. The constructor
 * fills them from a server JSON node and publishes itself as instance. UpdateHeaderData later
 * refreshes the same fields and raises division up or down events by comparing the old and new
 * division. Level comes from total experience by walking Config.levelPoints. Afterward, experience
 * holds the remainder within the current level and nextLevelExp holds the next threshold. The Add
 * methods change one value and raise an update event.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class User
{
    #region Public Variables
    public static User instance;
    public static int id = 0;
    public static int userLevel;
    public static int userDivision;
    public static int nextLevelExp;
    public static int nextStarLevel;
    public static int nextStarRank;
    public static string name = string.Empty;
    public static int coins;
    public static int cash;
    public static int experience;
    public static int goals;
    public static int stars;
    public static string idFB;
    public static string deviceToken;
    public static List<int> starPoints;
    public static KeeperData keeper;

    public static Dictionary<int, CardData> tournamentLineUpCards;
    #endregion

    static bool shouldLvlUp;
    public static bool shouldDivUp;

    public static int myRank;

    public static int divisionTimer;
    public static float divisionTimerStartedAt;
    #region Constructor/DeSerializers
    /// <summary>
    /// int.Parse throws on a missing or non-numeric required field. The TryParse fields,
    /// next_rank_stars, level_arena and next_arena_stars, fall back to 0.
    /// </summary>
    public User(JSONNode data)
    {
        // Records the time that divisionTimer is counted from.
        divisionTimerStartedAt = Time.realtimeSinceStartup;
        divisionTimer = int.Parse(data["season"]["timer"].Value);
        myRank = int.Parse(data["season"]["userRank"].Value);
        int.TryParse((string)data["season"]["next_rank_stars"], out nextStarRank);
        id = int.Parse(data["id"].Value);
        name = data["nombre"].Value;
        coins = int.Parse(data["coins"].Value);
        cash = int.Parse(data["cash"].Value);
        experience = int.Parse(data["experience"].Value);
        goals = int.Parse(data["goals"].Value);
        stars = int.Parse(data["stars"].Value);
        int.TryParse((string)data["level_arena"], out userDivision);
        int.TryParse((string)data["next_arena_stars"], out nextStarLevel);
        idFB = (string)data["id_fb"];

        // Example with thresholds 100, 200, 300 and experience 350: level 2 with 250 left, then
        // level 3 with 50 left; 50 < 300, so nextLevelExp is 300. If every threshold is passed,
        // nextLevelExp keeps its earlier value.
        userLevel = 1;
        foreach (KeyValuePair<int, int> pointsXLevel in Config.levelPoints)
        {
            int points = pointsXLevel.Value;
            if (experience >= points)
            {
                userLevel++;
                experience -= points;
            }
            else
            {
                nextLevelExp = points;
                break;
            }
        }

        starPoints = new List<int>();
        // Copies the Config.starPoints values in enumeration order; DivisionObjectScript reads
        // them by index.
        foreach (KeyValuePair<int, int> pointsXStar in Config.starPoints)
        {
            int points = pointsXStar.Value;
            starPoints.Add(points);
        }

        keeper = new KeeperData(data["keeper"]);

        if (name == null)
        {
            name = string.Empty;
        }

        instance = this;
    }
    #endregion
    /// <summary>
    /// Does nothing when data is null. CalculateLvl relies on experience having just been set to
    /// the server total.
    /// </summary>
    public static void UpdateHeaderData(JSONNode data)
    {
        if (data != null)
        {
            int lastUserDivision = userDivision;
            divisionTimerStartedAt = Time.realtimeSinceStartup;
            divisionTimer = int.Parse(data["season"]["timer"].Value);
            myRank = int.Parse(data["season"]["userRank"].Value);
            int.TryParse((string)data["season"]["next_rank_stars"], out nextStarRank);
            coins = int.Parse((string)data["coins"]);
            stars = int.Parse((string)data["stars"]);
            cash = int.Parse((string)data["cash"]);
            experience = int.Parse((string)data["experience"]);
            userDivision = int.Parse((string)data["level_arena"]);
            stars = int.Parse((string)data["stars"]);
            int.TryParse((string)data["next_arena_stars"], out nextStarLevel);
            name = (string)data["name"];
            CalculateLvl();
            // A smaller division number means promotion; for example, going from 5 to 4 raises
            // DivisionUp and going from 4 to 5 raises DivisionDown.
            if (lastUserDivision > userDivision)
            {
                AnalyticOthersEventManager.DivisionUpEvent(userDivision, userLevel);
                EventManager.DivisionUpEvent(userLevel);
            }
            if (lastUserDivision < userDivision)
            {
                AnalyticOthersEventManager.DivisionDownEvent(userDivision, userLevel);
                EventManager.DivisionDownEvent(userLevel);
            }
            // Reward managers only get their data if an instance of each already exists.
            if (RewardOverlayManager.instance != null)
            {
                RewardOverlayManager.instance.Init(data["reward"]);
            }
            if (SeasonEndRewardManager.instance != null)
            {
                SeasonEndRewardManager.instance.Init(data["seasonReward"]);
            }
        }

    }
    #region Public Methods
    public static void AddCoins(int amount)
    {
        coins += amount;
        EventManager.UserInfoUpdatedEvent();
    }
    public static void AddCash(int amount)
    {
        cash += amount;
        EventManager.UserInfoUpdatedEvent();
    }
    /// <summary>
    /// Adds back the thresholds of the levels already held, then CalculateLvl counts the levels
    /// from that total, so nextLevelExp must already be set before this is called.
    /// </summary>
    public static void AddExperience(int amount)
    {
        experience += amount;
        // Below the threshold, experience stays as the remainder within the current level. Example
        // with thresholds 100, 200, 300: at level 3 with 50 experience and nextLevelExp 300,
        // adding 260 gives 310. Adding back 100 and 200 makes 610, and CalculateLvl then reaches
        // level 4 with 10 left.
        if (experience >= nextLevelExp)
        {
            int levelsCounted = 1;
            foreach (KeyValuePair<int, int> pointsXLevel in Config.levelPoints)
            {
                if (levelsCounted >= userLevel)
                {
                    break;
                }
                experience += pointsXLevel.Value;
                levelsCounted++;
            }
            CalculateLvl();
        }
        // shouldLvlUp can also come from an UpdateHeaderData call, so LevelUp may fire here even
        // when this amount crossed nothing.
        if (shouldLvlUp)
        {
            LevelUp();
        }
        EventManager.UserInfoUpdatedEvent();
    }
    public static void AddStar(int amount)
    {
        stars += amount;
        EventManager.UserInfoUpdatedEvent();
    }
    public static void AddBall(int amount)
    {
        goals += amount;
        EventManager.GoalBoxUpdatedEvent(amount);
    }
    /// <summary>
    /// Expects experience to be the total, not a remainder. It resets the level to 1 and sets
    /// shouldLvlUp only when the level rises; the flag is cleared only by LevelUp.
    /// </summary>
    public static void CalculateLvl()
    {

        int lastUserLevel = userLevel;
        userLevel = 1;
        foreach (KeyValuePair<int, int> pointsXLevel in Config.levelPoints)
        {
            int points = pointsXLevel.Value;
            if (experience >= points)
            {
                userLevel++;
                experience -= points;
            }
            else
            {
                nextLevelExp = points;
                break;
            }
        }
        if (userLevel > lastUserLevel)
        {
            shouldLvlUp = true;
        }
    }
    /// <summary>
    /// Each call adds one point of keeper defense, whatever number of levels was gained.
    /// </summary>
    public static void LevelUp()
    {
        keeper.defense++;
        shouldLvlUp = false;
        EventManager.LevelUpEvent(userLevel);
        AnalyticOthersEventManager.UserLevelUpEvent(userDivision, userLevel);
    }

    /// <summary>
    /// Uses the same threshold walk as CalculateLvl on a copy of exp, without touching any user
    /// state.
    /// </summary>
    public static int GetRivalLevelFromExp(int exp)
    {
        int lvl = 1;
        foreach (KeyValuePair<int, int> pointsXLevel in Config.levelPoints)
        {
            int points = pointsXLevel.Value;
            if (exp >= points)
            {
                lvl++;
                exp -= points;
            }
            else
            {
                break;
            }
        }
        return lvl;
    }
    #endregion
}

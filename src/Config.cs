/*
 * Holds game-wide tuning values and feature switches as static fields, filled once from a server
 * JSON node by Init and then read elsewhere as plain globals. Init parses each key in turn and
 * falls back to a default when a value is missing, unparsable or out of range. It then hands
 * nested nodes to InitCustomConfig and DivisionSectionManager, loads the sound settings from
 * PlayerPrefs, and only after that sets configCargada. Level lookups and keeper health depend on
 * Init having filled levelPoints, starPoints and the keeper fields first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.Networking;
using SimpleJSON;
using ArabicSupport;
using UnityEngine.SceneManagement;

public static class Config {
    public static int secondsPerCoinBoxTimeout = 600;
    public static int interstitialRatio = 2;
    public static int doubleCoinsRatio = 1;
    /// <summary>
    /// Set true as the last step of Init, so it stays false if any parse before it throws.
    /// </summary>
    public static bool configCargada;

    //Matchmaking
    public static int maxIdleTime = 15;//Máximo número de segundos que un jugador debe de estar idle antes de disconectarlo.
    public static int firstTryStarRange = 50;//Margen de puntos para encontrar rival al principio
    public static int secondTryStarRange = 100;//Margen de puntos rival al final
    public static int timesReconnectAttempted = 0;//Numero de veces que se ha intentado reconectar
    public static int maxBackgroundSecondsWithBot = 50;


    //Match
    public static int maxGoals;
    public static int matchMakingMaxTime = 20;//Tiempo antes de pasar a usar buscar por el rango de puntos superior
    public static int turnTime = 40;//Segundos para jugar un turno
    public static int maxTurns = 7;//Máximos turnos por tiempo
    public static int coinsWin;
    public static int coinsDraw;
    public static int coinsFlip;
    public static int matchMakingDivision;//Segundos con los que buscar rival para tu misma división
    public static bool botMulligan = true;

    //Tournament
    public static int minDivisionClubs = 7;//Número mínimo de victorias en clubes para tu división
    public static float chatRefreshRateSeconds = 5f;//Segundos con los que actualizar los mensajes del torneo
    public static int tournament_minLeague;//Liga mínima para acceder al torneo
    //Version del servidor con el cliente
    public static string serverVersion;

    //Langue
    public static string language;

    public static int packPrice;
    public static Dictionary<string, string> productLocalizedPrice;
    /// <summary>
    /// Not read from the server: Init always sets it to 20.
    /// </summary>
    public static int missRatioBot;
	public static string ultimaActualizacion;

    static public bool localPushes_general;
    static public bool localPushes_1;
    static public bool localPushes_2;
    static public bool localPushes_3;
    static public bool localPushes_4;
    static public bool localPushes_5;
    static public bool localPushes_6;
    static public bool localPushes_7;

    //COINS WHEN SELL CARDS
    public static int coinsSellCardPro;
    public static int coinsSellCardStar;
    public static int coinsSellCardSuperstar;
    public static int coinsSellCardLegend;
    public static int coinsSellCardMitic;
    public static int createClubPrice;
    public static bool sendNewTextsToBackend;
    public static bool clubBoxEnabled;
    public static bool freeCoinsHomeButton;
    public static bool freeCoinsShop;
    public static bool videoBoxEnabled;       
    public static bool clubActive;
	public static bool isOfflineMode;

	public static bool useMatchMakingLevelFilter;
	public static bool useMatchMakingDivisionFilter;
	public static bool shareReplayButtonActive;
	public static bool friendlyMatchButtonActive;
	public static bool newsButtonActive;
	/// <summary>
	/// The initializer of 1 holds only until Init runs. Init uses 3 when the key fails to parse and
	/// keeps any value that does parse, including zero or negatives.
	/// </summary>
	public static int winByDisconnectMinGoals = 1;
	public static bool useBotIfDisconnectedDuringMatch = true;
	public static int maxFriendlyMatchWaitTime = 300;
    

    public static string[] paymentsBundles; //Products on google/apple
    public static int tournamentRegisterPrice;
    public static string tournamentPaymentSKU;
    /// <summary>
    /// Init always sets this to 50, whatever the server data holds.
    /// </summary>
    public static int percTipsApear;
    public static Dictionary<int, BundleData> bundles;
    public static string urlBundles;


    /// <summary>
    /// Expects the root config object. Keys read with int.Parse (keeper base, keeper increment and
    /// match-making division) throw on a missing or non-numeric value and abort the rest of Init,
    /// while the TryParse keys only fall back to defaults.
    /// </summary>
    public static void Init(JSONNode data) {
        // Keeps the device screen from dimming or locking while the game runs.
        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;


        maxGoals = data["config_max_goals"].AsInt;

        keeperBaseHealth = int.Parse(data["config_goalkeeper_basepoints"]);
        keeperIncrementHealth = int.Parse(data["config_goalkeeper_increment"]);

		Config.language = data ["config_idioma_por_defecto"].Value;
		Config.serverVersion = data ["config_idioma_por_defecto"].Value;

		// TryParse writes 0 when the key is missing or not a number, so the <= 0 check catches
		// both a failed parse and a non-positive value and restores the default of 20; turnTime
		// and maxTurns are guarded the same way.
		int.TryParse (data ["config_matchmaking_time"], out Config.matchMakingMaxTime);
		if (Config.matchMakingMaxTime <= 0) {
			Config.matchMakingMaxTime = 20;
		}

		int.TryParse (data ["config_turntime"], out Config.turnTime);
		if (Config.turnTime <= 0) {
			Config.turnTime = 40;
		}

		int.TryParse (data ["config_max_turns"], out Config.maxTurns);
		if (Config.maxTurns <= 0) {
			Config.maxTurns = 7;
		}

		if (!int.TryParse (data ["config_win_by_disconnect_min_goals"], out Config.winByDisconnectMinGoals)) {
			Config.winByDisconnectMinGoals = 3;
		}

		// These flags count as on for any positive number, so a value of 2 turns this on, while
		// the == 1 flags further down would read 2 as off.
		int bot_if_disconnected = 0;
		int.TryParse (data ["config_use_bot_if_disconnected_during_match"], out bot_if_disconnected);
		if (bot_if_disconnected > 0) {
			Config.useBotIfDisconnectedDuringMatch = true;
		} else {
			Config.useBotIfDisconnectedDuringMatch = false;
		}

		if (!int.TryParse (data ["config_max_friendly_match_wait_time"], out Config.maxFriendlyMatchWaitTime)) {
			Config.maxFriendlyMatchWaitTime = 300;
		}

		//Offline mode
		int offline = 0;
		int.TryParse (data ["config_offline_mode_active"], out offline);
		if (offline > 0) {
			Config.isOfflineMode = true;
		} else {
			Config.isOfflineMode = false;
		}

		int club_replay = 0;
		int.TryParse (data ["config_club_replay_active"], out club_replay);
		if (club_replay > 0) {
			Config.shareReplayButtonActive = true;
		} else {
			Config.shareReplayButtonActive = false;
		}

		int friendly_match = 0;
		int.TryParse (data ["config_club_friendly_match_active"], out friendly_match);
		if (friendly_match > 0) {
			Config.friendlyMatchButtonActive = true;
		} else {
			Config.friendlyMatchButtonActive = false;
		}

		int news_active = 0;
		int.TryParse (data ["config_news_active"], out news_active);
		if (news_active > 0) {
			Config.newsButtonActive = true;
		} else {
			Config.newsButtonActive = false;
		}

		int mm_filter = 0;
		int.TryParse (data ["config_matchmaking_level_filter"], out mm_filter);
		if (mm_filter > 0) {
			Config.useMatchMakingLevelFilter = true;
		} else {
			Config.useMatchMakingLevelFilter = false;
		}

		int division_filter = 0;
		int.TryParse (data ["config_matchmaking_division_filter"], out division_filter);
		if (division_filter > 0) {
			Config.useMatchMakingDivisionFilter = true;
		} else {
			Config.useMatchMakingDivisionFilter = false;
		}

        int half=0;
        int.TryParse(data["config_tutorial_second_half"], out half);
        if (half <= 0) { half = 0; }
        // Only an exact 1 enables the second half; 0, 2 or a failed parse leave it disabled.
        Config.tutorialHasSecondHalf = half == 1;


        half = 0;
        int.TryParse(data["config_game_second_half"], out half);
        if (half <= 0) { half = 0; }
        Config.gameHasSecondHalf = half == 1;

        int bm=0;
        int.TryParse(data["config_bot_mulligan"],out bm);
        if (bm<=0) bm=0;
        botMulligan=bm==1;

        int fgmt = 0;
        // There is no clamp here: anything other than exactly 1, including a failed parse, sets
        // the flag false.
        int.TryParse(data["config_tutorial_finish_on_goal"],out fgmt);

        Config.tutorialFinishOnGoal =(fgmt==1);
        

        int textsToBack=0;
        int.TryParse(data["config_send_new_texts"],out textsToBack);
        sendNewTextsToBackend=textsToBack==1;
        
        int.TryParse(data["config_club_cost_create"], out Config.createClubPrice);
        // A missing or non-positive price falls back to 1000.
        if (Config.createClubPrice <= 0) { Config.createClubPrice = 1000; }

        // The fallback is 9, not the field initializer's 7, so after Init a missing key yields 9.
        int.TryParse(data["config_min_division_clubs"], out Config.minDivisionClubs);
        if (Config.minDivisionClubs <= 0) { Config.minDivisionClubs = 9; }

        int cbE = 0;
        int.TryParse(data["config_club_box"], out cbE);
        clubBoxEnabled = (cbE == 1);

        int fhE = 0;
        int.TryParse(data["config_free_coins_home"], out fhE);
        freeCoinsHomeButton = (fhE == 1);

        int fsE = 0;
        int.TryParse(data["config_free_coins_shop"], out fsE);
        freeCoinsShop = (fsE == 1);
        int vb = 0;
        int.TryParse(data["config_video_box"], out vb);
        videoBoxEnabled = (vb == 1);

        int ca = 0;
        int.TryParse(data["config_club_active"], out ca);
        clubActive = (ca == 1);

        int ch = 0;
        int.TryParse(data["config_club_chat_refresh_seconds"], out ch);
        // The whole-second value is stored in a float; a missing or non-positive value restores 5
        // seconds.
        if (ch > 0) {
            chatRefreshRateSeconds = ch;
        } else {
            chatRefreshRateSeconds = 5f;
        }

        matchMakingDivision=int.Parse(data["config_match_making_division"].Value);
        missRatioBot = 20;
        percTipsApear = 50;
        // These two keys have no fallback: a missing or unparsable value replaces the field
        // defaults of 2 and 1 with 0.
        int.TryParse(data["config_interstitial_ratio"], out interstitialRatio);
        int.TryParse(data["config_videos_prob"], out doubleCoinsRatio);

        // Both tables are rebuilt from scratch on each call. Dictionary.Add throws on a repeated
        // id, so duplicate entries in the server arrays abort Init.
        levelPoints = new Dictionary<int, int>();
        foreach(JSONNode child in data["config_levelPoints"].Childs){
            // Keyed by id with the points value; GetNextLevelExp looks up userLevel - 1 in this
            // table.
            levelPoints.Add(child["id"].AsInt, child["points"].AsInt);
        }
        starPoints = new Dictionary<int, int>();
        foreach (JSONNode child in data["config_starPoints"].Childs) {
            // starPoints stores each entry's max_points field, not a points field.
            starPoints.Add(child["id"].AsInt, child["max_points"].AsInt);
        }

        // The nested config_dynamic node carries the match-making ranges and the idle time.
        // Division data is parsed before the player prefs are loaded.
        InitCustomConfig(data["config_dynamic"]);
        DivisionSectionManager.InitDivisionData(data["config_boxesDivision"]);

        LoadPlayerPrefs();
        configCargada = true;
    }

    /// <summary>
    /// Reads from the nested node it is given, not from the root. Each value falls back to its
    /// field default (50, 100, 15) when it is missing or not positive.
    /// </summary>
    private static void InitCustomConfig(JSONNode data) {
       
        int.TryParse(data["config_matchmaking_first_try_range"], out firstTryStarRange);
        if (firstTryStarRange <= 0) { firstTryStarRange = 50; }

        int.TryParse(data["config_matchmaking_second_try_range"], out secondTryStarRange);
        if (secondTryStarRange <= 0) { secondTryStarRange = 100; }

        int.TryParse(data["config_max_idle_time"], out maxIdleTime);
        if (maxIdleTime <= 0) { maxIdleTime = 15; }
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for an absent key, so on a first launch both settings read
    /// false. The everLoaded marker catches that case, turns both settings on and stores all three
    /// keys, so later launches read the saved choices.
    /// </summary>
    public static void LoadPlayerPrefs() {
        soundEnabled = PlayerPrefs.GetInt("sound") == 1;
        effectsEnabled = PlayerPrefs.GetInt("effects") == 1;
        bool everLoaded = PlayerPrefs.GetInt("everLoaded") == 1;
        if (!everLoaded) {
            everLoaded = true;
            soundEnabled = true;
            effectsEnabled = true;
            PlayerPrefs.SetInt("sound", 1);
            PlayerPrefs.SetInt("effects", 1);
            PlayerPrefs.SetInt("everLoaded", 1);
        }
    }
    /// <summary>
    /// Maps a level id to the points it needs. Only Init fills it, so it is null before Init runs.
    /// </summary>
    public static Dictionary<int, int> levelPoints;
    public static Dictionary<int, int> starPoints;
    /// <summary>
    /// Base goalkeeper defense; KeeperData adds keeperIncrementHealth for each level on top of it.
    /// </summary>
    public static int keeperBaseHealth;
    public static int keeperIncrementHealth;
    //Settings
    public static bool soundEnabled;
    public static bool effectsEnabled;

	////////// SEGUNDAS PARTES O NO/////////////////
	public static bool tutorialHasSecondHalf;
	public static bool gameHasSecondHalf;
	public static bool tutorialFinishOnGoal; 
	
	
    /// <summary>
    /// Indexes levelPoints with userLevel - 1, so level 3 reads key 2; a level with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    public static int GetNextLevelExp(){
        return levelPoints[User.userLevel - 1];
    }
    /// <summary>
    /// Looks up userLevel - 2 and returns 0 when the key is absent, so level 1 (key -1) yields 0
    /// instead of throwing.
    /// </summary>
    public static int GetPreviousLevelExp() {
        int value = 0;
        levelPoints.TryGetValue(User.userLevel-2, out value);
        return value;
    }
    /// <summary>
    /// Any name not listed, including null, falls back to "en".
    /// </summary>
    public static string GetLanguageISO(string language){
        switch (language)
        {
            case "Spanish":
                return "es";
            case "English":
                return "en";
            case "Portuguese":
                return "pt";
            case "German":
                return "de";
            case "Turkish":
                return "tr";
            case "Italian":
                return "it";
            default:
                return "en";
        }
    }

    public static bool IsSoundEnabled() {
        return soundEnabled;
    }

    public static bool IsEffectsEnabled() {
        return effectsEnabled;
    }

    /// <summary>
    /// Stores 1 or 0 via Convert.ToInt32, which matches the == 1 test in LoadPlayerPrefs.
    /// </summary>
    public static void SetSoundState(bool enabled) {
        soundEnabled = enabled;
        PlayerPrefs.SetInt("sound", Convert.ToInt32(enabled));
    }

    public static void SetEffectsState(bool enabled) {
        effectsEnabled = enabled;
        PlayerPrefs.SetInt("effects", Convert.ToInt32(enabled));
    }

}

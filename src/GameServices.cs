/*
 * Reports match start and end to the "Matches" service and turns the replies into game state and
 * events. StartMatchCB loads the rival's name, level and cards, then raises the start event and
 * initialises the recorder, rival chat and versus screen. StoreMatchResultCB rebuilds boxes and
 * the header, raises result and analytics events, and refreshes the shop. MatchDidStart's reply is
 * ignored.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class GameServices : Services {

    private void Awake() {
        observer = new Dictionary<Services.Events, List<Services.ActionConditional>>();
        instance = this;
    }

    #region StoreMatchResult
    /// <summary>
    /// result is sent as its enum integer; rivalID defaults to an empty string.
    /// </summary>
    public void StoreMatchResult(GameResult result, int userScore, int rivalScore, string rivalID = "") {
        WWWForm form = new WWWForm();

        form.AddField("result", (int) result);
        form.AddField("userScore", userScore);
        form.AddField("rivalScore", rivalScore);
        form.AddField("rivalID", rivalID);

        string className = "Matches";
        string methodName = "storeMatchResult";

        GetService(className, methodName, form, StoreMatchResultCB);
    }

    public void StoreMatchResultCB(SimpleJSON.JSONNode response) {
        GameManager gameManager = FindObjectOfType<GameManager>();
        BoxesManager boxesManager = FindObjectOfType<BoxesManager>();

        // Without both managers in the scene the whole reply is discarded, including the header
        // and shop updates.
        if (gameManager == null || boxesManager == null) return;

        // The outcome comes from the local GameManager, not from the reply.
        GameResult gameResult = gameManager.GetGameResult();

        int rewardStars;
        int rewardCash;
        int rewardIDBox = 0;

        int.TryParse((string) response["Matches"]["rewardStars"], out rewardStars);
        int.TryParse((string) response["Matches"]["rewardCash"], out rewardCash);
        // Missing or non-numeric reward fields become 0 through TryParse.
        int.TryParse((string) response["Matches"]["rewardIDBox"], out rewardIDBox);

        if (response["Matches"]["userBoxes"] != null) {
            // Boxes are rebuilt before GetBoxById runs, so the reward box is looked up in the new
            // set.
            boxesManager.BuildBoxes(response["Matches"]["userBoxes"]);
        }

        User.UpdateHeaderData(response["Matches"]["userHeader"]);

        BoxData newBox = boxesManager.GetBoxById(rewardIDBox);

        GameEventManager.StoreMatchResultDidCallBackEvent(gameResult, rewardCash, newBox);


        if (gameResult == GameResult.Win) {
            GameEventManager.GameWinEvent(gameManager.userPlayer.score, gameManager.remotePlayer.score, rewardStars);
        }
        else if (gameResult == GameResult.Draw) {
            GameEventManager.GameDrawEvent(gameManager.userPlayer.score, gameManager.remotePlayer.score, rewardStars);
        }
        else if (gameResult == GameResult.Lose) {
            GameEventManager.GameLoseEvent(gameManager.userPlayer.score, gameManager.remotePlayer.score, rewardStars);
        }

        // boxType stays 0 when no box was returned.
        int boxType = 0;
        if (newBox != null) {
            boxType = (int) newBox.type;
            AnalyticBoxesEventManager.BoxWonEvent("match", User.userDivision, User.userLevel, boxType);
        }

        // The sign of rewardStars picks the analytics slot. For example, 12 gives
        // FinishGameEvent(score, boxType, 12, 0, cash), -5 gives (score, boxType, 0, -5, cash),
        // and 0 also logs a draw event.
        if (rewardStars > 0) {
            AnalyticGameEventManager.FinishGameEvent(gameManager.userPlayer.score, boxType, rewardStars, 0, rewardCash);
        }
        else if (rewardStars < 0) {
            AnalyticGameEventManager.FinishGameEvent(gameManager.userPlayer.score, boxType, 0, rewardStars, rewardCash);
        }
        else if (rewardStars == 0) {
            AnalyticGameEventManager.FinishGameDrawEvent();
            AnalyticGameEventManager.FinishGameEvent(gameManager.userPlayer.score, boxType, 0, 0, rewardCash);
        }

        try {
            // Shop parsing errors are logged so they do not escape after the events above have
            // already fired.
            ShopManager.SetShopData(response["Matches"]["shop"]);
        }
        catch (System.Exception e) {
            Debug.Log("Error refreshing shop data after a match: " + e);
        }
    }
    #endregion

    #region MatchDid
    public void MatchDidStart() {
        WWWForm form = new WWWForm();

        string className = "Matches";
        string methodName = "startMatch";

        GetService(className, methodName, form, MatchDidStartCB);
    }

    public void MatchDidStartCB(SimpleJSON.JSONNode response) {
    }
    #endregion

    #region StartMatch
    public void StartMatch(string rivalID = "") {
        WWWForm form = new WWWForm();
        form.AddField("rivalID", rivalID);

        string className = "Matches";
        string methodName = "initializeMatch";

        GetService(className, methodName, form, StartMatchCB);
    }

    public void StartMatchCB(SimpleJSON.JSONNode response) {
        string rivalName = (string) response["Matches"]["rivalName"];

        int rivalExp = 0;
        // A missing rivalExp stays 0 and is turned into a level by User.GetRivalLevelFromExp.
        int.TryParse((string) response["Matches"]["rivalExp"], out rivalExp);

        RemotePlayer.RemoteName = rivalName;

        RemotePlayer.lvl = User.GetRivalLevelFromExp(rivalExp);

        // The CollectionManager lookup is used without a check, so one must be in the scene. Rival
        // cards are loaded before the start event and StoreRivalLineup run.
        FindObjectOfType<CollectionManager>().LoadRivalCards(
                response["Matches"]["rivalCards"],
                response["Matches"]["rivalMagicCards"]
            );

        GameEventManager.StoreMatchStartEvent();

        GameRecorder.instance.StoreRivalLineup();

        // Rival chat and the versus screen are optional; each is initialised only when its
        // instance exists.
        if (RivalChat.instance != null) {
            RivalChat.instance.Init();
        }
        if (VersusController.instance != null) {
            VersusController.instance.Init();
        }
    }

    #endregion
}

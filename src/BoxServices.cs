/*
 * Sends box requests to the server and applies the replies to the game. Each request method fills
 * a WWWForm and passes a controller, an action and a matching ...CB callback to the inherited
 * GetService; that callback then receives the JSON reply. Every callback except StartBoxUnlockCB
 * acts only when status is 0. The open callbacks turn the reply's content into rewards, consume
 * them, raise EventManager.OpenBoxEvent, update boxes, header and lineup, and send an analytics
 * event with reward counts from the same list. Request methods record lastOpenedBoxType, which
 * several callbacks read back, so each request shares that state with its callback.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class BoxServices : Services
{
	#region VARIABLES
	/// <summary>
	/// Box type of the latest open request, read by OpenBoxCB, OpenFreeBoxCB and OpenGoalBoxCB for
	/// events and analytics; it holds one value, so a reply handled after a newer request sees the
	/// newer type.
	/// </summary>
	private BoxType lastOpenedBoxType;
	#endregion

	#region UNITY METHODS
	void Awake(){
		// Gives this object its own empty observer map and makes it the shared instance; both
		// fields come from Services, so a second BoxServices replaces the instance.
		observer = new Dictionary<Services.Events, List<Services.ActionConditional>>();
		instance = this;
	}
	#endregion

	#region SERVICES METHODS
	public void StartBoxUnlock(int boxId){
		WWWForm form = new WWWForm();

		string controller = "Boxes";
		string action = "startUnlock";

		form.AddField("id", boxId);

		GetService(controller, action, form, StartBoxUnlockCB);
	}
	/// <summary>
	/// Rebuilds boxes from response["Boxes"] itself, with no status check, while the other
	/// callbacks read the nested "boxes" list.
	/// </summary>
	public void StartBoxUnlockCB(JSONNode response){
		FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]);



	}
	public void OpenBox(int id, BoxType type){
		// Stored before the request so OpenBoxCB can report which kind of box was opened; the form
		// itself always sends type 1 whatever type is passed.
		lastOpenedBoxType = type;
		WWWForm form = new WWWForm();

		string controller = "Boxes";
		string action = "openBox";

		form.AddField("id", id);
		form.AddField("type", 1);

		GetService (controller, action, form, OpenBoxCB);
	}
	public void OpenBoxCB(JSONNode response){
		// The four counts are taken before ConsumeRewards runs and are used only by the analytics
		// call below.
		if (response ["status"].AsInt == 0) {
			List<RewardBase> rewards = RewardHelper.BuildRewards(response["Boxes"]["content"]);
			int numMagicCards = RewardHelper.GetNumMagicCards(rewards);
			int numPlayerCards = RewardHelper.GetNumPlayerCards(rewards);
			int numDiamondRewards = RewardHelper.GetCashReward(rewards);
			int numCoinRewards = RewardHelper.GetCoinsReward(rewards);
            BoxType boxType = lastOpenedBoxType;
			RewardHelper.ConsumeRewards(rewards);
            EventManager.OpenBoxEvent(rewards,boxType);

			//Analitycs
			AnalyticBoxesEventManager.BoxOpenedEvent("Game", User.userDivision, User.userLevel, (int)boxType, numCoinRewards, numDiamondRewards, numPlayerCards, numMagicCards, 0);

			// After the event and analytics, the box list, header data and lineup are all
			// refreshed from this same reply.
			FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]["boxes"]);
			User.UpdateHeaderData(response["Boxes"]["userHeader"]);
			FindObjectOfType<LineUpManager>().RefreshLineup ();
		}
    }

	public void VideoSeen(){
		WWWForm form = new WWWForm();

		string controller = "Boxes";
		string action = "videoSeen";

		GetService (controller, action, form, VideoSeenCB);
	}
	public void VideoSeenCB(JSONNode response){

		// On success only the box list is rebuilt; no rewards or header data are handled here.
		if (response ["status"].AsInt == 0) {
			FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]["boxes"]);
		}

	}
	//Para abrir la Free Box
	public void OpenFreeBox(){
        // Free boxes are always recorded as Amateur, and the request sends a fixed id 1 and type 2
        // instead of a caller's box id.
        lastOpenedBoxType = BoxType.Amateur;
		WWWForm form = new WWWForm();
        form.AddField("id", 1);
        form.AddField("type", 2);

		string controller = "Boxes";
		string action = "openBox";
		GetService (controller, action, form, OpenFreeBoxCB);
	}
	public void OpenFreeBoxCB(JSONNode response){
		if (response ["status"].AsInt == 0) {
			JSONNode boxContent = response["Boxes"]["content"];
			List<RewardBase> rewards = RewardHelper.BuildRewards(boxContent);
			RewardHelper.ConsumeRewards(rewards);

            EventManager.OpenBoxEvent (rewards, BoxType.Amateur);
			FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]["boxes"]);
			User.UpdateHeaderData(response["Boxes"]["userHeader"]);

			//Analitycs
			int numMagicCards = RewardHelper.GetNumMagicCards(rewards);
			int numPlayerCards = RewardHelper.GetNumPlayerCards(rewards);
			int numDiamondRewards = RewardHelper.GetCashReward(rewards);
			int numCoinRewards = RewardHelper.GetCoinsReward(rewards);
            BoxType boxType = lastOpenedBoxType;
			AnalyticBoxesEventManager.BoxOpenedEvent("Free_Box", User.userDivision, User.userLevel, (int)boxType, numCoinRewards, numDiamondRewards, numPlayerCards, numMagicCards, 0 );

			FindObjectOfType<LineUpManager>().RefreshLineup ();

		}
	}
	///Para abrir la Goal Box
	public void OpenGoalBox(){
		// Fixed id 1 and type 3; the callback raises the event with BoxType.Goal and sends
		// analytics with lastOpenedBoxType.
		lastOpenedBoxType = BoxType.Goal;
		WWWForm form = new WWWForm();
		form.AddField("id", 1);
		form.AddField("type", 3);

		string controller = "Boxes";
		string action = "openBox";
		GetService (controller, action, form, OpenGoalBoxCB);
	}
	public void OpenGoalBoxCB(JSONNode response){
		if (response ["status"].AsInt == 0) {
			JSONNode boxContent = response["Boxes"]["content"];
			List<RewardBase> rewards = RewardHelper.BuildRewards(boxContent);
			RewardHelper.ConsumeRewards(rewards);

			FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]["boxes"]);

			EventManager.OpenBoxEvent (rewards, BoxType.Goal);
			User.UpdateHeaderData(response["Boxes"]["userHeader"]);

			//Analytics
			int numMagicCards = RewardHelper.GetNumMagicCards(rewards);
			int numPlayerCards = RewardHelper.GetNumPlayerCards(rewards);
			int numDiamondRewards = RewardHelper.GetCashReward(rewards);
			int numCoinRewards = RewardHelper.GetCoinsReward(rewards);
            BoxType boxType = lastOpenedBoxType;
			AnalyticBoxesEventManager.BoxOpenedEvent("Goal_box", User.userDivision, User.userLevel, (int)boxType, numCoinRewards, numDiamondRewards, numPlayerCards, numMagicCards, 0);
			FindObjectOfType<LineUpManager>().RefreshLineup ();
		}

	}
	///Para abrir la Season Box
	public void OpenSeasonBox(int id_season){
        // Season boxes go to the Ranking controller with the season id instead of a box id and
        // type.
        lastOpenedBoxType = BoxType.SeasonEnd;
		WWWForm form = new WWWForm();
		form.AddField("id_season", id_season);

		string controller = "Ranking";
		string action = "openRankingBox";
		GetService (controller, action, form, OpenSeasonBoxCB);
	}
	public void OpenSeasonBoxCB(JSONNode response){
		// Reads content and header from the "Ranking" node instead of "Boxes", does not rebuild
		// the box list, and closes the season-end reward window once rewards are applied.
		if (response ["status"].AsInt == 0) {
			JSONNode boxContent = response["Ranking"]["content"];
			List<RewardBase> rewards = RewardHelper.BuildRewards(boxContent);
			RewardHelper.ConsumeRewards(rewards);

			EventManager.OpenBoxEvent (rewards, BoxType.SeasonEnd);
			User.UpdateHeaderData(response["Ranking"]["userHeader"]);

			//Analitycs
			int numMagicCards = RewardHelper.GetNumMagicCards(rewards);
			int numPlayerCards = RewardHelper.GetNumPlayerCards(rewards);
			int numDiamondRewards = RewardHelper.GetCashReward(rewards);
			int numCoinRewards = RewardHelper.GetCoinsReward(rewards);
            BoxType boxType = BoxType.SeasonEnd;
			AnalyticBoxesEventManager.BoxOpenedEvent("Season_Box", User.userDivision, User.userLevel, (int)boxType, numCoinRewards, numDiamondRewards, numPlayerCards, numMagicCards, 0 );

			FindObjectOfType<LineUpManager>().RefreshLineup ();
            SeasonEndRewardManager.instance.Close();

		}
	}
	///Para abrir la video box
	public void OpenVideoBox(){
		// OpenVideoBoxCB does not read this value; it takes the type from the reply's box_type
		// field.
		lastOpenedBoxType = BoxType.Goal;
		WWWForm form = new WWWForm();
		form.AddField("id", 1);
		form.AddField("type", 5);

		string controller = "Boxes";
		string action = "openBox";
		GetService (controller, action, form, OpenVideoBoxCB);
	}
	public void OpenVideoBoxCB(JSONNode response){
		if (response ["status"].AsInt == 0) {
			JSONNode boxContent = response["Boxes"]["content"];
			List<RewardBase> rewards = RewardHelper.BuildRewards(boxContent);
			RewardHelper.ConsumeRewards(rewards);

			FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]["boxes"]);
            // The type comes from the reply: box_type "3" gives (BoxType)3, while a missing, zero,
            // negative or non-numeric value leaves boxTypeInt at most 0 and falls back to Amateur.
            BoxType boxType;
            int boxTypeInt = 0;
            int.TryParse((string)response["Boxes"]["box_type"], out boxTypeInt);
            if(boxTypeInt > 0)
            {
                boxType = (BoxType)boxTypeInt;
            }
            else
            {
                boxType = BoxType.Amateur;
            }
			EventManager.OpenBoxEvent (rewards, boxType);
			User.UpdateHeaderData(response["Boxes"]["userHeader"]);

			//Analitycs
			int numMagicCards = RewardHelper.GetNumMagicCards(rewards);
			int numPlayerCards = RewardHelper.GetNumPlayerCards(rewards);
			int numDiamondRewards = RewardHelper.GetCashReward(rewards);
			int numCoinRewards = RewardHelper.GetCoinsReward(rewards);
			AnalyticBoxesEventManager.BoxOpenedEvent("Video_box", User.userDivision, User.userLevel, (int)boxType, numCoinRewards, numDiamondRewards, numPlayerCards, numMagicCards, 0);
			FindObjectOfType<LineUpManager>().RefreshLineup ();
		}
	}

	//Comprar magic box timeout
	public void BuyBoxTimeout(int id){
		WWWForm form = new WWWForm();

		string controller = "Boxes";
		string action = "deleteCountDown";

		// BuyBoxTimeoutCB rebuilds boxes, updates the header and raises UserInfoUpdatedEvent so
		// listeners of that event see the new header values.
		form.AddField("id", id);

		GetService(controller, action, form, BuyBoxTimeoutCB );
	}
	public void BuyBoxTimeoutCB(JSONNode response){
		if (response ["status"].AsInt == 0) {
			FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]["boxes"]);
			User.UpdateHeaderData(response["Boxes"]["userHeader"]);
			EventManager.UserInfoUpdatedEvent();
		}
	}
	public void RefreshBoxes(){
		WWWForm form = new WWWForm();

		string controller = "Boxes";
		string action = "refresh";
		// Sends an empty form; RefreshBoxesCB handles the reply exactly as BuyBoxTimeoutCB does.
		GetService(controller, action, form, RefreshBoxesCB );
	}
	public void RefreshBoxesCB(JSONNode response){
		if (response ["status"].AsInt == 0) {
			FindObjectOfType<BoxesManager>().BuildBoxes(response["Boxes"]["boxes"]);
			User.UpdateHeaderData(response["Boxes"]["userHeader"]);
			EventManager.UserInfoUpdatedEvent();
		}
	}

	#endregion
}

/*
 * Shows a season ranking popup. Init clears old rows, parses the "ranking" array, adds one prefab
 * row per entry under membersHolder, fills the user's position and stars, shows the popup and
 * passes the same data to SeasonRankManager. A coroutine refreshes the countdown text once per
 * second from User's division timer. GetDataAndOpen only requests season data from Services; Init
 * fills and shows the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class SeasonUserRankingManager : MonoBehaviour
{
	#region OBJECTS
	public GameObject membersHolder;
	public GameObject elementPrefab;
	public Text timer;
	public Text yourPositionText;
	public Text scoreText;
	/// <summary>
	/// Kept so Init can stop the running timer routine before starting a new one.
	/// </summary>
	IEnumerator timerUpdater;

	public Sprite userCellImage;
	public Sprite firstBg;
	public Sprite secondBg;
	public Sprite thirdBg;

	public static SeasonUserRankingManager instance;
	#endregion

	#region VARIABLES
	public List<SeasonUserRankingElement> elementList = new List<SeasonUserRankingElement>();
	List<SeasonUserRankingData> membersData = new List<SeasonUserRankingData>();

	public GameObject holder;
	public GameObject darkBg;
	#endregion

	#region UNITY METHODS
	void Awake(){
		instance = this;
	}
	public void Open(){
		holder.SetActive(true);
		darkBg.SetActive(true);
		GoogleAnalyticsPRINOTRA.SeasonButtonClick ();
	}
	public void GetDataAndOpen(){
		Services service = FindObjectOfType<Services> ();
		service.GetSeasonData ();
	}
	public void Init(JSONNode rawData){
		ClearList ();
		ParseMembers (rawData ["ranking"]);
		foreach (var v in membersData) {
			CreateElement (v);
		}

		yourPositionText.text = rawData["info"]["user_position"].Value;
		scoreText.text = rawData["info"]["user_stars"].Value;

		if (timerUpdater == null) {
			timerUpdater = UpdateTimerRoutine ();
			StartCoroutine (timerUpdater);
		} else {
			// Stopping the old routine first keeps repeated Init calls from stacking timers that
			// each tick once per second.
			StopCoroutine (timerUpdater);
			timerUpdater = UpdateTimerRoutine ();
			StartCoroutine (timerUpdater);
		}
		holder.SetActive (true);
		darkBg.SetActive (true);
		SeasonRankManager.instance.Init (rawData);
	}
	public IEnumerator UpdateTimerRoutine(){
		while (true) {
			UpdateTimer ();
			yield return new WaitForSeconds (1f);
		}
	}
	#endregion	

	#region PRIVATE METHODS
	void ClearList(){
		SeasonUserRankingElement element = null;
		// Takes rows from the front until the list is empty, destroying each one's GameObject,
		// then drops the parsed data so the next Init starts empty.
		while(elementList.Count > 0)
		{
			element = elementList[0];
			elementList.Remove(elementList[0]);
			Destroy(element.gameObject);
		}
		membersData.Clear ();
	}
	void CreateElement(SeasonUserRankingData data){
		
		GameObject memberElementCached = (GameObject) Instantiate(elementPrefab, Vector3.zero, Quaternion.identity, membersHolder.transform);
		memberElementCached.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		memberElementCached.gameObject.GetComponent<SeasonUserRankingElement>().Init(data);
		elementList.Add(memberElementCached.gameObject.GetComponent<SeasonUserRankingElement>());
	}
	void ParseMembers(JSONNode rawData){
		for (int i = 0;i<rawData.Count;i++){
			membersData.Add(new SeasonUserRankingData(rawData[i]));
		}
	}
	#endregion

	#region GET/SET
	public void ClosePopUp(){
		ClearList ();
		holder.SetActive (false);
		darkBg.SetActive (false);
	}
	public void UpdateTimer(){
		// Seconds left are divisionTimer minus the time elapsed since divisionTimerStartedAt. For
		// example, 93784 left gives "1d 2h 3" plus the minute label, with seconds dropped.
		// Anything under 60 s, or negative, shows "< 1" plus the label, since days, hours and
		// minutes are then all zero or negative.
		int realTime = (int)(User.divisionTimer - (Time.realtimeSinceStartup-User.divisionTimerStartedAt));
		System.TimeSpan t = System.TimeSpan.FromSeconds (realTime);
		string answer = string.Empty;
		if (t.Days > 0) {
			answer += t.Days + "d ";
		}
		if (t.Hours > 0) {
			answer += t.Hours+ "h ";
		}
		if (t.Minutes > 0 ) {
			answer += t.Minutes + I18NDictionary.Get ("chat", "time_minute", "min") + " ";
		}
		if (t.Days <= 0 && t.Hours <= 0 && t.Minutes <= 0) {
			answer = "< 1 " + I18NDictionary.Get ("chat", "time_minute", "min");
		}

		if (timer.text != null) {
			timer.text = answer;
		}
	}
	#endregion
}

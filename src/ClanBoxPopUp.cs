/*
 * Shows the club reward box. Init clears the old member rows, builds one row per member from the
 * JSON members array, reads goal, level, timer and reward values, and then switches the layout by
 * box status. A coroutine refreshes the time label every second from the stored timerSeconds. It
 * is started only once, and started again only after OnDisable clears its handle. ClosePopUp
 * destroys the rows and hides the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class ClanBoxPopUp : MonoBehaviour {

	/// <summary>
	/// Rows currently shown; ClearList empties this list and destroys each row's GameObject.
	/// </summary>
	public List<ClanBoxPopUpElement> elementList = new List<ClanBoxPopUpElement>();
	private List<ClanBoxMemberData> membersData = new List<ClanBoxMemberData>();

	public Text totalGoals;
	public Text barGoals;
	public Text timer;
	public Text boxLevel;

	public Text nextCoins;
	public Text nextCards;
	public Text currentCoins;
	public Text currentCards;

	private int currentGoals;
	private int neededGoals;
	private int currentLevel;
	private int maxLevel;

	private int clubTotalGoals;

	public GameObject barHolder;

	public Image goalBar;
	public Image boxImage;

	public GameObject openButton;

	public GameObject membersHolder;
	public GameObject elementPrefab;

	public GameObject currentRewardHolder;
	public GameObject nextRewardHolder;
	public Text lastSeasonLabel;
	public Text nextRewardLabel;

	private ClanBoxStatus status;
	/// <summary>
	/// UpdateTimer reads this as a Unix time in seconds.
	/// </summary>
	private int timerSeconds;

	private IEnumerator timerUpdater;

	public void Init(JSONNode rawData) {
		ClearList();
		ParseMembers(rawData["members"]);

		foreach (ClanBoxMemberData data in this.membersData) {
			CreateElement(data);
		}

		// TryParse leaves a field at 0 when its value is missing or not a number.
		int.TryParse(rawData["current_goals"], out currentGoals);
		int.TryParse(rawData["needed_goals"], out neededGoals);
		int.TryParse(rawData["current_level"], out currentLevel);
		int.TryParse(rawData["max_level"], out maxLevel);
		int.TryParse(rawData["timer"], out timerSeconds);
		int.TryParse(rawData["club_total_goals"], out clubTotalGoals);

		// Unlike the fields above, int.Parse throws on a non-numeric status, which stops Init
		// before the labels, status view and timer are set.
		status = (ClanBoxStatus)int.Parse(rawData["status"]);

		totalGoals.text = "Club total goals: "+ clubTotalGoals;
		barGoals.text = currentGoals + "/" + neededGoals;
		boxLevel.text = currentLevel + "/" + maxLevel;

		// Guards the division; e.g. 30 of 120 goals scales the bar to 0.25 on x, and the ratio is
		// not clamped.
		if (neededGoals > 0) {
			goalBar.transform.localScale = new Vector3((float)currentGoals / (float)neededGoals, goalBar.transform.localScale.y, goalBar.transform.localScale.z);
		}

		nextCoins.text = rawData["next_coins"].Value;
		nextCards.text = rawData["next_cards"].Value;
		currentCoins.text = rawData["current_coins"].Value;
		currentCards.text = rawData["current_cards"].Value;

		// Runs after the reward labels are filled, because some statuses copy the current rewards
		// over the next ones.
		SetStatusView();

		// Started once per activation. Each tick reads timerSeconds, so a later Init just needs to update
		// that field.
		if (timerUpdater == null) {
			timerUpdater = UpdateTimerRoutine();
			StartCoroutine(timerUpdater);
		}
	}

	private void ClearList()
	{
		ClanBoxPopUpElement element = null;
		while (elementList.Count > 0)
		{
			element = elementList[0];
			elementList.Remove(elementList[0]);

			Destroy(element.gameObject);
		}
		// Also empties the parsed data, so ParseMembers fills a fresh list on each Init.
		membersData.Clear();
	}

	private void CreateElement(ClanBoxMemberData data)
	{
		GameObject element = Instantiate(elementPrefab, Vector3.zero, Quaternion.identity, membersHolder.transform);
		// Places the new row at its parent's anchor point.
		element.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		element.gameObject.GetComponent<ClanBoxPopUpElement> ().Init (data);
		elementList.Add(element.gameObject.GetComponent<ClanBoxPopUpElement>());
	}

	private void ParseMembers(JSONNode rawData)
	{
		for (int i = 0; i < rawData.Count; i++) {
			membersData.Add (new ClanBoxMemberData (rawData [i]));
		}
	}

	public void ClosePopUp() {
		ClearList();
		gameObject.SetActive(false);
	}

	private void OnDisable() {
		// Unity stops coroutines on disable, so let the next Init start the timer again.
		timerUpdater = null;
	}

	public void OpenCurrentReward() {
		currentRewardHolder.SetActive(true);
	}

	public void CloseCurrentReward() {
		currentRewardHolder.SetActive(false);
	}

	private void SetStatusView() {
		// A status value that matches no case leaves the layout as it was.
		switch (status) {
		// CanOpen swaps the goal bar for the open button and shows the current rewards as the
		// reward to claim.
		case ClanBoxStatus.CanOpen:
			barHolder.SetActive(false);
			openButton.SetActive(true);
			timer.text = " - ";
			
			nextCards.text = currentCards.text;
			nextCoins.text = currentCoins.text;

			nextRewardLabel.text = "Your reward";

			lastSeasonLabel.gameObject.SetActive(false);

			boxImage.color = Color.white;

			break;
		// Waiting replaces the goal total text set in Init, greys the box and hides the next
		// reward.
		case ClanBoxStatus.Waiting:
			barHolder.SetActive(true);
			openButton.SetActive(false);

			nextCards.text = currentCards.text;
			nextCoins.text = currentCoins.text;
			nextRewardLabel.text = string.Empty;
			nextRewardHolder.SetActive(false);
			
			totalGoals.text = "WAITING FOR THE NEXT SEASON";

			lastSeasonLabel.gameObject.SetActive(true);

			boxImage.color = Color.grey;

			break;
		// InProgress shows the next reward. Only this case and Waiting switch nextRewardHolder, so
		// CanOpen keeps its earlier state.
		case ClanBoxStatus.InProgress:
			barHolder.SetActive(true);
			openButton.SetActive(false);

			nextRewardLabel.text = "Next reward";
			nextRewardHolder.SetActive(true);

			totalGoals.text = "Total Goals: " + clubTotalGoals;

			boxImage.color = Color.white;

			lastSeasonLabel.gameObject.SetActive(false);

			break;
		}
	}

	public void UpdateTimer()
	{
		// Seconds elapsed since timerSeconds, shown as hours and minutes; e.g. 7260 gives 2h 1min,
		// and anything under a minute gives < 1 min.
		int difference = (int)System.DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalSeconds - timerSeconds;
		TimeSpan spanTime = TimeSpan.FromSeconds(difference);

		string timeString = string.Empty;
		if (spanTime.Hours > 0) {
			timeString += spanTime.Hours + "h ";
		}
		if (spanTime.Minutes > 0) {
			timeString += spanTime.Minutes + I18NDictionary.Get("chat","time_minute","min");
		}
		if (spanTime.Hours <= 0 && spanTime.Minutes <= 0) {
			timeString = "< 1 " + I18NDictionary.Get("chat","time_minute","min");
		}

		if (timer.text != null) {
			timer.text = timeString;
		}
	}

	public IEnumerator UpdateTimerRoutine()
	{
		// Loops until the coroutine is stopped, which Unity does when the popup is disabled.
		while (true) {
			UpdateTimer();	
			yield return new WaitForSeconds(1.0f);
		}
	}
}

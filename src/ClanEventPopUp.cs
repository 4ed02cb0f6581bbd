/*
 * Shows a club event. Init rebuilds one row per member from the JSON, fills in title, rules,
 * reward, position and score, and requests the event image asynchronously. A coroutine updates the
 * countdown every second. Each Init stops any running coroutine and starts a new one, so only one
 * ticks at a time. The countdown comes from the shared ClubConnectionManager.clanData timer and
 * Unity's realtime clock, not from this popup's JSON.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class ClanEventPopUp : MonoBehaviour {

	public List<ClanEventPopUpElement> elementList = new List<ClanEventPopUpElement>();
	private List<ClanEventMemberData> membersData = new List<ClanEventMemberData>();

	public Text titleText;
	public Text timer;
	public Text rulesText;
	public Text rewardAmountText;
	public Text yourPositionText;
	public Text scoreText;
	public Image eventImage;

	public GameObject membersHolder;
	public GameObject elementPrefab;

	private IEnumerator timerUpdater;

	public void Init(JSONNode rawData) {
		ClearList();
		ParseMembers(rawData["members"]);

		foreach (ClanEventMemberData data in this.membersData) {
			CreateElement(data);
		}

		titleText.text = rawData["name"].Value;
		rulesText.text = rawData["rules"].Value;
		rewardAmountText.text = "x" + rawData["coins"].Value;
		yourPositionText.text = rawData["position"].Value;
		scoreText.text = rawData["points"].Value;

		string eventImageURL = rawData["event_image"].Value;
		// No request is made when the URL is empty, so the previous image stays.
		if (!string.IsNullOrEmpty(eventImageURL)) {
			RemoteImageRepository.GetRemoteImage(eventImageURL, SetEventImage);
		}

		SetStatusView();

		if (timerUpdater == null) {
			timerUpdater = UpdateTimerRoutine();
			StartCoroutine(timerUpdater);
		}
		else {
			// Stops the earlier coroutine before replacing its handle, so two ticking routines
			// never overlap.
			StopCoroutine(timerUpdater);
			timerUpdater = UpdateTimerRoutine();
			StartCoroutine(timerUpdater);
		}
	}

	private void SetEventImage(Sprite sp) {
		// A failed load passes null, which keeps the current sprite.
		if (sp != null) {
			eventImage.sprite = sp;
		}
	}

	private void ClearList()
	{
		ClanEventPopUpElement element = null;
		while (elementList.Count > 0)
		{
			element = elementList[0];
			elementList.Remove(elementList[0]);

			Destroy(element.gameObject);
		}
		membersData.Clear();
	}

	private void CreateElement(ClanEventMemberData data)
	{
		GameObject element = Instantiate(elementPrefab, Vector3.zero, Quaternion.identity, membersHolder.transform);
		element.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		element.gameObject.GetComponent<ClanEventPopUpElement> ().Init (data);
		elementList.Add(element.gameObject.GetComponent<ClanEventPopUpElement>());
	}

	private void ParseMembers(JSONNode rawData)
	{
		for (int i = 0; i < rawData.Count; i++) {
			membersData.Add (new ClanEventMemberData (rawData [i]));
		}
	}

	public void ClosePopUp() {
		ClearList();
		gameObject.SetActive(false);
	}

	public void OpenCurrentReward() {
	}

	public void CloseCurrentReward() {
	}

	private void SetStatusView() {
	}

	public void UpdateTimer()
	{
		// Remaining seconds: the event duration minus the realtime elapsed since
		// eventTimerStartedAt; e.g. 90000 with 60 s elapsed leaves 89940, shown as 1d 59min.
		int difference = (int)(ClubConnectionManager.clanData.eventTimer - (Time.realtimeSinceStartup - ClubConnectionManager.clanData.eventTimerStartedAt));
		TimeSpan spanTime = TimeSpan.FromSeconds(difference);

		string timeString = string.Empty;
		if (spanTime.Days > 0) {
			timeString += spanTime.Days + "d ";
		}
		if (spanTime.Hours > 0) {
			timeString += spanTime.Hours + "h ";
		}
		if (spanTime.Minutes > 0) {
			timeString += spanTime.Minutes + I18NDictionary.Get("chat","time_minute","min") + " ";
		}
		if (spanTime.Seconds > 0) {
			timeString += spanTime.Seconds + "s";
		}

		// Below one minute the text is replaced, so 45 seconds left shows < 1 min rather than 45s.
		// A negative remainder after the event ends shows the same.
		if (spanTime.Days <= 0 && spanTime.Hours <= 0 && spanTime.Minutes <= 0) {
			timeString = "< 1 " + I18NDictionary.Get("chat","time_minute","min");
		}

		if (timer.text != null) {
			timer.text = timeString;
		}
	}

	public IEnumerator UpdateTimerRoutine()
	{
		while (true) {
			UpdateTimer();	
			yield return new WaitForSeconds(1.0f);
		}
	}
}

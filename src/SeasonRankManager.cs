/*
 * Manages the season ranks screen. Init rebuilds the list of rank rows from "ranges", restarts a
 * one-second countdown and then reads the player's rank from "info.max_range". That rank picks the
 * rank icon, the reward box image and the rank name, matched against the rows just built. Other
 * components reach this screen through the static instance, which Awake sets. Popup methods show a
 * box's prize details, and Open and ClosePopUp turn section swiping off and on around the screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using System;


public class SeasonRankManager : MonoBehaviour {

	public GameObject membersHolder;
	public GameObject elementPrefab;
	public GameObject holder;
	public GameObject darkBg;
	public GameObject darkBgBox;
	public Text timer;
	public Text yourPositionText;
	public Image yourRewardImage;
	public Image yourRankImage;
	public int yourRank;
	public static SeasonRankManager instance;
	private IEnumerator timerUpdater;
	public Sprite[] rankImages;

	public Sprite userCellImage;

	public Image popUpBoxImage;
	public TMPro.TextMeshProUGUI popUpBoxDivision;
	public TMPro.TextMeshProUGUI popUpBoxCashAmount;
	public TMPro.TextMeshProUGUI popUpBoxCardsAmount;
	public TMPro.TextMeshProUGUI popUpBoxAmountEpicCards;
	public TMPro.TextMeshProUGUI popUpBoxAmountRareCards;
	public TMPro.TextMeshProUGUI popUpBoxAmountLegendaryCards;
	public GameObject amoutLegendaryHolder;
	public GameObject amoutEpicHolder;
	public GameObject amoutRareHolder;
	public GameObject popUpBoxHolder;


	public List<SeasonRankElement> elementList = new List<SeasonRankElement>();
	
	private List<SeasonRankData> membersData = new List<SeasonRankData>();

	public void Init(JSONNode rawData) {
		ClearList();
		ParseMembers(rawData["ranges"]);
		foreach (SeasonRankData d in membersData) {
			CreateElement(d);
		}
		// Any running countdown is stopped before a new one starts, so repeated Init calls never
		// leave two timers updating the text.
		if (timerUpdater == null) {
			timerUpdater = UpdateTimerRoutine();
			StartCoroutine(timerUpdater);
		}
		else {
			StopCoroutine(timerUpdater);
			timerUpdater = UpdateTimerRoutine();
			StartCoroutine(timerUpdater);
		}
		yourRank = int.Parse(rawData["info"]["max_range"].Value);
		yourRankImage.sprite = GetSpriteByRank(yourRank);
		SetMyRewardImage();
		SetYourRankName();
		// Rank 0 shows no reward image.
		if (yourRank == 0) {
			yourRewardImage.enabled = false;
		}
		else {
			yourRewardImage.enabled = true;
		}
	}
	public void LoadPopUpBox(BoxData bd,Sprite image,int rankId) {
		popUpBoxImage.sprite = image;
		// The popup title is the name of the first row with that rank id; without a match it keeps
		// its previous text.
		for (int i = 0; i < elementList.Count; i ++) {
			if (elementList[i].data.rankNumber == rankId) {
				popUpBoxDivision.text = elementList[i].data.rankName;
				break;
			}
		}
		popUpBoxCashAmount.text = bd.possibleCashPrize;
		popUpBoxCardsAmount.text = "x" + bd.totalCards.ToString();
		popUpBoxAmountEpicCards.text = "x" + bd.GetPossibleCardPrizeByRarity(CardRarity.Epic).ToString();
		popUpBoxAmountRareCards.text = "x" + bd.GetPossibleCardPrizeByRarity(CardRarity.Rare).ToString();
		popUpBoxAmountLegendaryCards.text = "x" + bd.GetPossibleCardPrizeByRarity(CardRarity.Legendary).ToString();
		popUpBoxHolder.SetActive(true);
		darkBgBox.SetActive(true);
	}
	public void ClosePopUpBox() {
		popUpBoxHolder.SetActive(false);
		darkBgBox.SetActive(false);
	}
	protected void SetYourRankName() {
		for (int i = 0; i < elementList.Count; i ++) {
			if (elementList[i].data.rankNumber == yourRank) {
				yourPositionText.text = elementList[i].data.rankName;
				return;
			}
		}
		yourPositionText.text = "-";
	}
	public void OpenMyBoxRewardPopUp() {
		for (int i = 0; i < elementList.Count; i ++) {
			if (elementList[i].data.rankNumber == yourRank) {
				LoadPopUpBox(elementList[i].data.box_data,elementList[i].boxImage.sprite,elementList[i].data.rankNumber);
				break;
			}
		}
	}
	public BoxType GetMyBoxType() {
		for (int i = 0; i < elementList.Count; i ++) {
			if (elementList[i].data.rankNumber == yourRank) {
				return elementList[i].data.box_data.type;
			}
		}
		// Falls back to Amateur when no row matches the player's rank.
		return BoxType.Amateur;
	}
	protected void SetMyRewardImage() {
		yourRewardImage.sprite = CardImageHelper.GetBox(GetMyBoxType());
	}

	protected int GetMyRank() {
		// Returns the first rank flagged isMine, or 0 when none is.
		for (int i = 0; i < membersData.Count; i ++) {
			if (membersData[i].isMine) {
				return membersData[i].rankNumber;
			}
		}
		return 0;
	}
	public void Open() {
		SectionManager.canSwipeSection = false;
		holder.SetActive(true);
		darkBg.SetActive(true);
	}
	public IEnumerator UpdateTimerRoutine() {
		while (true) {
			UpdateTimer();
			yield return new WaitForSeconds(1.0f);
		}
	}
	public Sprite GetSpriteByRank(int rank) {
		// Rank ids index rankImages directly, so the array needs an entry for every id up to the
		// highest one, including 0.
		return rankImages[rank];
	}
	void Awake() {
		instance = this;
	}
	private void ClearList() {
		SeasonRankElement auxElement = null;
		// Takes rows from the front, destroying each GameObject, until the list is empty. It then
		// drops the parsed data as well.
		while (elementList.Count > 0) {
			auxElement = elementList[0];
			elementList.Remove(elementList[0]);
			Destroy(auxElement.gameObject);
		}
		membersData.Clear();
	}
	private void CreateElement(SeasonRankData data) {
		GameObject go = Instantiate(elementPrefab,Vector3.zero,Quaternion.identity,membersHolder.transform) as GameObject;
		// Resets the row to its parent's origin, since Instantiate's position does not set the UI
		// anchored position.
		go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		go.gameObject.GetComponent<SeasonRankElement>().Init(data);
		elementList.Add(go.gameObject.GetComponent<SeasonRankElement>());
	}
	private void ParseMembers(JSONNode rawData) {
		for (int i = 0; i < rawData.Count; i ++) {
			membersData.Add(new SeasonRankData(rawData[i]));
		}
	}
	public void ClosePopUp() {
		SectionManager.canSwipeSection = true;
		holder.SetActive(false);
		darkBg.SetActive(false);
	}
	public void UpdateTimer() {
		// Seconds left are the division timer minus the time since it started. For example, 90061
		// seconds shows "1d 1h 1min ". Anything under a minute, including negative values, shows
		// "< 1 min".
		int timeLeft = (int)(User.divisionTimer - (Time.realtimeSinceStartup - User.divisionTimerStartedAt));
		TimeSpan t = TimeSpan.FromSeconds( timeLeft );
		string answer = string.Empty;
		if (t.Days > 0) {
			answer += t.Days + "d ";
		}
		if (t.Hours > 0) {
			answer += t.Hours + "h ";
		}
		if (t.Minutes > 0) {
			answer += t.Minutes + I18NDictionary.Get("chat","time_minute","min") + " ";
		}
		if (t.Days <= 0 && t.Hours <= 0 && t.Minutes <= 0) {
			answer = "< 1 " + I18NDictionary.Get("chat","time_minute","min");
		}
		if (timer.text != null) {
			timer.text = answer;
		}
	}
}

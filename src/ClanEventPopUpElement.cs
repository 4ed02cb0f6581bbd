/*
 * Fills one ranking row of the club event popup with player, club, goals and position. It picks
 * backgrounds from ChatManager.instance sprites and shows a coin prize when there is one.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class ClanEventPopUpElement : MonoBehaviour {
	private ClanEventMemberData data;

	public Text userName;
	public Text clubName;
	public Text position;
	public Text goals;

	public Text prizeText;

	public Image cellBg;
	public Image rankBg;

	public GameObject prizeHolder;

	public void Init(ClanEventMemberData data) {
		this.data = data;

		userName.text = data.userName;
		clubName.text = data.clubName;
		goals.text = data.goals.ToString();
		this.position.text = this.data.position.ToString();

		SetBackgroundImages();
		SetPrizeLabels();
	}

	protected void SetBackgroundImages()
	{
		// The top three positions take the medal sprites before the own-row check; other positions
		// use the user or other number sprite.
		if (data.position == 1) {
			rankBg.sprite = ChatManager.instance.firstBg;
		} else if (data.position == 2) {
			rankBg.sprite = ChatManager.instance.secondBg;
		} else if (data.position == 3) {
			rankBg.sprite = ChatManager.instance.thirdBg;
		} else if (data.userID == User.id) {
			rankBg.sprite = ChatManager.instance.numberXUser;
		} else {
			rankBg.sprite = ChatManager.instance.numberXOther;
		}

		if (data.userID == User.id) {
			cellBg.sprite = ChatManager.instance.userCellBg;
		} else {
			cellBg.sprite = ChatManager.instance.otherCellBg;
		}
	}

	protected void SetPrizeLabels() 
	{
		// Zero or negative prizes hide the holder, so only rewarded rows show a coin amount.
		if (data.coinsPrize > 0) {
			prizeHolder.SetActive(true);
			prizeText.text = data.coinsPrize.ToString();
		} else {
			prizeHolder.SetActive(false);
		}
	}
}

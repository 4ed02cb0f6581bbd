/*
 * Fills one member row of the reward box popup with name, localized rank, goals and position. It
 * then picks the row backgrounds from sprites held by ChatManager.instance.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class ClanBoxPopUpElement : MonoBehaviour {
	private ClanBoxMemberData data;

	public Text userName;
	public Text rank;
	public Text position;
	public Text goals;

	public Image cellBg;
	public Image rankBg;

	public void Init(ClanBoxMemberData data) {
		this.data = data;

		if (data.isCaptain) {
			rank.text = I18NDictionary.Get("club","captain","Capitán");
		}
		else {
			rank.text = I18NDictionary.Get("club","member","Miembro");
		}

		this.userName.text = data.userName;
		this.goals.text = data.goals.ToString();
		this.position.text = this.data.position.ToString();

		SetBackgroundImages();
	}

	protected void SetBackgroundImages()
	{
		// Positions 1 to 3 get their medal sprite even for the current user. E.g. the user at
		// position 2 gets secondBg here and userCellBg below, and at position 5 gets numberXUser.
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
}

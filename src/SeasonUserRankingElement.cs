/*
 * Fills one leaderboard row from its data. The row is highlighted when it belongs to the current
 * user, and the first three positions get special backgrounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeasonUserRankingElement : MonoBehaviour {
	public SeasonUserRankingData data;
	public Text userName;
	public Text userStars;
	public Text userClub;
	public Text userPosition;
	public Image bgCell;
	public Image rankBg;

	public void Init(SeasonUserRankingData d) {
		data = d;
		userName.text = d.userName;
		userStars.text = d.stars.ToString();
		userPosition.text = d.position.ToString();
		// A row is the user's own when its id equals User.id.
		if (d.id == User.id) {
			bgCell.sprite = SeasonUserRankingManager.instance.userCellImage;
		}
		SetBackgroundImages();
	}
	protected void SetBackgroundImages() {
		// Positions 1 to 3 each get their own background sprite, and every other position keeps
		// the prefab's sprite.
		if (data.position == 1) {
			rankBg.sprite = SeasonUserRankingManager.instance.firstBg;
		}
		else if (data.position == 2) {
			rankBg.sprite = SeasonUserRankingManager.instance.secondBg;
		}
		else if (data.position == 3) {
			rankBg.sprite = SeasonUserRankingManager.instance.thirdBg;
		}
	}
}

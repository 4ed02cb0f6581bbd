/*
 * Shows one season rank row, with its name, required stars, rank icon and reward box, and opens
 * that box's details through the shared SeasonRankManager instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeasonRankElement : MonoBehaviour {

	public SeasonRankData data;
	public Text rankName;
	public Text rankStars;
	public Image rankImage;
	public Image boxImage;
	public Image bgCell;

	public void Init(SeasonRankData d) {
		data = d;
		rankName.text = d.rankName;
		rankStars.text = d.stars.ToString();
		// The row gets the highlighted background only when its rank id equals the manager's
		// yourRank at the moment Init runs.
		if (d.rankNumber == SeasonRankManager.instance.yourRank) {
			bgCell.sprite = SeasonRankManager.instance.userCellImage;
		}
		rankImage.sprite = SeasonRankManager.instance.GetSpriteByRank(d.rankNumber);
		boxImage.sprite = CardImageHelper.GetBox(d.box_data.type);
	}
	public void OpenBoxPopUp() {
		// Passes the row's current box sprite, so the popup shows the same image as the list.
		SeasonRankManager.instance.LoadPopUpBox(data.box_data,boxImage.sprite,data.rankNumber);
	}
}

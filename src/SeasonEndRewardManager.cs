/*
 * Shows the end-of-season popup from JSON and keeps the season id for claiming its box later. Init
 * fills the rank, stars, user and club names, and the rank and box images. It then shows the popup
 * and reports rank and ranking position through GoogleAnalyticsPRINOTRA. OpenReward passes
 * idSeason to BoxServices.OpenSeasonBox, so Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class SeasonEndRewardManager : MonoBehaviour
{
    public Text userName,clubName,rankName,starsAmountText;
    public Image rewardImage,rankImage;

    public GameObject bg, holder;

    public static SeasonEndRewardManager instance;

    public int myRank;
    public int idSeason;
    public BoxType rewardBoxType;
    int rankingPosition;

    void Awake()
    {
        instance = this;
    }

    public void Init(JSONNode dataRaw)
    {
        if (dataRaw == null)
        {
            return;
        }

        // int.Parse throws on a missing or non-numeric level, id_season or id_box, before anything
        // is shown.
        this.myRank = int.Parse(dataRaw["level"].Value);
        this.idSeason = int.Parse(dataRaw["id_season"].Value);
        rankName.text = dataRaw["rank_name"].Value;
        starsAmountText.text = dataRaw["stars"].Value;
        rewardBoxType = ((BoxType)int.Parse(dataRaw["id_box"].Value));
        // TryParse is used here instead: a bad or missing position leaves rankingPosition at 0.
        int.TryParse(dataRaw["ranking_position"].Value, out rankingPosition);
       
        userName.text = User.name;

        if (ClubConnectionManager.clanData != null)
        {
            clubName.text = ClubConnectionManager.clanData.name;
        }
        else {
            // Without clan data, the club name is empty.
            clubName.text = string.Empty;
        }

        rankImage.sprite = SeasonRankManager.instance.GetSpriteByRank(myRank);

        SetRewardImage();

        holder.SetActive(true);
        bg.SetActive(true);

        GoogleAnalyticsPRINOTRA.SeasonRank(myRank);
        GoogleAnalyticsPRINOTRA.SeasonRankingPosition(rankingPosition);
    }

    protected void SetRewardImage()
    {
        rewardImage.sprite = CardImageHelper.GetBox(rewardBoxType);
    }

    public void OpenReward()
    {
        BoxServices _BoxServices = GameObject.FindObjectOfType<BoxServices>();
        _BoxServices.OpenSeasonBox(idSeason);
    }

    public void Close()
    {
        holder.SetActive(false);
        bg.SetActive(false);
    }
}

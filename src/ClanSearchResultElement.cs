/*
 * Shows one club search result, with a join button only when the data allows joining. It fetches
 * the club image asynchronously through RemoteImageRepository, with SetImage as the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClanSearchResultElement : MonoBehaviour {

	ClanSearchResultData data;

	public TextMeshProUGUI clanName;
	public TextMeshProUGUI memeberCount;
	public TextMeshProUGUI stars;
	public Button joinButton;

	public Image img;

	public void Init(ClanSearchResultData data){
        img.gameObject.SetActive(false);

		this.data = data;

        joinButton.gameObject.SetActive(data.canJoin);

		this.clanName.text = data.clanName;
		this.memeberCount.text = data.numMembers.ToString();
		this.stars.text = data.stars.ToString();
        if (!string.IsNullOrEmpty(data.imageUrl))
        {
            
            RemoteImageRepository.GetRemoteImage(data.imageUrl, SetImage);
        }
        else
        {
            img.gameObject.SetActive(false);
        }
        	
	}

	public void JoinButton(){
		ClubServices serv = FindObjectOfType<ClubServices>();
		if(serv!=null){
			serv.JoinClub(data.clubID);
		}
	}

    public void SetImage(Sprite sp)
    {
        // The callback can arrive after the row was destroyed, for example by ClearList; Unity's
        // overloaded null check catches that, and hidden rows are skipped as well.
        if(this == null || gameObject == null || !this.gameObject.GetActive())
        {
            return;
        }
        if (sp != null)
        {
            img.sprite = sp;
            img.gameObject.SetActive(true);
        }
        else
        {
            img.gameObject.SetActive(false);
        }
    }

}

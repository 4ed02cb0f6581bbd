/*
 * Lists the clubs returned by a server search. Search and RefreshClanList send queries through
 * ClubServices. Init takes a JSON array, throws away the old rows and data, and creates one prefab
 * element under membersHolder for each parsed club. On enable, it sends an empty query again when
 * club membership changed since the last refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

public class ClanSearchManager : MonoBehaviour {

	public TMP_InputField searchImputField;
	public Button clearButton;
	public Button searchButton;
	public GameObject membersHolder;
	public GameObject elementPrefab;

	public List<ClanSearchResultElement> elementList = new List<ClanSearchResultElement>();
	List<ClanSearchResultData> clansData = new List<ClanSearchResultData>(); //se guarda lo que viene del server para crear listas

	private ClubServices serv;

	private bool hadClan;

	void OnEnable()
	{
		serv = FindObjectOfType<ClubServices>();

        if ( elementList.Count == 0)
        {
            searchImputField.text = string.Empty;
        }
        // True when hadClan differs from the current state; since hadClan starts false, the first
        // enable while already in a club also triggers a refresh.
        if ((hadClan && !HaveClan())|| (!hadClan && HaveClan()))
        {
            RefreshClanList();
			hadClan = HaveClan();
        }

	}

	bool HaveClan()
	{
		return ClubConnectionManager.clanData != null;
	}

    public void Init(JSONNode rawData){
        ClearList();
        ParseClans(rawData);
		foreach(ClanSearchResultData csrd in clansData){
			CreateElement(csrd);
		}
	}

	void ClearList(){
		ClanSearchResultElement e=null;
        if (elementList == null || clansData==null)
        {
            return;
        }
		// Takes each element out of the list before destroying it, so the loop ends even though
		// Destroy only takes effect later in the frame.
		while(elementList.Count>0){
            e = elementList[0];
			elementList.Remove(elementList[0]);
			Destroy(e.gameObject);
		}
		clansData.Clear();
	}

	void CreateElement(ClanSearchResultData data){

		GameObject go = Instantiate(elementPrefab, Vector3.zero, Quaternion.identity, membersHolder.transform);
		go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		go.gameObject.GetComponent<ClanSearchResultElement>().Init(data);
		elementList.Add(go.gameObject.GetComponent<ClanSearchResultElement>());

	}

	void ParseClans(JSONNode rawData){
		for(int i=0;i<rawData.Count;i++){
			clansData.Add(new ClanSearchResultData(rawData[i]));
		}
	}

	public void ClosePopUp()
    {
        ClearList();
        gameObject.SetActive(false);
    }

	public void Search(){
		serv.SearchClub(searchImputField.text);
	}

	public void ClearSearchText(){
		searchImputField.text = string.Empty;
	}

	public void RefreshClanList()
    {
        if (SectionManager.currentSection is ChatSection)
        {
            ClearList();
            // Sends an empty query for the default list, and only while the chat section is
            // current.
            serv.SearchClub(string.Empty);
        }
                
	}
}

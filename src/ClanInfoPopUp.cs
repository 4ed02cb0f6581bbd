/*
 * Shows a club's details and member list from JSON. Init rebuilds the member rows and records in
 * the static isCaptain whether the current user owns the club. It then fills in name, description,
 * points, weekly donations, required stars and whether the club is open or closed. Leaving goes
 * through a confirm overlay, whose accept action asks ClubServices to leave the club held in
 * ClubConnectionManager.clanData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class ClanInfoPopUp : MonoBehaviour {

	public List<ClanInfoPopUpElement> elementList = new List<ClanInfoPopUpElement>();
	private List<ClanMemberData> membersData = new List<ClanMemberData>();

	public Text clanName;
	public Text clubDescription;
	public Text clubPoints;
	public Text clubType;
	public Text donationsWeek;
	public Text neededStars;

	public GameObject membersHolder;
	public GameObject elementPrefab;

    /// <summary>
    /// Static, so the value is shared by all instances and stays after the popup closes; each Init
    /// overwrites it.
    /// </summary>
    public static bool isCaptain = false;

    public void Init(JSONNode rawData) {
		ClearList();
		ParseMembers(rawData["members"]);

		foreach (ClanMemberData data in this.membersData) {
			CreateElement(data);
		}

        int ownerId = 0;
        // TryParse leaves ownerId at 0 when id_owner is missing or not a number.
        int.TryParse(rawData["id_owner"].Value, out ownerId);
        ClanInfoPopUp.isCaptain = User.id == ownerId;

		clanName.text = rawData["nombre"].Value;
		clubDescription.text = rawData["desc"].Value;
		clubPoints.text = rawData["club_points"].Value;
		donationsWeek.text = rawData["donations_week"].Value;
		neededStars.text = rawData["needed_stars"].Value;

		bool isOpen = false;
		// bool.TryParse accepts only "true" or "false" text, ignoring case; any other value counts
		// as closed.
		bool.TryParse(rawData["isOpen"].Value, out isOpen);

		if (isOpen) {
			clubType.text = "Open";
		} else {
			clubType.text = "Closed";
		}
	}

	private void ClearList()
	{
		ClanInfoPopUpElement element = null;
		while (elementList.Count > 0)
		{
			element = elementList[0];
			elementList.Remove(elementList[0]);

			Destroy(element.gameObject);
		}
		membersData.Clear();
	}

	private void CreateElement(ClanMemberData data)
	{
		GameObject element = Instantiate(elementPrefab, Vector3.zero, Quaternion.identity, membersHolder.transform);
		element.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		element.gameObject.GetComponent<ClanInfoPopUpElement> ().Init (data);
		elementList.Add(element.gameObject.GetComponent<ClanInfoPopUpElement>());
	}

	private void ParseMembers(JSONNode rawData)
	{
		for (int i = 0; i < rawData.Count; i++) {
			membersData.Add (new ClanMemberData (rawData [i]));
		}
	}

	public void ClosePopUp() {
		ClearList();
		gameObject.SetActive(false);
	}

	public void LeaveClubButton() {
		UIOverlayManager.CreateAcceptCancelOverlay(I18NDictionary.Get("club","leave_title","ABANDONAR CLUB"),I18NDictionary.Get("club","leave_message","¿Seguro que quieres abandonar el club?"),this.LeaveClub);
	}

	protected void LeaveClub() {
		ClubServices cs = FindObjectOfType<ClubServices>();
		if (cs != null) {
			// Uses the id from the connection manager's club data, not from the JSON shown in the
			// popup.
			cs.LeaveClub(ClubConnectionManager.clanData.id);
		}
	}
}

/*
 * Builds and manages the goalkeeper selection panel. Static Init stores the keeper list as JSON,
 * or a built-in list of five when given null, and must run before BuildKeepers reads it. Opening
 * the panel reads the saved choice from PlayerPrefs and instantiates one KeeperGridItem per entry.
 * Choosing a tile saves the id to User.keeper and PlayerPrefs and redraws every tile. Closing
 * destroys all tiles, so each open builds them anew.
 */
using UnityEngine;
using SimpleJSON;
using TMPro;

public class KeeperSelectorManager : MonoBehaviour {

	public Transform gridHolder;
	public GameObject keeperPrefab;
	public GameObject panelHolder;

	private int selectedId;

	private static JSONNode rawData;
	public TextMeshProUGUI keeperValue;

	public void OpenSelector()
	{
		// The selector cannot be opened while the lineup tutorial runs.
		if (LineupTutorialManager.isTutorialInProgress) 
		{
			return;
		}
		panelHolder.SetActive (true);
		selectedId = GetSelectedKeeper ();
		BuildKeepers ();
		keeperValue.text = User.keeper.defense.ToString ();
	}

	public void Close()
	{
		ClearPrevious ();
		panelHolder.SetActive (false);
	}

	public static void Init(JSONNode data)
	{
		if (data == null) {
			data = JSONNode.Parse ("[\n" +
					"    {\n" +
					"      \"id\":1,\n" +
					"      \"name\":\"De Gea\"\n" +
					"    },{\n" +
					"      \"id\":2,\n" +
					"      \"name\":\"Neuer\"\n" +
					"    },{\n" +
					"      \"id\":3,\n" +
					"      \"name\":\"Bravo\"\n" +
					"    },{\n" +
					"      \"id\":4,\n" +
					"      \"name\":\"Buffon\"\n" +
					"    },{\n" +
					"      \"id\":5,\n" +
					"      \"name\":\"Courtois\"\n" +
					"    }\n" +
					"  ]");
		}

		rawData = data;
	}

	public void BuildKeepers ()
	{
		int id = 0;
		for (int i = 0; i < rawData.Count; i++) 
		{
			// ids are read as strings and parsed, so a non-numeric id throws a FormatException.
			id = int.Parse((string)rawData [i] ["id"]);
			InstantiateKeeper (id, rawData [i] ["name"], id == selectedId);
		}
	}

	public void InstantiateKeeper(int id, string name, bool isSelected)
	{
		GameObject keeperInstane = Instantiate (keeperPrefab, gridHolder);
		keeperInstane.transform.localScale = Vector3.one;
		keeperInstane.transform.localPosition = Vector3.zero;
		keeperInstane.GetComponent<KeeperGridItem> ().Init (id, name, isSelected);
	}

	public static void SetSelectedKeeper(int id)
	{
		User.keeper.id = id;
		PlayerPrefs.SetInt ("keeper_selected", id);
	}

	public static int GetSelectedKeeper()
	{
		// A missing key reads as 0, so the first read stores and returns 1. A stored -1 from the
		// default UpdateKeepersInterface argument is also reset to 1.
		if (PlayerPrefs.GetInt ("keeper_selected") <= 0) 
		{
			PlayerPrefs.SetInt ("keeper_selected", 1);
		}
		return PlayerPrefs.GetInt ("keeper_selected");
	}

	/// <summary>
	/// With the default -1, -1 is saved and no tile matches, so every tile is shown as unselected.
	/// </summary>
	public void UpdateKeepersInterface(int id = -1)
	{
		SetSelectedKeeper (id);
		KeeperGridItem[] keepers = gridHolder.GetComponentsInChildren<KeeperGridItem> ();
		foreach (KeeperGridItem item in keepers) 
		{
			item.selected = item.id == id;
			item.UpdateInterface ();
		}
	}

	protected void ClearPrevious()
	{
		KeeperGridItem[] keepers = gridHolder.GetComponentsInChildren<KeeperGridItem> ();
		foreach (KeeperGridItem item in keepers)
		{
			// Destroy takes effect at the end of the frame, so the tiles are still children until
			// then.
			Destroy (item.gameObject);
		}
	}


}

/*
 * One selectable goalkeeper tile in the keeper grid, showing the face sprite, a name and a
 * selected or unselected look. Selecting a tile asks KeeperSelectorManager to save the choice and
 * redraw every tile, then raises KeeperUpdated.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeeperGridItem : MonoBehaviour {

	public Image face;
	public Image selectedImageBg;
	public Image selectedTextBg;
	public TextMeshProUGUI keeperName;
	public TextMeshProUGUI keeperSelectedName;

	public Sprite selectedSprite;
	public Sprite unSelectedSprite;

	public int id;
	private string nameKeeper;
	public bool selected;

	public void Init(int id, string name, bool selected)
	{
		this.id = id;
		nameKeeper = name;
		this.selected = selected;
		UpdateInterface ();
	}

	public void UpdateInterface()
	{
		face.sprite = CardImageHelper.GetKeeperSprite (id);
		Sprite newSprite = null;
		if (selected) 
		{
			newSprite = selectedSprite;
		} 
		else 
		{
			newSprite = unSelectedSprite;
		}
		selectedImageBg.sprite = newSprite;
		// Two name labels are switched so that exactly one is visible: the selected one on its
		// highlighted background, or the plain one.
		selectedTextBg.enabled = selected;
		keeperName.enabled = !selected;
		keeperSelectedName.enabled = selected;
		keeperName.text = nameKeeper;
		keeperSelectedName.text = nameKeeper;
	}

	public void SetSelected(bool selected)
	{
		this.selected = selected;
		// UpdateKeepersInterface sets selected again for every tile by comparing ids, so it
		// overrides the value set just above.
		FindObjectOfType<KeeperSelectorManager> ().UpdateKeepersInterface (id);

		EventManager.KeeperUpdatedEvent ();
	}



}

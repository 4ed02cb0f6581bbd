/*
 * Builds the stadium backdrop by instantiating the Resources prefab "StadiumPrefabs/Game/Stadium_"
 * plus a division number, for example Stadium_3, under this object.
 */
using UnityEngine;

public class StadiumBackgroundManager : MonoBehaviour {
	
	void Start () 
	{
		// Clears existing children first; in the "ReplayPlayer" scene, Start loads no stadium.
		foreach (Transform child in transform){
			Destroy(child.gameObject);
		}

		// Colocar el Prefab del Estadio
		if(SceneManagerHelper.ActiveSceneName != "ReplayPlayer")
		    LoadStadiumPrefab();
	}

	// Load the Stadium Prefab
	void LoadStadiumPrefab()
	{
        GameObject aux = Resources.Load<GameObject>("StadiumPrefabs/Game/Stadium_" + User.userDivision);

		if(aux!=null)
		{
			GameObject estadio = GameObject.Instantiate(aux,transform,true) as GameObject;
			// Local scale and position are reset so that the stadium sits at this object's origin
			// at unit scale, whatever the prefab's own transform.
			estadio.transform.localScale = Vector3.one;
			estadio.transform.localPosition = Vector3.zero;
		}else
			Debug.Log ("Error al cargar el Prefab");

	}

	public void LoadStadium(int division)
	{
		// Unlike Start, this adds the stadium without clearing existing children.
		GameObject aux = Resources.Load<GameObject>("StadiumPrefabs/Game/Stadium_" + division);

		if(aux!=null)
		{
			GameObject estadio = GameObject.Instantiate(aux,transform,true) as GameObject;
			estadio.transform.localScale = Vector3.one;
			estadio.transform.localPosition = Vector3.zero;
		}else
			Debug.Log ("Error al cargar el Prefab");
	}
}

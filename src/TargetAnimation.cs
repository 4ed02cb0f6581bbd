/*
 * Places and rotates a UI marker by projecting screen points into world space at the parent canvas
 * plane distance.
 */
using UnityEngine;

public class TargetAnimation : MonoBehaviour {
	
	public void SetHeadPosition (Vector3 end)
	{
		// Placement follows the current pointer position.
		Vector3 newPosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,GetComponentInParent<Canvas>().planeDistance));
		GetComponent<RectTransform> ().position = newPosition;
	}
	
	public void SetHeadRotation(Vector3 ini, Vector3 end)
	{
		Vector3 newPositionIni = Camera.main.ScreenToWorldPoint(new Vector3(ini.x, ini.y,GetComponentInParent<Canvas>().planeDistance));
		Vector3 newPositionEnd = Camera.main.ScreenToWorldPoint(new Vector3(end.x, end.y,GetComponentInParent<Canvas>().planeDistance));
		GetComponent<RectTransform> ().transform.up = newPositionEnd - newPositionIni;
	}
}

/*
 * Sets the camera's z to iphoneZ when width/height is at least 1.51 (1.66 minus 0.15), and to
 * ipadZ otherwise; isIpad applies the same test.
 */
using UnityEngine;

public class CameraRatio : MonoBehaviour 
{
	private const float ratio_nexus = 1.66f;
	private const float ratio_margin = 0.15f;
	private const float ratio_iPad = 1.33f;

	public float iphoneZ;
	public float ipadZ;

	void Start ()
	{
		float aspectratio = 0f;

		aspectratio = ((float)Screen.currentResolution.width) / ((float)Screen.currentResolution.height);

		// A 16:9 screen gives 1.78 and takes iphoneZ; a 4:3 screen gives 1.33 and takes ipadZ.
		if(aspectratio >= ratio_nexus - ratio_margin)
		{
			transform.position = new Vector3(transform.position.x,transform.position.y,iphoneZ);
		}else{	
			transform.position = new Vector3(transform.position.x,transform.position.y,ipadZ);
		}
	}

	public static bool isIpad()
	{
		float aspectratio = 0f;
		
		aspectratio = ((float)Screen.currentResolution.width) / ((float)Screen.currentResolution.height);
		
		if(aspectratio >= ratio_nexus - ratio_margin) return false;
		else return true;
	}

}

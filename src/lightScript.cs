using UnityEngine;

public class lightScript : MonoBehaviour {

	private bool Impact;
	public float Sqr;

	// Use this for initialization
	void Start () {

		Impact = true;
		gameObject.GetComponent<Light> ().intensity = 7f;
		// Squared intensity with its sign kept: 7 gives 49.
		Sqr = gameObject.GetComponent<Light> ().intensity * gameObject.GetComponent<Light> ().intensity *((gameObject.GetComponent<Light> ().intensity < 0) ? -1 : 1);
	}
	
	// Update is called once per frame
	void Update () {

		if (Impact) {
			
			// Scaled by deltaTime, so at 60 fps each frame subtracts 60*49*0.0001 = 0.294.
			gameObject.GetComponent<Light> ().intensity -= ((60f * 60f * Time.deltaTime) * Sqr)*0.0001f;
			if (gameObject.GetComponent<Light> ().intensity <= 0f) {
				// Removes the whole object once the light reaches zero.
				Destroy (gameObject);	
			}
		}
	
	}


}

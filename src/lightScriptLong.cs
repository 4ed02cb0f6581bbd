using UnityEngine;

public class lightScriptLong : MonoBehaviour {

	private bool Impact;
	public float Sqr;

	// Use this for initialization
	void Start () {

		Impact = true;
		gameObject.GetComponent<Light> ().intensity = 5f;
		// Squared intensity with its sign kept: 5 gives 25.
		Sqr = gameObject.GetComponent<Light> ().intensity * gameObject.GetComponent<Light> ().intensity *((gameObject.GetComponent<Light> ().intensity < 0) ? -1 : 1);
	}

	// Update is called once per frame
	void Update () {

		if (Impact) {

			// Scaled by deltaTime, so at 60 fps each frame subtracts 60*25*0.00005 = 0.075 (4.5 per second).
			gameObject.GetComponent<Light> ().intensity -= ((60f * 60f * Time.deltaTime) * Sqr)*0.00005f;
			if (gameObject.GetComponent<Light> ().intensity <= 0f) {
				// Removes the whole object once the light reaches zero.
				Destroy (gameObject);	
			}
		}

	}


}

/*
 * Shakes the assigned camera by jittering its local x and y every frame, then puts it back where
 * it started. Shake sets strength and length from a rarity level and starts ShakeRoutine, which
 * waits 0.15 seconds before it moves the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour {

    public Camera c;

	public float duration = 0.5f;
	public float magnitude = 0.1f;

    public void Shake(int rarity) {
        // Any rarity other than 1 to 4 keeps the magnitude and duration left by the previous call
        // or set in the Inspector.
        switch (rarity) {
            case 1:
                magnitude = 0.2f;
                duration = 0.3f;
                break;
            case 2:
                magnitude = 0.4f;
                duration = 0.5f;
                break;
            case 3:
                magnitude = 1.0f;
                duration = 0.5f;
                break;
            case 4:
                magnitude = 2.0f;
                duration = 0.6f;
                break;
        }
        StartCoroutine(ShakeRoutine());
    }
     
    private IEnumerator ShakeRoutine() {

        yield return new WaitForSeconds (0.15f);

		float elapsed = 0.0f;

		// The position is captured after the delay, and the final step restores it.
		Vector3 originalCamPos = c.transform.localPosition;

        while (elapsed < duration) {
            
			elapsed += Time.deltaTime;          

            float percentComplete = elapsed / duration;         
            // The damper stays at 1 until 75% of the duration, then falls to 0 in a straight line;
            // at 87.5% it is 1 - (3.5 - 3) = 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

			// x and y replace the original position instead of being added to it, so the camera
			// jitters around the local origin.
			c.transform.localPosition = new Vector3(x, y, originalCamPos.z);

            yield return null;
        }

		c.transform.localPosition = originalCamPos;
    }
 
}

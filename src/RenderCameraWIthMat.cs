/*
 * Runs the camera image through a material every frame, but only for users whose division is 2.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderCameraWIthMat : MonoBehaviour
{
    public Material mat;

	void Awake () {
		// A disabled component gets no OnRenderImage calls, so the image passes through unchanged.
		if(User.userDivision!=2) this.enabled = false;
	}

	void OnRenderImage (RenderTexture src, RenderTexture dst) {
		Graphics.Blit (src, dst, mat);
	}
}

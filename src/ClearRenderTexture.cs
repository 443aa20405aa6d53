/*
 * Detaches the main camera's target texture so the camera renders to the screen again.
 */
using UnityEngine;

public class ClearRenderTexture : MonoBehaviour {
	public void ClearMainCameraRenderTexture()
	{
		Camera.main.targetTexture = null;
	}
}

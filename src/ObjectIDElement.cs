/*
 * Renders an object-ID pass into its own frame buffer through a hidden clone of the capture
 * camera, which draws objects with a replacement shader chosen by their RenderType tag.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using prinevia.FrameCapture.fcAPI;
using prinevia.runtime.Elements;

[Serializable]
public class ObjectIDElement : BaseRenderElement
{
	private Camera _cam = null;
	private Shader _shader = null;
	public ObjectIDElement()
	{
		Name = "ObjectID";
	}

	public override void Setup(Camera cam)
	{
		ElementFrameBuffer = CreateFrameBuffer(RenderTextureFormat.ARGB32, 0, cam);

		_shader = Shader.Find("prinevia/ObjectIdPass");
		// HideAndDontSave keeps the clone out of the hierarchy and out of scene saves, so Cleanup
		// must destroy it explicitly.
		var clonedCameraGameObject = new GameObject("ClonedCamera") { hideFlags = HideFlags.HideAndDontSave };

		_cam = clonedCameraGameObject.AddComponent<Camera>();

		_cam.CopyFrom(cam);

		_cam.clearFlags = CameraClearFlags.SolidColor;
		_cam.targetDisplay = 1;
		_cam.targetTexture = ElementFrameBuffer;
		_cam.transform.rotation = cam.transform.rotation;
		_cam.transform.position = cam.transform.position;
		// Parenting to the source camera makes the clone follow it after setup.
		_cam.transform.parent = cam.transform;
		_cam.SetReplacementShader(_shader, "RenderType");

	}

	public override void Cleanup()
	{
        UnityEngine.Object.Destroy(_cam.gameObject);
	}
}

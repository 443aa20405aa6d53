using UnityEngine;

/// <summary>
/// Marks a camera whose offline render is taken from a VR rig; OfflineRenderController finds it.
/// </summary>
public class OfflineRenderVR : MonoBehaviour
{
}

/*
 * Each LateUpdate looks up the OfflineRender and OfflineRenderVR components on this object and
 * caches each one once it is found.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(prinevia.runtime.OfflineRender))]
public class OfflineRenderController : MonoBehaviour
{
    private prinevia.runtime.OfflineRender _offlineRender = null;
    private OfflineRenderVR _offlineRenderVR = null;

    void LateUpdate()
    {
        if (!_offlineRender)
            _offlineRender = GetComponent<prinevia.runtime.OfflineRender>();

        // OfflineRenderVR is not a required component, so this lookup can stay null and repeat
        // every frame.
        if (!_offlineRenderVR)
            _offlineRenderVR = GetComponent<OfflineRenderVR>();
    }
}

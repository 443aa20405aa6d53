using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using prinevia.FrameCapture.fcAPI;
using prinevia.runtime.Elements;

namespace prinevia.runtime
{
    /// <summary>
    /// Runs the render elements on its camera: sets them up when enabled, lets each take part in
    /// every frame, saves each frame's element buffers as layers of a new EXR image, and cleans
    /// them up when disabled.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class OfflineRender : MonoBehaviour
    {
        public List<BaseRenderElement> Elements = new List<BaseRenderElement>();

        /// <summary>
        /// The image of the last frame rendered
        /// </summary>
        public fcEXRContext LastFrame;

        private Camera _cam;

        void OnEnable()
        {
            _cam = GetComponent<Camera>();

            foreach (var element in Elements)
                element.Setup(_cam);
        }

        void OnPreRender()
        {
            foreach (var element in Elements)
                element.ElementPreRender(_cam);
        }

        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            foreach (var element in Elements)
                element.ElementRenderImage(src, dest);

            Graphics.Blit(src, dest);

            var ctx = new fcEXRContext();
            foreach (var element in Elements)
                element.Save(ctx).ToList();
            LastFrame = ctx;
        }

        void OnDisable()
        {
            foreach (var element in Elements)
                element.Cleanup();
        }
    }
}

/*
 * Captures an ambient occlusion pass from whichever supported AO effect is active on the camera
 * and writes it as an EXR part. Setup finds the effect by component name. For AmbientOcclusion it
 * keeps the component so ElementRenderImage can call it by reflection each frame. For the other
 * effects it queues a command-buffer blit of _AOTex into the element's frame buffer. Save then
 * writes that buffer, first expanding the red channel to gray when ScreenSpaceAmbientObscurance is
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using prinevia.FrameCapture.fcAPI;

namespace prinevia.runtime.Elements
{
    [Serializable]
    public class AORenderElement : BaseRenderElement
    {
        /// <summary>
        /// Becomes true only once Setup finds an active AO effect; until then Save returns nothing.
        /// </summary>
        private bool _enabled;
        private bool _obscurance;
        private bool _ao542;
        private bool _sao;

        private Component _ao = null;

        public AORenderElement()
        {
            Name = "AO";
        }

        /// <summary>
        /// Setup structure on offline render manager
        /// </summary>
        /// <param name="cam"></param>
        public override void Setup(Camera cam)
        {
            // An effect counts only if its named component exists and is active and enabled; a
            // missing component leaves the flag false.
            _obscurance = (cam.GetComponent("ScreenSpaceAmbientObscurance") != null) &&
                          ((MonoBehaviour) cam.GetComponent("ScreenSpaceAmbientObscurance")).isActiveAndEnabled;
            _ao542 = (cam.GetComponent("AmbientOcclusion") != null) &&
                     ((MonoBehaviour) cam.GetComponent("AmbientOcclusion")).isActiveAndEnabled;
            _sao = cam.GetComponent("ScreenSpaceAmbientOcclusion") &&
                   ((MonoBehaviour) cam.GetComponent("ScreenSpaceAmbientOcclusion")).isActiveAndEnabled;

            if (_ao542 || _obscurance || _sao)
                _enabled = true;
            else
            {
                Debug.LogWarning("AO is not setup on the camera, we can't access it.");
                return;
            }

            // This point is reached only with an active effect, so with no AO the frame buffer is
            // never created.
            ElementFrameBuffer = CreateFrameBuffer(RenderTextureFormat.ARGB32, 0, cam, true);

            if (_ao542)
                _ao = cam.GetComponent("AmbientOcclusion");
            else
            {
                // For the other effects, a command buffer before image effects takes a
                // camera-sized temporary RT under _AOTex (-1 means the camera's pixel size) and
                // copies it into the frame buffer.
                int texId = Shader.PropertyToID("_AOTex");

                var blitBuffer = CreateBufferForCamera(cam, CameraEvent.BeforeImageEffects);
                blitBuffer.GetTemporaryRT(texId, -1, -1);
                blitBuffer.Blit(texId, ElementFrameBuffer);
            }
        }

        /// <summary>
        /// Render image from base render element
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        public override void ElementRenderImage(RenderTexture src, RenderTexture dest)
        {
            if (_ao542)
            {
                // The AmbientOcclusion pass is a non-public instance method, so it is looked up by
                // reflection and skipped if not found.
                var renderMethod = _ao.GetType().GetMethod("ExecuteAOPass",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);

                if (renderMethod != null)
                {
                    var settData = _ao.GetType().GetField("settings").GetValue(_ao);
                    var debugField = settData.GetType().GetField("debug",
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public);
                    var data = debugField.GetValue(settData);
                    // The debug setting is forced on for the call, which writes from src into
                    // ElementFrameBuffer, and is then restored to its earlier value.
                    debugField.SetValue(settData, true);
                    renderMethod.Invoke(_ao, System.Reflection.BindingFlags.InvokeMethod, null,
                        new object[] {src, ElementFrameBuffer}, System.Globalization.CultureInfo.CurrentCulture);
                    debugField.SetValue(settData, data);
                }
            }

            base.ElementRenderImage(src, dest);
        }

        /// <summary>
        /// Save buffer to EXR part
        /// </summary>
        /// <param name="ctx"></param>
        public override IEnumerable<int> Save(fcEXRContext ctx)
        {
            if (!_enabled)
                return Enumerable.Empty<int>();

            // Without obscurance, the buffer is saved directly as four channels with flipping on.
            if (!_obscurance)
                return SaveSimple(ctx, ElementFrameBuffer, 4, Name, null, true);

            // ReadPixels reads from the active render texture, so the current one is saved here
            // and restored after the read.
            RenderTexture currentRT = RenderTexture.active;

            Texture2D texture =
                new Texture2D(ElementFrameBuffer.width, ElementFrameBuffer.height);

            var finalTexture = new Texture2D(ElementFrameBuffer.width, ElementFrameBuffer.height);

            RenderTexture.active = ElementFrameBuffer;
            texture.ReadPixels(
                new Rect(0, 0, ElementFrameBuffer.width, ElementFrameBuffer.height),
                0, 0);
            texture.Apply();
            var pixels = texture.GetPixels();
            for (int i = 0; i < pixels.Length; i++)
            {
                // Obscurance data sits in the red channel; copying it to RGB with opaque alpha
                // gives gray, so r=0.3 becomes (0.3, 0.3, 0.3, 1).
                pixels[i] = new Color(pixels[i].r, pixels[i].r, pixels[i].r, 1f);
            }

            finalTexture.SetPixels(pixels);

            RenderTexture.active = currentRT;

            var retval = SaveSimple(ctx, finalTexture, 4, Name, null, FlipY);

            // Both textures are temporaries created for this call and destroyed after saving.
            UnityEngine.Object.DestroyImmediate(texture);
            UnityEngine.Object.DestroyImmediate(finalTexture);
            return retval;
        }
    }
}

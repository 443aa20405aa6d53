/*
 * Tests for the offline render example. An OfflineRender component on the main camera holds render
 * elements, and each frame it saves their frame buffers as named layers of a new fcEXRContext.
 * StartRender resets the engine host, picks the AO effect through Program.RenderEffect and builds
 * the Render scene. The tests cover the ObjectID material and its clone camera, the AO paths for
 * each effect, the previous-frame matrices of the velocity pass, and what cleanup leaves behind.
 */
using System.Linq;
using Example;
using prinevia.FrameCapture.fcAPI;
using prinevia.runtime;
using prinevia.runtime.Elements;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RenderTests
    {
        /// <summary>The render example's scene with one AO effect (or "none").</summary>
        static Camera StartRender(string effect)
        {
            // Resetting first clears the earlier scene and the event log.
            EngineHost.Reset();
            // The effect is set before LoadScene so that the built scene uses it.
            Program.RenderEffect = effect;
            EngineHost.SceneBuilder = Scenes.Build;
            EngineHost.LoadScene("Render");
            return Camera.main;
        }

        /// <summary>
        /// Single throws unless there is exactly one element of the type.
        /// </summary>
        static T Element<T>(Camera cam) { return cam.GetComponent<OfflineRender>().Elements.OfType<T>().Single(); }

        static fcEXRContext.Layer Layer(Camera cam, string name)
        {
            // Gives null when no layer has the name, which the no-AO test relies on, and throws
            // when two layers share it.
            return cam.GetComponent<OfflineRender>().LastFrame.layers.SingleOrDefault(l => l.name == name);
        }

        [Fact]
        public void ObjectIdAddsTheIdMaterialWithItsColourAfterTheRenderersMaterials()
        {
            StartRender("none");
            EngineHost.Frame();
            Material[] materials = Object.FindObjectOfType<ObjectID>().GetComponent<Renderer>().materials;
            // The ID material comes after the renderer's own material and carries red in
            // _ID_Color.
            Assert.Equal(new[] { "Standard", "prinevia/IDShader" }, materials.Select(m => m.shader.name));
            Assert.Equal(new Color(1, 0, 0), materials[1].GetColor("_ID_Color"));
        }

        [Fact]
        public void EachFrameSavesEveryElementAsANamedLayerOfANewImage()
        {
            Camera cam = StartRender("AmbientOcclusion");
            EngineHost.Frame();
            fcEXRContext first = cam.GetComponent<OfflineRender>().LastFrame;
            Assert.Equal(new[] { "ObjectID", "AO", "Velocity" }, first.layers.Select(l => l.name));
            // Each layer is 8 by 6 RGBA, which is 8 * 6 * 4 = 192 floats.
            Assert.All(first.layers, l => Assert.Equal((8, 6, "RGBA", 8 * 6 * 4), (l.width, l.height, string.Join("", l.channels), l.pixels.Length)));
            EngineHost.Frame();
            // Every frame writes into a new context.
            Assert.NotSame(first, cam.GetComponent<OfflineRender>().LastFrame);
            // Index 2 is the blue channel of the first pixel, and it holds the background colour
            // that the clone clears to.
            Assert.Equal(cam.backgroundColor.b, Layer(cam, "ObjectID").pixels[2], 3);
        }

        [Fact]
        public void ObjectIdPassRendersThroughAHiddenCloneCameraGoneAfterCleanup()
        {
            Camera cam = StartRender("none");
            // Index 0 is the camera itself, and index 1 is the clone.
            Camera clone = cam.GetComponentsInChildren<Camera>()[1];
            Assert.Equal((HideFlags.HideAndDontSave, "prinevia/ObjectIdPass", "RenderType"), (clone.gameObject.hideFlags, clone.replacementShader.name, clone.replacementTag));
            // The clone renders straight into the ObjectID element's buffer.
            Assert.Same(Element<ObjectIDElement>(cam).ElementFrameBuffer, clone.targetTexture);
            Assert.Equal(CameraClearFlags.SolidColor, clone.clearFlags);
            cam.GetComponent<OfflineRender>().enabled = false;
            EngineHost.Frame();
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not see.
            Assert.True(clone == null);
        }

        [Fact]
        public void AmbientOcclusionPassRunsWithDebugOnForTheCallOnly()
        {
            Camera cam = StartRender("AmbientOcclusion");
            EngineHost.Frame();
            Assert.All(Layer(cam, "AO").pixels, p => Assert.Equal(1f, p));
            // Debug is off again after the frame, although the all-ones AO layer was made with it
            // on.
            Assert.False(cam.GetComponent<AmbientOcclusion>().settings.debug);
        }

        [Fact]
        public void ObscurancePathSavesTheRedChannelSpreadToGrey()
        {
            Camera cam = StartRender("ScreenSpaceAmbientObscurance");
            EngineHost.Frame();
            AORenderElement ao = Element<AORenderElement>(cam);
            var source = new Texture2D(8, 6);
            // Red rises with the pixel index, so the first value read depends on pixel order, and
            // the test reads it instead of fixing it.
            source.SetPixels(Enumerable.Range(0, 48).Select(i => new Color(i / 48f, 0.9f, 0.1f, 0.5f)).ToArray());
            Graphics.Blit(source, ao.ElementFrameBuffer);
            var ctx = new fcEXRContext();
            // ToList enumerates the sequence Save returns so that every step runs.
            ao.Save(ctx).ToList();
            float[] first = ctx.layers.Single().pixels.Take(4).ToArray();
            float red = first[0];
            // The red value is copied into G and B, and alpha is 1, whatever green, blue and alpha
            // the source had.
            Assert.Equal(new[] { red, red, red, 1f }, first);
        }

        [Fact]
        public void OcclusionPathBlitsItsTextureBeforeImageEffectsAndCleanupTakesTheBufferOff()
        {
            Camera cam = StartRender("ScreenSpaceAmbientOcclusion");
            AORenderElement ao = Element<AORenderElement>(cam);
            var source = new Texture2D(8, 6);
            source.SetPixels(Enumerable.Repeat(new Color(0.3f, 0.3f, 0.3f, 1), 48).ToArray());
            // The grey fill is written before the frame, and after the frame the AO layer is all
            // zeros.
            Graphics.Blit(source, ao.ElementFrameBuffer);
            EngineHost.Frame();
            Assert.All(Layer(cam, "AO").pixels, p => Assert.Equal(0f, p));
            RenderTexture buffer = ao.ElementFrameBuffer;
            cam.GetComponent<OfflineRender>().enabled = false;
            // With OfflineRender disabled, the buffer is no longer written over, so the 0.3
            // blitted here survives the frame.
            Graphics.Blit(source, buffer);
            EngineHost.Frame();
            // ReadPixels reads from the active render texture, so the buffer is made active first.
            RenderTexture.active = buffer;
            var read = new Texture2D(8, 6);
            read.ReadPixels(new Rect(0, 0, 8, 6), 0, 0);
            Assert.Equal(0.3f, read.GetPixels()[0].r);
        }

        [Fact]
        public void WithNoAoEffectTheElementWarnsAndSavesNothing()
        {
            Camera cam = StartRender("none");
            // With no AO component the warning is logged when the scene is built, and no AO layer
            // is ever saved.
            Assert.Contains("warning: AO is not setup on the camera, we can't access it.", EngineHost.Events);
            EngineHost.Frame();
            Assert.Null(Layer(cam, "AO"));
        }

        [Fact]
        public void VelocityPassSetsThePreviousMatricesOneFrameBehind()
        {
            Camera cam = StartRender("none");
            EngineHost.Frame();
            Matrix4x4 view1 = cam.worldToCameraMatrix, viewProj1 = cam.projectionMatrix * cam.worldToCameraMatrix;
            // After the first frame _PrevView is still the all-zero default matrix.
            Assert.Equal(new Matrix4x4().ToString(), Shader.GetGlobalMatrix("_PrevView").ToString());
            cam.transform.position += new Vector3(1, 0, 0);
            EngineHost.Frame();
            Assert.Equal(view1.ToString(), Shader.GetGlobalMatrix("_PrevView").ToString());
            Assert.Equal(viewProj1.ToString(), Shader.GetGlobalMatrix("_PrevViewProj").ToString());
            Assert.Equal(viewProj1.inverse.ToString(), Shader.GetGlobalMatrix("_PrevInvViewProj").ToString());
            // The projection does not change, so _PrevProj equals the current projection, while
            // _InvViewProj comes from the current frame.
            Assert.Equal(cam.projectionMatrix.ToString(), Shader.GetGlobalMatrix("_PrevProj").ToString());
            Assert.Equal((cam.projectionMatrix * cam.worldToCameraMatrix).inverse.ToString(), Shader.GetGlobalMatrix("_InvViewProj").ToString());
        }

        [Fact]
        public void ClearRenderTextureLeavesTheMainCameraWithNoTarget()
        {
            Camera cam = StartRender("none");
            Object.FindObjectOfType<ClearRenderTexture>().ClearMainCameraRenderTexture();
            Assert.Null(cam.targetTexture);
        }
    }
}

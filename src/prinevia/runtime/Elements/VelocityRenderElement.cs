/*
 * Renders a velocity pass by blitting scene depth into its frame buffer through a hidden velocity
 * shader before opaque image effects. Before each render, it also publishes the current inverse
 * view-projection and the previous camera matrices as shader globals.
 */
using UnityEngine;
using UnityEngine.Rendering;
using prinevia.FrameCapture.fcAPI;

namespace prinevia.runtime.Elements
{
    public class VelocityRenderElement : BaseRenderElement
    {
        Matrix4x4 m_inv_viewproj;
        Matrix4x4 m_prev_inv_viewproj;
        Matrix4x4 m_prev_proj;
        Matrix4x4 m_prev_view;
        Matrix4x4 m_prev_viewproj;
        Matrix4x4 m_proj;
        Matrix4x4 m_view;
        Matrix4x4 m_viewproj;

        public VelocityRenderElement(): base()
        {
            Name = "Velocity";
        }

        /// <summary>
        /// Setup startup structure
        /// </summary>
        /// <param name="cam"></param>
        public override void Setup(Camera cam)
        {
            ElementFrameBuffer = CreateFrameBuffer(RenderTextureFormat.ARGB32, 0, cam);
			var blitBuffer = CreateBufferForCamera(cam, CameraEvent.BeforeImageEffectsOpaque);
			var shader = Shader.Find(@"Hidden/prinevia/VelocityPass");
			blitBuffer.Blit(BuiltinRenderTextureType.Depth, ElementFrameBuffer, new Material(shader));
        }

        public override void ElementPreRender(Camera cam)
        {
            UpdatePrevMatrices(cam);
        }

        void UpdatePrevMatrices(Camera cam)
        {
            // The current matrices become the previous ones before being recomputed, so after
            // frame N's call the previous values are frame N−1's; on the first call they still
            // hold their defaults.
            m_prev_view = m_view;
            m_prev_proj = m_proj;

            m_view = cam.worldToCameraMatrix;
            // Passing false prepares the projection for rendering to the screen rather than to a
            // render texture, in the GPU's own clip-space conventions.
            m_proj = GL.GetGPUProjectionMatrix(cam.projectionMatrix, false);

            m_prev_viewproj = m_viewproj;
            m_prev_inv_viewproj = m_inv_viewproj;
            m_viewproj = m_proj * m_view;
            m_inv_viewproj = m_viewproj.inverse;

            // Send previous camera's matrices to shader
            Shader.SetGlobalMatrix("_InvViewProj", m_inv_viewproj);
            Shader.SetGlobalMatrix("_PrevView", m_prev_view);
            Shader.SetGlobalMatrix("_PrevProj", m_prev_proj);
            Shader.SetGlobalMatrix("_PrevViewProj", m_prev_viewproj);
            Shader.SetGlobalMatrix("_PrevInvViewProj", m_prev_inv_viewproj);
        }
    }
}

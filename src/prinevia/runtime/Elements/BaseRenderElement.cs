using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using prinevia.FrameCapture.fcAPI;

namespace prinevia.runtime.Elements
{
    /// <summary>
    /// One extra render pass of a camera. OfflineRender sets it up, runs it every frame and saves
    /// its frame buffer as a layer of the frame's EXR image.
    /// </summary>
    [Serializable]
    public class BaseRenderElement
    {
        private static readonly string[] DefaultChannels = { "R", "G", "B", "A" };

        private readonly List<KeyValuePair<CameraEvent, CommandBuffer>> _buffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();
        private Camera _bufferCamera = null;

        /// <summary>
        /// Layer name in the EXR image
        /// </summary>
        public string Name;

        public RenderTexture ElementFrameBuffer;

        /// <summary>
        /// True if the buffer is saved bottom row first
        /// </summary>
        public bool FlipY;

        /// <summary>
        /// A buffer of the camera's pixel size.
        /// </summary>
        protected RenderTexture CreateFrameBuffer(RenderTextureFormat format, int depth, Camera cam, bool flipY = false)
        {
            FlipY = flipY;
            return new RenderTexture(cam.pixelWidth, cam.pixelHeight, depth, format);
        }

        /// <summary>
        /// A command buffer that the camera runs at the given event, until Cleanup takes it off.
        /// </summary>
        protected CommandBuffer CreateBufferForCamera(Camera cam, CameraEvent cameraEvent)
        {
            var buffer = new CommandBuffer { name = Name };
            cam.AddCommandBuffer(cameraEvent, buffer);
            _bufferCamera = cam;
            _buffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(cameraEvent, buffer));
            return buffer;
        }

        public virtual void Setup(Camera cam)
        {
        }

        public virtual void ElementPreRender(Camera cam)
        {
        }

        public virtual void ElementRenderImage(RenderTexture src, RenderTexture dest)
        {
        }

        /// <summary>
        /// Save buffer to EXR part
        /// </summary>
        public virtual IEnumerable<int> Save(fcEXRContext ctx)
        {
            if (ElementFrameBuffer == null)
                return Enumerable.Empty<int>();

            return SaveSimple(ctx, ElementFrameBuffer, 4, Name, null, FlipY);
        }

        public virtual void Cleanup()
        {
            foreach (var buffer in _buffers)
                _bufferCamera.RemoveCommandBuffer(buffer.Key, buffer.Value);
            _buffers.Clear();

            if (ElementFrameBuffer != null)
                ElementFrameBuffer.Release();
            ElementFrameBuffer = null;
        }

        /// <summary>
        /// Adds the buffer's first channels to the image as one layer; channelNames null names them
        /// R, G, B, A. Returns the index of the layer added.
        /// </summary>
        protected IEnumerable<int> SaveSimple(fcEXRContext ctx, Texture buffer, int channels, string name, string[] channelNames, bool flipY)
        {
            Color[] pixels = ReadPixels(buffer);
            var data = new float[buffer.width * buffer.height * channels];

            for (int y = 0; y < buffer.height; y++)
            {
                int row = flipY ? buffer.height - 1 - y : y;
                for (int x = 0; x < buffer.width; x++)
                {
                    Color c = pixels[row * buffer.width + x];
                    float[] values = { c.r, c.g, c.b, c.a };
                    Array.Copy(values, 0, data, (y * buffer.width + x) * channels, channels);
                }
            }

            return new[] { ctx.AddLayer(name, buffer.width, buffer.height, (channelNames ?? DefaultChannels).Take(channels).ToArray(), data) };
        }

        private static Color[] ReadPixels(Texture buffer)
        {
            var texture2D = buffer as Texture2D;
            if (texture2D != null)
                return texture2D.GetPixels();

            RenderTexture currentRT = RenderTexture.active;
            var texture = new Texture2D(buffer.width, buffer.height);
            RenderTexture.active = (RenderTexture)buffer;
            texture.ReadPixels(new Rect(0, 0, buffer.width, buffer.height), 0, 0);
            RenderTexture.active = currentRT;

            Color[] pixels = texture.GetPixels();
            UnityEngine.Object.DestroyImmediate(texture);
            return pixels;
        }
    }
}

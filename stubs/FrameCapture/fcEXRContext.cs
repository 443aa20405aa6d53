// Stand-in for the frame-capture library's EXR writer: it keeps each image's layers (name, size,
// channels and pixels) for the caller to read, and writes no file.
using System.Collections.Generic;

namespace prinevia.FrameCapture.fcAPI
{
    public class fcEXRContext
    {
        public class Layer
        {
            public string name;
            public int width, height;
            public string[] channels;
            public float[] pixels;
        }

        public readonly List<Layer> layers = new List<Layer>();

        /// <summary>Adds a layer; pixels are row by row, the channels of each pixel together.
        /// Returns the layer's index in the image.</summary>
        public int AddLayer(string name, int width, int height, string[] channels, float[] pixels)
        {
            layers.Add(new Layer { name = name, width = width, height = height, channels = channels, pixels = pixels });
            return layers.Count - 1;
        }
    }
}

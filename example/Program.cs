/*
 * Runs the game as a console loop: each line read from standard input is echoed, passed to
 * Driver.Type, and the resulting screen text is printed. The render argument switches instead to a
 * short offline-render run. That run builds the Render scene, advances a set number of frames
 * while moving the camera, and prints the layers produced each frame.
 */
using System;
using System.Linq;
using prinevia.runtime;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game at its main menu (with --vr as a headset user), or with `render` the offline
    /// render plug-in's example, and reads typed keys one a line from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Read by Scenes.Render through Scenes.Build; a second command-line word replaces it, and
        /// the word none adds no effect.
        /// </summary>
        public static string RenderEffect = "AmbientOcclusion";

        public static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "render")
            {
                if (args.Length > 1) RenderEffect = args[1];
                RenderExample(5);
                return;
            }

            // --vr may appear anywhere among the arguments.
            Driver.Start(args.Contains("--vr"));
            Console.Write(Driver.Screen());
            string line;
            // The loop ends at end of input or once the game asks to quit.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(Driver.Type(line));
            }
        }

        /// <summary>A camera with OfflineRender and its elements: each frame the camera moves and the
        /// layers saved are printed; then the main camera's target texture is cleared.</summary>
        public static void RenderExample(int frames)
        {
            EngineHost.Reset();
            EngineHost.SceneBuilder = Scenes.Build;
            EngineHost.LoadScene("Render");
            // Prints the events logged while the scene loaded.
            foreach (string e in EngineHost.Events) Console.WriteLine("  [" + e + "]");
            Camera cam = Camera.main;
            // Materials are captured before the first frame, so frame 1 can print them beside the
            // ones the renderer holds afterward.
            Material[] materials = UnityEngine.Object.FindObjectOfType<ObjectID>().GetComponent<Renderer>().materials;
            for (int frame = 1; frame <= frames; frame++)
            {
                EngineHost.Frame();
                if (frame == 1)
                {
                    Console.WriteLine("mesh materials: " + string.Join(", ", materials.Select(m => m.name)) + " -> "
                        + string.Join(", ", UnityEngine.Object.FindObjectOfType<ObjectID>().GetComponent<Renderer>().materials.Select(m => m.shader.name + " " + m.GetColor("_ID_Color"))));
                    // Index 0 is the main camera itself, so index 1 is the first camera found
                    // below it.
                    Camera clone = cam.GetComponentsInChildren<Camera>()[1];
                    Console.WriteLine("clone camera: " + clone.name + " under " + clone.transform.parent.name + ", " + clone.gameObject.hideFlags
                        + ", replacement shader " + clone.replacementShader.name + " by " + clone.replacementTag);
                }
                Console.WriteLine("frame " + frame + ", camera at " + cam.transform.position + ":");
                foreach (var layer in cam.GetComponent<OfflineRender>().LastFrame.layers)
                    Console.WriteLine("  layer " + layer.name + " " + layer.width + "x" + layer.height + " " + string.Join("", layer.channels)
                        + " first pixel " + string.Join(" ", layer.pixels.Take(layer.channels.Length).Select(p => p.ToString("0.##"))));
                // Prints the x offset of the previous view beside the current one; the camera then
                // moves 1 unit along x, so the two should differ from frame 2 onward.
                Console.WriteLine("  _PrevView x offset " + Shader.GetGlobalMatrix("_PrevView")[0, 3].ToString("0.##") + ", view x offset " + cam.worldToCameraMatrix[0, 3].ToString("0.##"));
                cam.transform.position += new Vector3(1, 0, 0);
            }
            // One frame after the component is disabled, the count shows how many cameras remain
            // on and below the main camera.
            cam.GetComponent<OfflineRender>().enabled = false;
            EngineHost.Frame();
            Console.WriteLine("after Cleanup: cameras on the main camera's object and below: " + cam.GetComponentsInChildren<Camera>().Length);
            UnityEngine.Object.FindObjectOfType<ClearRenderTexture>().ClearMainCameraRenderTexture();
            Console.WriteLine("main camera target after ClearRenderTexture: " + (cam.targetTexture == null ? "none" : cam.targetTexture.name));
        }
    }
}

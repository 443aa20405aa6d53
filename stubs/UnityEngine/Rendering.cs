// Stand-in for the Unity engine's rendering: nothing is drawn. Textures hold pixels, blits copy
// them, a camera clears its target, runs its command buffers at their events and hands its
// image to the OnRenderImage chain; materials and shaders keep their names and values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32, Depth }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        internal Color[] m_pixels;

        public int width { get; protected set; }
        public int height { get; protected set; }

        protected void Allocate(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; }

        internal void Fill(Color c) { for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = c; }

        /// <summary>Copies another texture's pixels, scaled to this size (nearest pixel).</summary>
        internal void CopyFrom(Texture source)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    m_pixels[y * width + x] = source.m_pixels[y * source.height / height * source.width + x * source.width / width];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTextureFormat format;
        public int depth;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.ARGB32)
        {
            Allocate(width, height);
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The contents are gone; the texture is made anew when next used.</summary>
        public void Release() { m_pixels = new Color[width * height]; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Allocate(width, height); }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    m_pixels[(destY + y) * width + destX + x] = src.m_pixels[((int)source.y + y) * src.width + (int)source.x + x];
        }

        /// <summary>Pixels are kept in one place here, so there is nothing to upload.</summary>
        public void Apply() { }
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, m_pixels.Length); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Matrix4x4> s_matrices = new Dictionary<string, Matrix4x4>();

        /// <summary>
        /// Always gives a new shader with the name asked for, whereas Unity's Shader.Find gives
        /// null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1;
            return id;
        }

        public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_matrices[name] = value; }
        public static Matrix4x4 GetGlobalMatrix(string name) { s_matrices.TryGetValue(name, out Matrix4x4 m); return m; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? string.Empty : shader.name; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name + " (Instance)";
            foreach (var pair in source.m_colors) m_colors[pair.Key] = pair.Value;
        }

        public void SetColor(string name, Color value) { m_colors[name] = value; }
        public Color GetColor(string name) { m_colors.TryGetValue(name, out Color c); return c; }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        bool m_instanced;

        public bool enabled = true;

        public Material sharedMaterial { get { return m_materials.FirstOrDefault(); } }

        /// <summary>The first read makes this renderer's own copy, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (!m_instanced && m_materials.Length > 0)
                {
                    m_materials[0] = new Material(m_materials[0]);
                    m_instanced = true;
                }
                return m_materials.FirstOrDefault();
            }
            set { m_materials = new[] { value }; m_instanced = false; }
        }

        public Material[] materials
        {
            // Hands back the renderer's own Material objects in a new array without copying them,
            // whereas Unity's materials getter instantiates each material first.
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = (Material[])value.Clone(); m_instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    public class Camera : Behaviour
    {
        readonly List<(CameraEvent evt, CommandBuffer buffer)> m_buffers = new List<(CameraEvent, CommandBuffer)>();

        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int targetDisplay;
        public RenderTexture targetTexture;
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Shader replacementShader;
        public string replacementTag;

        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>World to camera space: the camera looks down its negative Z, as in OpenGL.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Quaternion inv = Quaternion.Inverse(transform.rotation);
                Vector3 r = inv * new Vector3(1, 0, 0), u = inv * Vector3.up, f = inv * Vector3.forward;
                Vector3 p = inv * -transform.position;
                return Matrix4x4.FromRows(r.x, u.x, f.x, p.x, r.y, u.y, f.y, p.y, -r.z, -u.z, -f.z, -p.z, 0, 0, 0, 1);
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                float aspect = (float)pixelWidth / pixelHeight;
                float c = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
                float n = nearClipPlane, f = farClipPlane;
                return Matrix4x4.FromRows(c / aspect, 0, 0, 0, 0, c, 0, 0, 0, 0, -(f + n) / (f - n), -2f * f * n / (f - n), 0, 0, -1, 0);
            }
        }

        public void CopyFrom(Camera other)
        {
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetDisplay = other.targetDisplay;
            targetTexture = other.targetTexture;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
            this.replacementTag = replacementTag;
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) { m_buffers.Add((evt, buffer)); }
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) { m_buffers.Remove((evt, buffer)); }

        /// <summary>One frame of this camera: OnPreRender, the cleared image, the command buffers
        /// at their events, then each OnRenderImage in turn, the last one writing the target.</summary>
        internal void Render()
        {
            foreach (Behaviour b in gameObject.m_components.OfType<Behaviour>().ToArray())
                if (b.isActiveAndEnabled) EngineHost.Call(b, "OnPreRender");
            var image = new RenderTexture(pixelWidth, pixelHeight, 24);
            var depthTexture = new RenderTexture(pixelWidth, pixelHeight, 24, RenderTextureFormat.Depth);
            // Only SolidColor sets the image, so with Skybox, the default, it stays all-zero
            // colours in this stub, where Unity draws the skybox.
            if (clearFlags == CameraClearFlags.SolidColor) image.Fill(backgroundColor);
            depthTexture.Fill(Color.white);
            foreach (CameraEvent evt in new[] { CameraEvent.BeforeImageEffectsOpaque, CameraEvent.BeforeImageEffects })
                foreach (var entry in m_buffers.Where(e => e.evt == evt).ToArray()) entry.buffer.Execute(this, image, depthTexture);

            var effects = gameObject.m_components.OfType<Behaviour>()
                .Where(b => b.isActiveAndEnabled && EngineHost.Method(b.GetType(), "OnRenderImage", 2) != null).ToArray();
            RenderTexture source = image;
            for (int i = 0; i < effects.Length; i++)
            {
                RenderTexture dest = i == effects.Length - 1 && targetTexture != null ? targetTexture : new RenderTexture(pixelWidth, pixelHeight, 0);
                EngineHost.Call(effects[i], "OnRenderImage", source, dest);
                source = dest;
            }
            if (targetTexture != null && source != targetTexture) targetTexture.CopyFrom(source);
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest != null) dest.CopyFrom(source);
        }
    }

    public static class GL
    {
        /// <summary>The projection as the GPU takes it; with OpenGL's conventions that is the
        /// matrix itself.</summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) { return proj; }
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeImageEffectsOpaque = 12, BeforeImageEffects = 18 }

    public enum BuiltinRenderTextureType { Depth = 3 }

    public struct RenderTargetIdentifier
    {
        internal int id;
        internal BuiltinRenderTextureType builtin;
        internal Texture texture;

        public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier { id = nameID }; }
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier { builtin = type }; }
        public static implicit operator RenderTargetIdentifier(Texture tex) { return new RenderTargetIdentifier { texture = tex }; }
    }

    public class CommandBuffer
    {
        readonly List<Action<Camera, RenderTexture, RenderTexture, Dictionary<int, RenderTexture>>> m_commands =
            new List<Action<Camera, RenderTexture, RenderTexture, Dictionary<int, RenderTexture>>>();

        public string name;

        /// <summary>A temporary texture under that id; -1 takes the camera's pixel size.</summary>
        public void GetTemporaryRT(int nameID, int width, int height)
        {
            m_commands.Add((cam, image, depth, temps) =>
                temps[nameID] = new RenderTexture(width < 0 ? cam.pixelWidth : width, height < 0 ? cam.pixelHeight : height, 0));
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { Blit(source, dest, null); }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat)
        {
            // The material is ignored and the pixels are copied as they are, whereas Unity draws
            // the source through the material's shader into the destination.
            m_commands.Add((cam, image, depth, temps) =>
                Resolve(dest, image, depth, temps).CopyFrom(Resolve(source, image, depth, temps)));
        }

        static Texture Resolve(RenderTargetIdentifier target, RenderTexture image, RenderTexture depth, Dictionary<int, RenderTexture> temps)
        {
            if (target.texture != null) return target.texture;
            if (target.id != 0) return temps[target.id];
            return target.builtin == BuiltinRenderTextureType.Depth ? depth : image;
        }

        internal void Execute(Camera cam, RenderTexture image, RenderTexture depth)
        {
            var temps = new Dictionary<int, RenderTexture>();
            foreach (var command in m_commands) command(cam, image, depth, temps);
        }
    }
}

// A plain stand-in for the Unity engine, not the engine: cameras (rays only), renderers, text meshes; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

    /// <summary>A simple camera: perspective (vertical fieldOfView) or orthographic, at its transform looking down its forward (+z).</summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        /// <summary>The target's size: the target texture's, else the screen's.</summary>
        internal Rect pixelRect => targetTexture != null ? new Rect(0, 0, targetTexture.width, targetTexture.height) : new Rect(0, 0, Screen.width, Screen.height);

        internal static Camera[] allCameras => Engine.s_Behaviours.OfType<Camera>().Where(c => !c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy).ToArray();
        /// <summary>The first enabled camera (the stand-in has no tags to pick the one tagged MainCamera).</summary>
        public static Camera main => allCameras.FirstOrDefault();

        /// <summary>
        /// Does nothing in this stub, whereas Unity's Camera.Render draws the camera's view into
        /// its target.
        /// </summary>
        public void Render() { }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Rect r = pixelRect;
            float aspect = r.width / Math.Max(1f, r.height);
            float nx = (p.x - r.x) / Math.Max(1f, r.width) * 2f - 1f, ny = (p.y - r.y) / Math.Max(1f, r.height) * 2f - 1f;
            Transform t = transform;
            // Both rays start in the camera's plane at its position here, while Unity's
            // ScreenPointToRay starts them on the near clip plane.
            if (orthographic)
                return new Ray(t.position + t.rotation * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f), t.forward);
            float th = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Ray(t.position, t.rotation * new Vector3(nx * th * aspect, ny * th, 1f));
        }
    }

    public class Renderer : Component, IClonedComponent
    {
        Material[] m_Materials = { new Material() };
        bool m_Instanced;
        public bool enabled { get; set; } = true;
        Bounds? m_Bounds;
        /// <summary>World bounds: settable here; by default the unit box of the transform.</summary>
        public Bounds bounds
        {
            get => m_Bounds ?? Physics.WorldBounds(transform, Vector3.zero, Vector3.one);
            set => m_Bounds = value;
        }
        /// <summary>Like the engine: the first access makes this renderer's own copies of its shared materials.</summary>
        public Material material
        {
            get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; m_Instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; }
        }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { m_Materials = new[] { value }; m_Instanced = false; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            m_Instanced = true;
        }
        void IClonedComponent.OnCloned() { m_Materials = (Material[])m_Materials.Clone(); m_Instanced = false; }
    }

    public sealed class MeshRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads copy nothing in this stub, whereas Unity's Graphics.Blit renders source
        /// into dest, through mat when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

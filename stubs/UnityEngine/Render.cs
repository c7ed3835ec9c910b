// Stand-in for the Unity engine (UnityEngine), not Unity's code: renderers, materials,
// textures, particles and the orthographic camera, as plain data. Nothing is drawn; the host
// reads what would be.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;

        public Material() { }
        internal Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }

        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color") color = value;
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;

        public void Play() { }
        public void Stop() { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32 }

    public enum FilterMode { Point }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public FilterMode filterMode;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class Font : Object
    {
        public Material material = new Material();
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        internal TextAsset(string text) { this.text = text; }
    }

    public static class Screen
    {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    /// <summary>Orthographic, looking along +z; screen pixels count from the bottom left.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 100;

        /// <summary>The camera on the first object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = Host.Objects.Find(g => g.tag == "MainCamera" && g.camera != null);
                return go == null ? null : go.camera;
            }
        }

        public static Camera mainCamera { get { return main; } }

        public float pixelHeight { get { return Screen.height; } }

        private float PixelsPerUnit { get { return Screen.height / (2 * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, d.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 c = transform.position;
            Vector3 origin = new Vector3(c.x + (position.x - Screen.width / 2f) / PixelsPerUnit, c.y + (position.y - Screen.height / 2f) / PixelsPerUnit, c.z);
            return new Ray(origin, new Vector3(0, 0, 1));
        }
    }

    /// <summary>A flat picture on the screen; its position is in viewport units.</summary>
    public class GUITexture : Component
    {
        public Color color = Color.white;
        public Texture texture;
    }

    /// <summary>Editor drawing: there is no editor here, so these only keep what was set.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

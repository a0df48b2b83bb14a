// Stand-in for the game engine (UnityEngine): look and sound. Renderers, materials, text meshes, line
// renderers, textures, GUI textures, the immediate GUI, animators, audio and particles keep the state that
// the scripts set so that they can read it back; nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material sharedMat;
        private bool instanced;

        /// <summary>The renderer's own copy of its material, made on first use, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (sharedMat == null) { sharedMat = new Material((Shader)null); instanced = true; }
                if (!instanced) { sharedMat = new Material(sharedMat); instanced = true; }
                return sharedMat;
            }
            set { sharedMat = value; instanced = true; }
        }
        /// <summary>Enabled, active and inside the view of an enabled camera.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                // Only the transform's position is tested against each camera's screen rectangle,
                // and the z of the screen point is not checked; in Unity, isVisible follows the
                // renderer's bounds and whether any camera actually renders it.
                Vector3 p = transform.position;
                foreach (Camera c in Camera.allCameras)
                {
                    Vector3 s = c.WorldToScreenPoint(p);
                    if (s.x >= 0 && s.y >= 0 && s.x <= Screen.width && s.y <= Screen.height) return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public Vector3[] positions = new Vector3[2];
        public float startWidth, endWidth;

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Texture mainTexture;
        public Vector2 mainTextureOffset = Vector2.zero;
        public Vector2 mainTextureScale = Vector2.one;

        /// <summary>
        /// The shader argument is ignored, and the material starts with only a white _Color; in
        /// Unity, a material takes its properties from its shader.
        /// </summary>
        public Material(Shader shader) { colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, Color> c in source.colors) colors[c.Key] = c.Value;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32 }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return Color.clear;
            // Coordinates outside the texture are always clamped to the edge in this stub; in
            // Unity they are clamped or wrapped according to the texture's wrap mode, which is
            // repeat by default.
            x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        /// <summary>
        /// Empty in this stub; in Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Font : Object { }
    public enum FontStyle { }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
    }

    public class GUIElement : Behaviour { }
    public class GUITexture : GUIElement
    {
        public Color color = Color.white;
        public Rect pixelInset;
    }

    /// <summary>The immediate-mode GUI: a button is pressed when the mouse is released inside its rectangle
    /// (GUI rectangles count from the top of the screen). Shown keeps the texts of the last frame's GUI, ShownBy
    /// the names of the objects whose OnGUI drew them.</summary>
    public static class GUI
    {
        public static readonly List<string> Shown = new List<string>();
        public static readonly List<string> ShownBy = new List<string>();
        internal static string drawing;
        private static void Draw(string text) { Shown.Add(text); ShownBy.Add(drawing); }
        public static bool Button(Rect position, string text)
        {
            Draw(text);
            Vector3 m = Input.mousePosition;
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
        public static string TextField(Rect position, string text) { Draw(text); return text; }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        /// <summary>
        /// Play, SetBool and SetTrigger keep no state in this stub, unlike Unity's animator, which
        /// changes state or sets the parameter.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool playOnAwake = true;
        private bool playing;
        private float position, playingSince;

        /// <summary>
        /// isPlaying stays true until Pause or Stop, and time keeps growing past the clip's end; in
        /// Unity, playback ends when the clip finishes.
        /// </summary>
        public bool isPlaying { get { return playing; } }
        /// <summary>The playback position: it runs on in real time while playing.</summary>
        public float time
        {
            get { return playing ? position + Time.realtimeSinceStartup - playingSince : position; }
        }
        public void Play() { if (!playing) playingSince = Time.realtimeSinceStartup; playing = true; }
        public void Pause() { position = time; playing = false; }
        public void Stop() { playing = false; position = 0f; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { }

        /// <summary>Every clip played at a point, newest last (since the last engine reset).</summary>
        public static readonly List<AudioClip> PlayedAtPoint = new List<AudioClip>();
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { PlayClipAtPoint(c, position, 1f); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { PlayedAtPoint.Add(c); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Color32 color;
            public float size;
        }

        private Particle[] particles = new Particle[0];
        public void SetParticles(Particle[] source, int size)
        {
            particles = new Particle[size];
            Array.Copy(source, particles, size);
        }
        public int GetParticles(Particle[] target)
        {
            int n = Math.Min(target.Length, particles.Length);
            Array.Copy(particles, target, n);
            return n;
        }
    }
}

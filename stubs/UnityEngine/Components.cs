// Stands in for the Unity engine (plain, no rendering): assets (Sprite, Texture2D, Material, ...) and the
// engine's components (Animator, AudioSource, Light, Canvas, renderers, particles), which hold their values
// and play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        internal TextAsset() : this("") { }
        internal TextAsset(string content) { this.content = content; }
        public string text { get { return content; } }
    }

    public class AudioClip : Object { internal AudioClip() { } }

    public class Font : Object { internal Font() { } }

    public class Material : Object
    {
        internal Material() { }
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        internal int w = 64, h = 64;
        internal Texture() { }
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    /// <summary>Holds its pixels; decodes and draws nothing.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        internal Texture2D() { pixels = new Color[w * h]; }

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[w * h];
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int px = x + i, py = y + j;
                    if (px >= 0 && px < w && py >= 0 && py < h) block[j * blockWidth + i] = pixels[py * w + px];
                }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("SetPixels: wrong number of pixels");
            Array.Copy(colors, pixels, colors.Length);
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture { internal RenderTexture() { } }

    public class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }

        /// <summary>A placeholder's blank 64 x 64 texture.</summary>
        internal void SetBlank()
        {
            texture = new Texture2D(64, 64) { name = name };
            rect = new Rect(0f, 0f, 64f, 64f);
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Gradient { }

    /// <summary>
    /// Holds its parameters and plays nothing. The clips' animation events are the one part of a clip the
    /// scripts depend on: the host declares them with AddEvent (as a clip would hold them), and they call the
    /// named method on the object's behaviours that long after the state, trigger or parameter value is set.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>The animation events: "state", "trigger" or "parameter=value" → (seconds, method, argument).</summary>
        List<AnimationEvent> events = new List<AnimationEvent>();

        [Serializable]
        class AnimationEvent
        {
            public string key, function;
            public float time;
            public object argument;
        }

        /// <summary>The state last asked for by Play, or the last trigger set.</summary>
        internal string lastState;

        public bool isInitialized { get { return isActiveAndEnabled; } }

        /// <summary>Host only: the key of the default state, entered each time the Animator becomes active and enabled.</summary>
        public const string Entry = "Entry";

        public void Play(string stateName) { lastState = stateName; Fire(stateName); }
        public void SetBool(string name, bool value) { parameters[name] = value; Fire(name + "=" + value.ToString().ToLowerInvariant()); }
        public void SetInteger(string name, int value) { parameters[name] = value; Fire(name + "=" + value); }
        public void SetTrigger(string name) { parameters[name] = true; lastState = name; Fire(name); }

        /// <summary>Host only (a clip's data): when key is played, after time seconds call function(argument).</summary>
        public void AddEvent(string key, float time, string function, object argument = null)
        {
            events.Add(new AnimationEvent { key = key, time = time, function = function, argument = argument });
        }

        internal void Enter() { lastState = Entry; Fire(Entry); }

        void Fire(string key)
        {
            foreach (AnimationEvent e in events)
                if (e.key == key)
                    StandInEngine.After(e.time, () =>
                    {
                        if (this == null || !isActiveAndEnabled) return;
                        foreach (Component c in gameObject.components.ToArray())
                            if (c is MonoBehaviour mb)
                                StandInEngine.SendMessage(mb, e.function, e.argument);
                    });
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        static float globalVolume = 1f;
        public static float volume { get { return globalVolume; } set { globalVolume = value; } }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material instanceMaterial;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>This renderer's own material (made on first use).</summary>
        public Material material
        {
            get { return instanceMaterial ?? (instanceMaterial = new Material { name = name + " (Instance)" }); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        internal ParticleSystem.MinMaxGradient lifetimeColor;

        public Color startColor { get; set; } = Color.white;
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        internal bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient color { get { return system.lifetimeColor; } set { system.lifetimeColor = value; } }
        }

        public struct MinMaxGradient
        {
            internal Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }
}

// A plain stand-in for Unity's engine: rendering, sound, movie, immediate GUI and UI controls.
// Nothing is drawn or heard; clocks run and what OnGUI draws is recorded for the host's show.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Play time in real (unscaled) time.</summary>
    internal struct Clock
    {
        float played, since;
        internal bool running;

        internal float now { get { return played + (running ? Engine.realTime - since : 0f); } }

        internal void Play()
        {
            if (running) return;
            running = true;
            since = Engine.realTime;
        }

        internal void Pause()
        {
            played = now;
            running = false;
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The size is ignored in this stub, unlike Unity, whose texture reports it as width and
        /// height.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Channels and stream are ignored in this stub; Unity's clip also keeps its channel
            // count and sample count.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays for its duration; its sound is a clip of the same length.</summary>
    public class MovieTexture : Texture
    {
        Clock clock;
        public float duration { get; private set; }
        public AudioClip audioClip { get; private set; }

        public MovieTexture(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
            audioClip = AudioClip.Create(name, (int)(duration * 44100), 2, 44100, false);
        }

        public bool isPlaying { get { return clock.running && clock.now < duration; } }

        public void Play()
        {
            if (clock.now >= duration) clock = new Clock();
            clock.Play();
        }

        public void Pause() { clock.Pause(); }
    }

    public class AudioSource : Behaviour
    {
        Clock clock;
        public AudioClip clip;
        public float volume = 1f;

        public float time { get { return clip == null ? 0f : System.Math.Min(clock.now, clip.length); } }
        public bool isPlaying { get { return clock.running && clip != null && clock.now < clip.length; } }

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            clock = new Clock();
            clock.Play();
        }

        public void Pause() { clock.Pause(); }
        public void Stop() { clock = new Clock(); }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        Material shared;

        /// <summary>The first read gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                // The copy keeps the source's name, where Unity adds " (Instance)" to it.
                if (shared != null && shared.owner != this) shared = new Material(shared) { owner = this };
                return shared;
            }
            set { shared = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go.tag == "MainCamera" ? go.GetComponent<Camera>() : null;
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour { }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    public static class GUI
    {
        /// <summary>What OnGUI drew this frame, one line an item, for the host's show.</summary>
        public static readonly List<string> drawn = new List<string>();
        public static Color color = Color.white;

        public static void DrawTexture(Rect position, Texture image)
        {
            drawn.Add("texture " + (image == null ? "none" : image.name) + " alpha " + color.a.ToString("0.00"));
        }
    }

    public static class GUILayout
    {
        static Rect area;

        public static void BeginArea(Rect screenRect) { area = screenRect; }
        /// <summary>
        /// Areas don't nest here: ending one leaves an empty rect, not the enclosing area as in
        /// Unity.
        /// </summary>
        public static void EndArea() { area = new Rect(); }
        /// <summary>
        /// Empty in this stub, so no row is laid out and each label is recorded at the area's
        /// corner.
        /// </summary>
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }

        public static void Label(string text)
        {
            drawn.Add("label at (" + area.x + ", " + area.y + ") " + text);
        }

        static List<string> drawn { get { return GUI.drawn; } }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic { }

    public class Button : Behaviour { }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue, maxValue = 1f;

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    /// <summary>The caption text shows the chosen option.</summary>
    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
        }

        int current;
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();

        public int value
        {
            get { return current; }
            set
            {
                current = (int)Mathf.Clamp(value, 0, options.Count - 1);
                if (current < 0) current = 0;
                if (captionText != null) captionText.text = options.Count == 0 ? string.Empty : options[current].text;
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }

        public void AddOptions(List<string> newOptions)
        {
            foreach (string text in newOptions) options.Add(new OptionData { text = text });
            value = current;
        }
    }
}

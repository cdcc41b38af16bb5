// Stand-in for Unity's rendering, animation and audio components, written for this project:
// nothing is drawn or heard; they hold their values, audio time advances while a clip plays and
// the legacy Animation steps through its clips.
using System;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// The shader argument is dropped; a Unity material keeps it as its shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        internal override Object CloneAsset()
        {
            return new Material(this) { name = name + "(Clone)" };
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        Material[] m_Materials = new Material[1];
        // The size of the mesh before scaling; the scene sets it since no meshes are loaded.
        public Vector3 meshSize = Vector3.one;
        bool ownsMaterials;

        public Bounds bounds
        {
            // Rotation is ignored and the box is centred on the object's position, whereas Unity's
            // bounds enclose the rotated mesh.
            get { return new Bounds(transform.position, Vector3.Scale(meshSize, transform.lossyScale)); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        // Reading it gives this renderer its own copy, as Unity does.
        public Material material
        {
            get
            {
                Own();
                return sharedMaterial;
            }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                Own();
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); }
        }

        void SetFirst(Material value)
        {
            if (m_Materials.Length == 0)
            {
                m_Materials = new Material[1];
            }
            m_Materials[0] = value;
        }

        void Own()
        {
            if (ownsMaterials)
            {
                return;
            }
            ownsMaterials = true;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                m_Materials[i] = (object)m_Materials[i] == null ? new Material((Shader)null) { name = "Default-Material (Instance)" } : new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Color[] GetPixels()
        {
            if (pixels == null || pixels.Length != width * height)
            {
                pixels = new Color[width * height];
            }
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Empty here: SetPixels already keeps the pixels, and there is no GPU copy for it to
        /// upload as Unity's Apply does.
        /// </summary>
        public void Apply()
        {
        }

        // Takes the size from the PNG or JPEG header; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h))
            {
                return false;
            }
            width = w;
            height = h;
            // After a load GetPixels gives a blank image of the new size, where Unity gives the
            // decoded pixels.
            pixels = null;
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null)
            {
                return false;
            }
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    byte marker = d[i + 1];
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, texture = texture, name = texture == null ? "" : texture.name };
        }
    }

    public class Font : Object
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.ActiveObjectsOfType<Camera>())
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        // Reads the length from a PCM WAV file's header; null when the data is not a WAV.
        internal static AudioClip FromWav(string name, byte[] data)
        {
            if (data == null || data.Length < 12 || data[0] != (byte)'R' || data[1] != (byte)'I' || data[8] != (byte)'W')
            {
                return null;
            }
            int channels = 0, rate = 0, bits = 0, i = 12;
            while (i + 8 <= data.Length)
            {
                string chunk = System.Text.Encoding.ASCII.GetString(data, i, 4);
                int size = BitConverter.ToInt32(data, i + 4);
                if (chunk == "fmt " && i + 24 <= data.Length)
                {
                    channels = BitConverter.ToInt16(data, i + 10);
                    rate = BitConverter.ToInt32(data, i + 12);
                    bits = BitConverter.ToInt16(data, i + 22);
                }
                else if (chunk == "data" && channels > 0 && rate > 0 && bits > 0)
                {
                    int bytes = Math.Min(size, data.Length - i - 8);
                    return Create(name, bytes / (channels * bits / 8), channels, rate, false);
                }
                i += 8 + size + (size & 1);
            }
            return null;
        }
    }

    // Time advances in real time while a clip plays; at the clip's end it stops and time returns
    // to 0.
    public class AudioSource : Behaviour, ITick
    {
        public AudioClip clip;
        bool playing;
        float position;

        public bool isPlaying
        {
            get { return playing; }
        }

        public float time
        {
            get { return position; }
            set { position = value; }
        }

        public void Play()
        {
            if ((object)clip == null)
            {
                return;
            }
            position = playing ? 0f : position >= clip.length ? 0f : position;
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        public void UnPause()
        {
            playing = (object)clip != null;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        /// <summary>
        /// Does nothing in this stub; Unity plays the clip once on top of whatever the source is
        /// playing.
        /// </summary>
        public void PlayOneShot(AudioClip shot)
        {
        }

        void ITick.Tick()
        {
            if (!playing || !enabled || (object)clip == null)
            {
                return;
            }
            position += Time.unscaledDeltaTime;
            if (position >= clip.length)
            {
                playing = false;
                position = 0f;
            }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> triggers = new Dictionary<string, int>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetTrigger(string name)
        {
            int count;
            triggers.TryGetValue(name, out count);
            triggers[name] = count + 1;
        }

        // Host side: how many times a trigger was set (there is no state machine to consume it).
        public int TriggerCount(string name)
        {
            int count;
            return triggers.TryGetValue(name, out count) ? count : 0;
        }

        // Host side: the parameters and how often each trigger was set, e.g. "Forward=1 Jump x2".
        public string Parameters()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, float> pair in floats)
            {
                parts.Add(pair.Key + "=" + pair.Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            }
            foreach (KeyValuePair<string, bool> pair in bools)
            {
                parts.Add(pair.Key + "=" + pair.Value);
            }
            foreach (KeyValuePair<string, int> pair in triggers)
            {
                parts.Add(pair.Key + " x" + pair.Value);
            }
            return string.Join(" ", parts);
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;

        public float length
        {
            get { return clip.length; }
        }
    }

    // Legacy animation: one clip plays at a time; queued clips follow when it ends.
    public class Animation : Behaviour, ITick
    {
        /// <summary>
        /// Nothing starts this clip on its own, whereas Unity's Animation plays it when the object
        /// starts if playAutomatically is on.
        /// </summary>
        public AnimationClip clip;
        public List<AnimationClip> clips = new List<AnimationClip>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        readonly List<AnimationState> queue = new List<AnimationState>();
        AnimationState current;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    AnimationClip found = clips.Find(c => (object)c != null && c.name == name);
                    if ((object)found == null)
                    {
                        return null;
                    }
                    state = new AnimationState { name = name, clip = found };
                    states[name] = state;
                }
                return state;
            }
        }

        public bool IsPlaying(string name)
        {
            return current != null && current.name == name;
        }

        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null)
            {
                return false;
            }
            queue.Clear();
            current = state;
            current.time = 0f;
            return true;
        }

        public void CrossFade(string name, float fadeLength)
        {
            // The fade length is ignored and the clip starts at once, where Unity blends into it
            // over fadeLength seconds.
            Play(name);
        }

        public AnimationState CrossFadeQueued(string name, float fadeLength)
        {
            AnimationState state = this[name];
            if (state == null)
            {
                return null;
            }
            if (current == null)
            {
                Play(name);
            }
            else
            {
                queue.Add(state);
            }
            return state;
        }

        void ITick.Tick()
        {
            if (current == null || !enabled)
            {
                return;
            }
            current.time += Time.deltaTime * current.speed;
            if (current.time >= current.length)
            {
                current.time = 0f;
                current = queue.Count > 0 ? queue[0] : null;
                if (queue.Count > 0)
                {
                    queue.RemoveAt(0);
                }
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public string sortingLayerName = "Default";
    }
}

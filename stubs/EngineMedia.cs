// Stand-in for the Unity engine (5.x): rendering, animation, particles and audio (renderers,
// materials, textures, sprites, text assets, Animator, Animation, ParticleSystem, AudioSource,
// AudioClip, Microphone, WWW for local files). Nothing is drawn or heard: the values the scripts
// set are kept and can be read back; the microphone is fed by EngineHost.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool ownsMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared; }
            set { shared = value; ownsMaterial = false; }
        }
        Material shared;

        /// <summary>On first read, the renderer's own copy of its shared material.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && shared != null)
                {
                    shared = new Material(shared);
                    shared.name += " (Instance)";
                    ownsMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }
    }

    public class Shader : Object
    {
        static Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }

        /// <summary>
        /// Any name gives a new shader with that name here, unlike Unity, where Find returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        Dictionary<int, object> values = new Dictionary<int, object>();
        Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            values = new Dictionary<int, object>(source.values);
            scales = new Dictionary<int, Vector2>(source.scales);
            offsets = new Dictionary<int, Vector2>(source.offsets);
        }

        internal override Object Clone()
        {
            return new Material(this);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        T Get<T>(int id, T fallback)
        {
            object v;
            return values.TryGetValue(id, out v) ? (T)v : fallback;
        }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { values[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { values[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }

        public void SetTextureScale(string name, Vector2 value) { scales[Shader.PropertyToID(name)] = value; }
        public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(Shader.PropertyToID(name), out v) ? v : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[Shader.PropertyToID(name)] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(Shader.PropertyToID(name), out v) ? v : Vector2.zero; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mipmap arguments are ignored, so every texture here keeps full RGBA
        /// colors at a single level. In Unity, an Alpha8 or RGB24 texture keeps only its format's
        /// channels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        internal override Object Clone()
        {
            Texture2D copy = (Texture2D)base.Clone();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }

        public void SetPixels(Color[] colors)
        {
            // The array here must be exactly width*height long, so a longer array throws. Unity
            // accepts an array that is at least that long, as the message says.
            if (colors.Length != pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored here, while a Unity sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            if (texture != null)
                sprite.name = texture.name;
            return sprite;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        /// <summary>True for the state's name, or "Layer.Name".</summary>
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(stateName) || name == null)
                return false;
            return name == stateName || name.EndsWith("." + stateName);
        }
    }

    /// <summary>Keeps its parameters; its state is "Idle" until the host calls Play.</summary>
    public class Animator : Behaviour
    {
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        string state = "Idle";
        Dictionary<int, string> layerStates = new Dictionary<int, string>();

        internal override Object Clone()
        {
            Animator copy = (Animator)base.Clone();
            copy.floats = new Dictionary<int, float>(floats);
            copy.bools = new Dictionary<int, bool>(bools);
            copy.layerStates = new Dictionary<int, string>(layerStates);
            return copy;
        }

        /// <summary>FNV-1a of the name: the same number for the same name in every run.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
            {
                h ^= c;
                h *= 16777619;
            }
            return (int)h;
        }

        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        /// <summary>Also reads a trigger: set until reset, since no transition consumes it here.</summary>
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }

        public void SetTrigger(string name) { bools[StringToHash(name)] = true; }
        public void SetTrigger(int id) { bools[id] = true; }

        /// <summary>Host part: the state the animator is in (layer -1: every layer).</summary>
        public void Play(string stateName, int layer = -1)
        {
            if (layer < 0)
            {
                state = stateName;
                layerStates.Clear();
            }
            else
                layerStates[layer] = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string s;
            return new AnimatorStateInfo { stateName = layerStates.TryGetValue(layerIndex, out s) ? s : state };
        }

        /// <summary>
        /// The stub has no transitions, so this info is always empty and IsName returns false for
        /// every name. In Unity it describes the state a running transition leads to.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }
    }

    public class AnimationState
    {
        public float time { get; set; }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        internal override Object Clone()
        {
            Animation copy = (Animation)base.Clone();
            copy.states = new Dictionary<string, AnimationState>();
            foreach (KeyValuePair<string, AnimationState> pair in states)
                copy.states[pair.Key] = new AnimationState { time = pair.Value.time };
            return copy;
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                    states[name] = state = new AnimationState();
                return state;
            }
        }

        public bool isPlaying { get; private set; }

        /// <summary>
        /// No clip is played. isPlaying turns true and nothing here turns it false again. Unity's
        /// Play returns false when there is no default clip, and isPlaying ends when the clip ends.
        /// </summary>
        public bool Play()
        {
            isPlaying = true;
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax;

            public MinMaxCurve(float constant) { constantMax = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>A view on its particle system: what is set here is set there.</summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return new MinMaxCurve(system.emissionRate); }
                set { system.emissionRate = value.constantMax; }
            }
        }

        bool emissionEnabled = true;

        public float emissionRate { get; set; } = 10f;
        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        /// <summary>Particles emitted by Emit since the last Clear (they are never drawn, nor die).</summary>
        public int particleCount { get; private set; }
        /// <summary>
        /// There is no Play method here, so once Stop is called the system stays stopped.
        /// </summary>
        public bool isPlaying { get; private set; } = true;

        public void Emit(int count) { particleCount += count; }
        public void Stop() { isPlaying = false; }
        public void Clear() { particleCount = 0; }
    }

    public class AudioClip : Object
    {
        internal float[] data;
        internal Action fill;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.data = new float[lengthSamples * channels];
            return clip;
        }

        internal override Object Clone()
        {
            AudioClip copy = (AudioClip)base.Clone();
            copy.data = (float[])data.Clone();
            return copy;
        }

        /// <summary>Reads from the sample offset on, wrapping round the clip's end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (fill != null)
                fill();
            if (this.data.Length == 0)
                return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
                data[i] = this.data[Wrap(start + i)];
            return true;
        }

        /// <summary>Writes from the sample offset on, wrapping round the clip's end.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0)
                return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
                this.data[Wrap(start + i)] = data[i];
            return true;
        }

        int Wrap(int i)
        {
            int n = data.Length;
            return ((i % n) + n) % n;
        }
    }

    /// <summary>Plays silently: isPlaying holds for the clip's length (for ever when looping); PlayOneShot
    /// logs "PlayOneShot" and the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        float startTime;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || Elapsed >= clip.length))
                    playing = false;
                return playing;
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (!isPlaying || clip == null || clip.length <= 0f)
                    return 0f;
                return loop ? Elapsed % clip.length : Elapsed;
            }
            set { startTime = Time.realtimeSinceStartup - value; }
        }

        float Elapsed { get { return Time.realtimeSinceStartup - startTime; } }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { Debug.Log("PlayOneShot " + (clip != null ? clip.name : "null")); }
    }

    /// <summary>The device's microphone, fed by EngineHost.MicrophoneSamples (seconds since Start
    /// to sample; null is silence) as game time passes; EngineHost.MicrophoneFails makes it fail.</summary>
    public class Microphone
    {
        static AudioClip recording;
        static bool recordingLoops;
        static float startTime;
        static int written;

        public static string[] devices
        {
            // Play takes the fixed device list here, and Start, End, IsRecording and GetPosition
            // ignore the device name they are given.
            get { return EngineHost.MicrophoneFails ? new string[0] : new string[] { "Microphone" }; }
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            End(deviceName);
            if (EngineHost.MicrophoneFails)
                return null;
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            clip.fill = Fill;
            recording = clip;
            recordingLoops = loop;
            startTime = Time.time;
            written = 0;
            return clip;
        }

        public static void End(string deviceName)
        {
            if (recording == null)
                return;
            Fill();
            recording.fill = null;
            recording = null;
        }

        public static bool IsRecording(string deviceName)
        {
            Fill();
            return recording != null && !EngineHost.MicrophoneFails;
        }

        /// <summary>The sample the microphone writes next, in the looping clip.</summary>
        public static int GetPosition(string deviceName)
        {
            Fill();
            if (recording == null || recording.samples == 0)
                return 0;
            return recordingLoops ? written % recording.samples : Math.Min(written, recording.samples);
        }

        // Writes the samples heard since the last fill; a clip that does not loop ends when full.
        static void Fill()
        {
            if (recording == null)
                return;
            if (Time.time < startTime)
            {
                // The host reset the clock: the old recording is over.
                recording.fill = null;
                recording = null;
                return;
            }
            int total = (int)((Time.time - startTime) * recording.frequency);
            int n = recording.samples;
            if (!recordingLoops && total >= n)
                total = n;
            Func<float, float> signal = EngineHost.MicrophoneSamples;
            for (int i = Math.Max(written, total - n); i < total; i++)
                recording.data[i % n] = signal != null ? signal((float)i / recording.frequency) : 0f;
            written = Math.Max(written, total);
            if (!recordingLoops && written >= n)
            {
                recording.fill = null;
                recording = null;
            }
        }
    }

    /// <summary>Local files only (file:// URLs), read at once: isDone from the start.</summary>
    public class WWW
    {
        readonly string path;
        readonly byte[] bytes;

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }

        public WWW(string url)
        {
            this.url = url;
            path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            while (path.StartsWith("//"))
                path = path.Substring(1);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                path = path.Substring(1);
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                error = "Couldn't open file " + path;
            }
        }

        /// <summary>The 16-bit PCM WAV file as a clip; null if it isn't one.</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            if (bytes == null || bytes.Length < 12)
                return null;
            int channels = 0, frequency = 0, bits = 0;
            int pos = 12;
            while (pos + 8 <= bytes.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(bytes, pos, 4);
                int size = BitConverter.ToInt32(bytes, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(bytes, body + 2);
                    frequency = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToInt16(bytes, body + 14);
                }
                else if (id == "data" && channels > 0 && bits == 16)
                {
                    size = Math.Min(size, bytes.Length - body);
                    int count = size / 2;
                    float[] samples = new float[count];
                    for (int i = 0; i < count; i++)
                        samples[i] = BitConverter.ToInt16(bytes, body + i * 2) / 32768f;
                    AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), count / channels, channels, frequency, stream);
                    clip.SetData(samples, 0);
                    return clip;
                }
                pos = body + size + (size & 1);
            }
            return null;
        }
    }
}

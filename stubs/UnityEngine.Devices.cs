// Stand-in for Unity's input, screen, settings and the art and device components (lights, audio,
// cameras, animation, particles, meshes, canvases). They hold state only; what a player would see or
// hear is printed as one line through Engine.Show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only a few keys, numbered in order from zero. Unity has many more keys with other values
    /// (Space is 32 there), so int casts differ.
    /// </summary>
    public enum KeyCode
    {
        None, Space, Return, Escape, Tab, LeftShift,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    /// <summary>Input of the current frame, fed by the host.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<int> clicks = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => clicks.Contains(button);
        /// <summary>
        /// Only "Jump", read as the space key, is known and any other name gives false. Unity maps
        /// buttons in its input manager and throws for an unknown name.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && down.Contains(KeyCode.Space);
        /// <summary>
        /// An axis the host never set reads 0, and values are not smoothed; Unity throws for an
        /// unknown axis name.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;

        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void Click(int button) => clicks.Add(button);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void EndFrame() { down.Clear(); up.Clear(); clicks.Clear(); }
        internal static void Reset() { held.Clear(); EndFrame(); axes.Clear(); }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        static CursorLockMode lockMode;
        static bool shown = true;
        public static CursorLockMode lockState
        {
            get => lockMode;
            set { if (lockMode != value) Engine.Show("cursor " + value); lockMode = value; }
        }
        public static bool visible
        {
            get => shown;
            set { if (shown != value) Engine.Show(value ? "cursor shown" : "cursor hidden"); shown = value; }
        }
        internal static void Reset() { lockMode = CursorLockMode.None; shown = true; }
    }

    public static class Screen
    {
        public static void SetResolution(int width, int height, bool fullscreen) =>
            Engine.Show($"resolution {width}x{height}{(fullscreen ? " fullscreen" : "")}");
    }

    public static class QualitySettings
    {
        public static void SetQualityLevel(int index) => Engine.Show("quality level " + index);
    }

    /// <summary>Settings kept in a JSON file (PlayerPrefs.FilePath), so they survive a restart.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Environment.GetEnvironmentVariable("FIREWORKS_PREFS") ?? "playerprefs.json";

        static Dictionary<string, string> Read() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        /// <summary>
        /// Each set rereads and rewrites the whole file at once, where Unity keeps values in memory
        /// until PlayerPrefs.Save or quit.
        /// </summary>
        static void Write(string key, string value)
        {
            var all = Read();
            all[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }

        static string Get(string key) => Read().TryGetValue(key, out var v) ? v : null;

        public static string GetString(string key) => Get(key) ?? "";
        public static float GetFloat(string key) => Get(key) is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : 0;
        public static int GetInt(string key) => Get(key) is string v ? int.Parse(v) : 0;
        public static void SetString(string key, string value) => Write(key, value);
        public static void SetFloat(string key, float value) => Write(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Write(key, value.ToString());
    }

    public static class GUI
    {
        /// <summary>
        /// The rectangle is ignored and the text is only collected, where Unity draws it, and only
        /// from OnGUI.
        /// </summary>
        public static void Label(Rect position, string text) => Engine.AddLabel(text);
    }

    public class Sprite : Object { }
    public class Cubemap : Object { }
    public class Mesh : Object { public Bounds bounds; }
    public class AnimationClip : Object { }
    public class AudioClip : Object { public float length; }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Material() { }
        public Material(Material source) { name = source.name + " (Instance)"; offsets = new Dictionary<string, Vector2>(source.offsets); }
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : default;
    }

    public class MaterialPropertyBlock { }

    public class Light : Behaviour
    {
        public float intensity = 1, range = 10;
        protected override void Changed() { if (enabled && Engine.Visible(this)) Engine.Show("light on " + Engine.Describe(this)); }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1, maxDistance = 500;
        public void Play() => Engine.Show($"sound {Engine.Describe(this)}{(clip ? " (" + clip.name + ")" : "")}");
        public void PlayOneShot(AudioClip clip) => Engine.Show($"sound {Engine.Describe(this)} ({clip?.name})");
        public void Stop() { }
    }

    public class AudioReverbFilter : Behaviour { public float decayHFRatio, reflectionsLevel, decayTime; }
    public class AudioHighPassFilter : Behaviour { public float cutoffFrequency = 5000; }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public Ray ViewportPointToRay(Vector3 pos)
        {
            float h = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            // The aspect ratio is fixed at 16:9 here, where Unity uses the camera's own aspect.
            return new Ray(transform.position, transform.rotation * new Vector3((pos.x - 0.5f) * 2 * h * 16 / 9, (pos.y - 0.5f) * 2 * h, 1));
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => values[name] = value;
    }

    public class AnimationState { public float speed = 1; }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
        /// <summary>
        /// Returns true without playing anything, even with no clip, where Unity returns false when
        /// there is nothing to play.
        /// </summary>
        public bool Play() => true;
    }

    public class ParticleSystem : Component
    {
        public void Play() => Engine.Show("particles started " + Engine.Describe(this));
        public void Stop() => Engine.Show("particles stopped " + Engine.Describe(this));
    }

    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;
        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
        }
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                // Only the position shifts the mesh bounds here; Unity's world-space bounds also
                // include rotation and scale.
                return mesh ? new Bounds(transform.position + mesh.bounds.center, mesh.bounds.size) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component { public string text = ""; }

    public class Canvas : Behaviour
    {
        protected override void Changed() { if (Engine.Visible(this)) Engine.Show((enabled ? "shown canvas " : "hidden canvas ") + name); }
    }

    public class CanvasGroup : Component { public float alpha = 1; }

}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color;
        public float fillAmount = 1;
    }

    public class Slider : Behaviour
    {
        float current;
        /// <summary>What the scene wires to onValueChanged; called when the value changes.</summary>
        public Action<float> onValueChanged;
        public float value
        {
            get => current;
            // The value is not clamped here, where Unity keeps it between the slider's minimum and
            // maximum.
            set { if (current == value) return; current = value; onValueChanged?.Invoke(value); }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value)
        {
            Engine.Show($"mixer {name} = {value:0.##}");
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() => current = this;
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void Play() => Engine.Show("effect started " + Engine.Describe(this));
        public void Stop() => Engine.Show("effect stopped " + Engine.Describe(this));
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T> { public T value; }

    public class VolumeComponent { }

    public class VolumeProfile : Object
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : Behaviour { public VolumeProfile profile; }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class HDRISky : VolumeComponent
    {
        public VolumeParameter<float> exposure = new VolumeParameter<float>();
        public VolumeParameter<Cubemap> hdriSky = new VolumeParameter<Cubemap>();
    }
}

// A stand-in for the Unity engine: rendering and audio keep the state the game gives them; nothing
// is drawn and no sound is made.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>
    /// A material has the colour properties that have been set on it.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public bool HasProperty(string name) => colors.ContainsKey(name);
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetTexture(string name, Texture2D value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public Texture2D GetTexture(string name) => values.TryGetValue(name, out var v) ? v as Texture2D : null;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Color c ? c : default;

        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.values.Clear();
            foreach (var pair in values) other.values[pair.Key] = pair.Value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        Material instance;
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        /// <summary>
        /// On first use the renderer gets its own copy of the shared material, which it then uses.
        /// </summary>
        public Material material
        {
            get
            {
                if (!instance && sharedMaterial)
                {
                    instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial = instance;
                }
                return instance;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => block.CopyTo(properties);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(block);
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get => positions.Count;
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// The first enabled camera on an active object tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Engine.SceneObjects(false).Where(go => go.CompareTag("MainCamera"))
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Every one-shot played, with its volume scale, for the host to show what was heard.
        /// </summary>
        public static readonly List<(AudioClip clip, float volumeScale)> Heard = new List<(AudioClip clip, float volumeScale)>();

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) => Heard.Add((clip, volumeScale));
    }
}

// A plain stand-in for the Unity engine: the animator (clips, parameters, events), audio, materials, meshes,
// renderers, cameras, layers and render settings. Nothing is drawn or heard; plays are recorded for the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        /// <summary>A method sent to the animator's object, as Unity's animation events do.</summary>
        public string functionName;
        /// <summary>An action the scene gives, as a timeline signal would.</summary>
        public Action signal;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        /// <summary>The state that plays this clip, where it is not named after the clip.</summary>
        public string state;
        public AnimationEvent[] events = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) => events = events.Append(evt).OrderBy(e => e.time).ToArray();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        /// <summary>The clip that plays when the animator starts, if any.</summary>
        public string defaultState;
        internal AnimationClip Clip(string state) => state == null ? null : animationClips.FirstOrDefault(c => (c.state ?? c.name) == state);
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        /// <summary>
        /// Compares against the state's name, unlike Unity, which tests the tag set on the state in
        /// the controller.
        /// </summary>
        public bool IsTag(string tag) => state == tag;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>Stores parameters and plays one clip at a time; entering a clip is by state name.</summary>
    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        public float speed = 1f;
        public bool applyRootMotion;
        [NonSerialized] Dictionary<string, object> parameters;
        [NonSerialized] AnimationClip current;
        [NonSerialized] float clipTime;
        [NonSerialized] int nextEvent;

        Dictionary<string, object> Parameters => parameters ??= new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                if (ReferenceEquals(value, controller)) return;
                controller = value;
                Restart();
            }
        }

        void OnEnable() => Restart();

        void Restart() => Enter(controller?.Clip(controller.defaultState));

        void Enter(AnimationClip clip)
        {
            current = clip;
            clipTime = 0f;
            nextEvent = 0;
        }

        void TryEnter(string state)
        {
            AnimationClip clip = controller?.Clip(state);
            if (clip != null) Enter(clip);
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            Parameters[name] = value;
            if (value && !was) TryEnter(name);
        }

        public bool GetBool(string name) => Parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => Parameters[name] = value;

        /// <summary>
        /// Sets the parameter and at once enters the state of the same name, unlike Unity, where
        /// the controller's transitions react to the trigger.
        /// </summary>
        public void SetTrigger(string name)
        {
            Parameters[name] = true;
            TryEnter(name);
        }

        /// <summary>
        /// Switches at once and ignores the duration, unlike Unity, which blends the two states
        /// over that time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => TryEnter(stateName);
        public void Play(string stateName) => TryEnter(stateName);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(current?.state ?? current?.name, current == null ? 0f : clipTime / current.length);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            current == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = current } };

        internal void Tick(float dt)
        {
            AnimationClip clip = current;
            if (clip == null) return;
            clipTime += dt * speed;
            while (current == clip && nextEvent < clip.events.Length && clip.events[nextEvent].time <= clipTime)
            {
                AnimationEvent e = clip.events[nextEvent++];
                if (e.signal != null)
                {
                    try { e.signal(); }
                    catch (Exception ex) { Debug.LogError(ex.GetType().Name + ": " + ex.Message + " (signal of " + clip.name + ")"); }
                }
                if (e.functionName != null) gameObject.SendMessage(e.functionName);
            }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public void PlayOneShot(AudioClip clip) => Played(clip);
        /// <summary>
        /// The volume scale is ignored, unlike Unity, which scales this one sound by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => Played(clip);
        /// <summary>
        /// Position and volume are ignored here, unlike Unity, which plays the clip from a
        /// temporary source at that point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Played(clip);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => Played(clip);

        static void Played(AudioClip clip)
        {
            if (clip == null) Debug.LogError("PlayOneShot was called with a null AudioClip.");
            else Engine.Sounds.Add(clip.name);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Both bodies are empty here, unlike Unity, which computes the bounds and normals from the
        /// vertices.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] Mesh instance;

        /// <summary>The first read gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (instance != null) return instance;
                instance = new Mesh { name = sharedMesh?.name };
                if (sharedMesh != null)
                {
                    instance.vertices = (Vector3[])sharedMesh.vertices.Clone();
                    instance.triangles = (int[])sharedMesh.triangles.Clone();
                }
                return sharedMesh = instance;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] Material[] instances;

        /// <summary>The first read gives this renderer its own copies of the shared materials.</summary>
        public Material[] materials => (Material[])(instances ??= sharedMaterials.Select(m => new Material(m)).ToArray()).Clone();
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        public int cullingMask = -1;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// Only the built-in names above are known, so any layer added in a project gives -1 here,
        /// unlike Unity, which reads the project's layers.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(builtIn, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}

// Helpers the scene builders use to make objects, UI, placeholder art and sounds, and animation clips.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        /// <summary>
        /// UI puts every object it makes on this layer index. Host uses it to pick UI objects and
        /// compares a camera's culling mask with 1 &lt;&lt; 5, which is 32.
        /// </summary>
        public const int UILayer = 5;

        public static GameObject Obj(string name, Transform parent = null, Vector3? position = null, string tag = null)
        {
            var go = new GameObject(name);
            // Parenting uses worldPositionStays false and the position is set afterwards, so a
            // given position is a world position even under a moved parent.
            go.transform.SetParent(parent, false);
            if (position.HasValue) go.transform.position = position.Value;
            if (tag != null) go.tag = tag;
            return go;
        }

        /// <summary>A UI object on layer UI, with a text when one is given.</summary>
        public static GameObject UI(string name, Transform parent, string text = null)
        {
            GameObject go = Obj(name, parent);
            go.layer = UILayer;
            if (text != null) go.AddComponent<TextMeshProUGUI>().text = text;
            return go;
        }

        /// <summary>
        /// The default text is an empty string, not null, so UI adds the TextMeshProUGUI that
        /// GetComponent then returns; an explicit null would add no text component to find.
        /// </summary>
        public static TextMeshProUGUI Text(string name, Transform parent, string text = "") => UI(name, parent, text).GetComponent<TextMeshProUGUI>();

        public static Button Button(string name, Transform parent, Action onClick = null)
        {
            var b = UI(name, parent).AddComponent<Button>();
            // onClick takes UnityAction listeners, so the System.Action is wrapped in a lambda.
            if (onClick != null) b.onClick.AddListener(() => onClick());
            return b;
        }

        /// <summary>
        /// Size is the radius for a sphere and the edge length for a box, so
        /// Trigger&lt;BoxCollider&gt;(go, 3f) gives a 3 by 3 by 3 trigger; any other collider type
        /// only gets isTrigger set.
        /// </summary>
        public static T Trigger<T>(GameObject go, float size = 1f) where T : Collider
        {
            var c = go.AddComponent<T>();
            c.isTrigger = true;
            if (c is SphereCollider s) s.radius = size;
            if (c is BoxCollider b) b.size = Vector3.one * size;
            return c;
        }

        /// <summary>Creates the chain of children a path names (missing ones only) and returns the last.</summary>
        public static GameObject Path(GameObject root, string path)
        {
            Transform t = root.transform;
            // Find searches only direct children, so segments match one level at a time; existing
            // children are reused, so SwordPath and its hand prefix end up as one chain.
            foreach (string part in path.Split('/')) t = t.Find(part) ?? Obj(part, t).transform;
            return t.gameObject;
        }

        public static Material Mat(string name)
        {
            var m = new Material { name = name };
            m.SetFloat("_BurnAmount", 0f);
            return m;
        }

        public static T Renderer<T>(string name, Transform parent) where T : Renderer
        {
            var r = Obj(name, parent).AddComponent<T>();
            // Each renderer gets its own new material named after it, so "BoxTop" holds
            // "BoxTopMat" and no two renderers built here share one.
            r.sharedMaterials = new[] { Mat(name + "Mat") };
            return r;
        }

        /// <summary>Every public AudioClip field left empty gets a blank clip named after the field.</summary>
        public static void Sounds(Component c)
        {
            // Only public instance fields are scanned and filled ones are left alone, so a second
            // call changes nothing; an empty clip array gets a one-element array, not an empty
            // one.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType == typeof(AudioClip) && f.GetValue(c) == null) f.SetValue(c, new AudioClip { name = f.Name });
                if (f.FieldType == typeof(AudioClip[]) && f.GetValue(c) == null) f.SetValue(c, new[] { new AudioClip { name = f.Name } });
            }
        }

        /// <summary>A clip; each event is a method name sent to the animator's object at its time.</summary>
        public static AnimationClip Clip(string name, float length, params (float time, string function)[] events)
        {
            var clip = new AnimationClip { name = name, length = length };
            foreach (var (time, function) in events) clip.AddEvent(new AnimationEvent { time = time, functionName = function });
            return clip;
        }

        /// <summary>A clip played by a state of another name, as a Unity state may hold a clip named otherwise.</summary>
        public static AnimationClip State(string state, AnimationClip clip)
        {
            // The clip itself is changed and returned, so State can wrap a Clip call inline in a
            // controller's clip list.
            clip.state = state;
            return clip;
        }

        public static AnimationClip Signal(string name, float length, Action signal)
        {
            var clip = new AnimationClip { name = name, length = length };
            // The one event sits at the clip's end and carries a delegate instead of a method
            // name, so Signal("End", 5f, f) puts f at 5 s.
            clip.AddEvent(new AnimationEvent { time = length, signal = signal });
            return clip;
        }

        public static RuntimeAnimatorController Controller(string name, string defaultState, params AnimationClip[] clips) =>
            new RuntimeAnimatorController { name = name, defaultState = defaultState, animationClips = clips };

        public static Animator Animator(GameObject go, RuntimeAnimatorController controller = null)
        {
            var a = go.AddComponent<Animator>();
            // Without a controller the animator gets an empty one named after the object, such as
            // "RetryController", with no default state.
            a.runtimeAnimatorController = controller ?? Controller(go.name + "Controller", null);
            return a;
        }

        public static GameObject Camera(string name, Vector3 position, bool main = true)
        {
            // Only a main camera gets the MainCamera tag, the tag Camera.main looks up; the others
            // stay untagged.
            GameObject cam = Obj(name, null, position, main ? "MainCamera" : null);
            cam.AddComponent<Camera>();
            return cam;
        }

        /// <summary>
        /// Names count from zero, so Sprites("Icon", 59) gives Icon0 through Icon58.
        /// </summary>
        public static Sprite[] Sprites(string prefix, int count) =>
            Enumerable.Range(0, count).Select(i => new Sprite { name = prefix + i }).ToArray();
    }
}

// A plain stand-in for the Unity engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        string objectName;
        internal bool destroyed;
        [NonSerialized] int idValue;

        internal int id => idValue != 0 ? idValue : idValue = ++lastId;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Instantiate(original, parent, true, position, rotation);

        static T Instantiate<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only game objects and components can be copied here; any other Object, such as a
            // material, throws the same message as a null one, unlike Unity, which clones it.
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject copy = Cloner.Clone(source, parent, place, position, rotation);
            if (original is GameObject) return copy as T;
            int index = source.components.IndexOf((Component)(object)original);
            return copy.components[index] as T;
        }
    }

    /// <summary>Deep copy of a hierarchy: every component field by field, references inside the hierarchy remapped.</summary>
    static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyObjects(source, parent, map);
            root.name = source.name + "(Clone)";
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            }
            if (!Engine.loading) root.transform.ForEachSelfAndChildren(t => Engine.Activate(t.gameObject));
            return root;
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            bool rect = source.transform is RectTransform;
            var copy = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (rect) ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                // The clone is made without running its constructor or field initializers, unlike
                // Unity, which constructs each component before filling in its fields.
                var clone = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children.ToList())
                CopyObjects(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied as well unless marked NonSerialized, unlike Unity,
                    // which copies only public fields and ones marked SerializeField.
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // Any other reference, such as an instance of a plain class, is shared with the
            // source, unlike Unity, which gives the copy its own instance of a serializable class.
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            var t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            this.components.Add(t);
            Engine.objects.Add(this);
            foreach (Type type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            if (value)
            {
                activeSelfFlag = true;
                if (activeInHierarchy && !Engine.loading) transform.ForEachSelfAndChildren(t => Engine.Activate(t.gameObject));
            }
            else
            {
                if (!Engine.loading) transform.ForEachSelfAndChildren(t => { if (t.gameObject.activeInHierarchy) Engine.Deactivate(t.gameObject); });
                activeSelfFlag = false;
            }
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (!Engine.loading && activeInHierarchy) Engine.Activate(this);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T GetComponentInChildren<T>()
        {
            T found = default;
            transform.ForEachSelfAndChildren(t =>
            {
                if (found == null && t.gameObject.activeInHierarchy) found = t.gameObject.GetComponent<T>();
            });
            return found;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            transform.ForEachSelfAndChildren(t =>
            {
                if (t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            });
            return found.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, true);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, false);

        void SendMessage(string methodName, object value, bool noValue)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                MethodInfo m = Engine.FindMethod(mb.GetType(), methodName, noValue ? 0 : 1) ?? (noValue ? null : Engine.FindMethod(mb.GetType(), methodName, 0));
                if (m == null) continue;
                received = true;
                Engine.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (GameObject root in Engine.Live().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;

        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            bool isActive = gameObject.activeInHierarchy;
            if (Engine.loading || wasActive == isActive) return;
            ForEachSelfAndChildren(t => { if (isActive) Engine.Activate(t.gameObject); else Engine.Deactivate(t.gameObject); });
        }

        internal void ForEachSelfAndChildren(Action<Transform> action)
        {
            action(this);
            foreach (Transform child in children.ToList()) child.ForEachSelfAndChildren(action);
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        [NonSerialized] internal bool awoken, started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (Engine.loading || !gameObject.activeInHierarchy) return;
                if (value) Engine.Wake(this);
                else Engine.CallHook(this, "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] List<Coroutine> running;
        [NonSerialized] List<(string method, double due)> invokes;

        internal List<Coroutine> Coroutines => running ??= new List<Coroutine>();
        internal List<(string method, double due)> Invokes => invokes ??= new List<(string, double)>();

        public void Invoke(string methodName, float time) => Invokes.Add((methodName, Time.timeAsDouble + time));
        public void CancelInvoke(string methodName) => Invokes.RemoveAll(i => i.method == methodName);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = this, startFrame = Time.frameCount };
            Coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal int startFrame;
        internal double resumeAt;
        internal Func<bool> until;
        internal Coroutine inner;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}

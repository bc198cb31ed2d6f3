// Stand-in for the game engine: objects, components, transforms and scripts, with the engine's
// message order. Written from what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = string.Empty;
        [NonSerialized] internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>Destroyed at the end of the frame, or at once outside a frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// DontDestroyOnLoad on a child object marks its root to be kept in this stub, unlike
        /// Unity, which applies it only to root objects and only warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        /// <summary>Clones the whole hierarchy; references inside it point at the clone's own objects.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneTree(source, map, pairs);
            foreach (var (from, to) in pairs) Cloner.CopyFields(from, to, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            root.transform.localScale = source.transform.localScale;
            if (root.activeSelf) { root.activeSelfField = false; root.SetActive(true); }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag, layer = src.layer };
            go.activeSelfField = src.activeSelf;
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component copy = c is Transform ? go.transform : go.AttachNew(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.transform._parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();
    }

    /// <summary>Copies what a scene file would hold: public or engine fields, with inner references remapped.</summary>
    static class Cloner
    {
        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (v.GetType().IsSerializable && v.GetType().Assembly != typeof(Object).Assembly && v.GetType().Assembly != typeof(object).Assembly)
            {
                object copy = Activator.CreateInstance(v.GetType(), true);
                // Inside a serializable class only public fields are copied in this stub, unlike
                // Unity, which also copies private fields marked SerializeField.
                foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    f.SetValue(copy, Remap(f.GetValue(v), map));
                return copy;
            }
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool keepOnLoad;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, false) { }
        /// <summary>A UI object gets a RectTransform in place of its Transform.</summary>
        public GameObject(string name, bool ui)
        {
            this.name = name;
            AttachNew(ui ? typeof(RectTransform) : typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (c is Collider col) Engine.colliders.Add(col);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)AttachNew(typeof(T));
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Activate(mb);
            return c;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();

        /// <summary>
        /// A name holding slashes is compared as a whole in this stub, unlike Unity, which reads it
        /// as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        /// <summary>
        /// Any tag string is accepted in this stub, so a tag that is not defined gives an empty
        /// array here and null from FindWithTag, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        public static GameObject FindWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;
        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField.transform;
        public override string name { get => gameObjectField.name; set => gameObjectField.name = value; }
        public string tag { get => gameObjectField.tag; set => gameObjectField.tag = value; }
        public T GetComponent<T>() => gameObjectField.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>This object and its active descendants, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            void Walk(Transform t, bool self)
            {
                if (!self && !t.gameObject.activeSelf) return;
                found.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
                foreach (Transform child in t.children.ToList()) Walk(child, false);
            }
            Walk(transform, true);
            return found.ToArray();
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// Only direct children are matched, by exact name, in this stub, unlike Unity, which also
        /// accepts a slash-separated path to deeper descendants.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public void SetSiblingIndex(int i)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Mathf.Clamp(i, 0, _parent.children.Count), this);
        }

        /// <summary>Keeps the world pose.</summary>
        public void SetParent(Transform p)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            rotation = rot;
            position = pos;
            _localScale = p == null ? scale : Divide(scale, p.lossyScale);
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(_localRotation) * (v - _localPosition), _localScale);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        /// <summary>Turns about the object's own axes.</summary>
        public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);
        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position, Vector3.up);
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// anchoredPosition is a plain field in this stub that neither moves nor reads the
        /// transform, unlike Unity, where it sets the position relative to the anchors.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// The rect is centred on the object and sized from sizeDelta alone in this stub, unlike
        /// Unity, where the pivot places the rect and stretched anchors change its size.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                    mb.SendMessageTo(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return messages[(type, name)] = m;
        }

        /// <summary>Calls the named method if the script has one; an exception is printed and the loop goes on.</summary>
        internal void SendMessageTo(string method, params object[] args)
        {
            MethodInfo m = FindMessage(GetType(), method);
            if (m == null) return;
            try
            {
                object result = m.Invoke(this, m.GetParameters().Length == args.Length ? args : new object[0]);
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
        }

        public static void print(object message) => Debug.Log(message);

        public void Invoke(string method, float time) => Engine.invokes.Add(new Engine.Pending(this, method, Time.time + time, -1));
        public void InvokeRepeating(string method, float time, float rate) => Engine.invokes.Add(new Engine.Pending(this, method, Time.time + time, rate));
        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(p => p.owner == this && p.method == method);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(new Coroutine(this, routine, null));
        public Coroutine StartCoroutine(string method, object value)
        {
            MethodInfo m = FindMessage(GetType(), method);
            return Engine.Start(new Coroutine(this, (IEnumerator)m.Invoke(this, new[] { value }), method));
        }
        public void StopCoroutine(string method) => Engine.routines.ForEach(r => { if (r.owner == this && r.name == method) r.done = true; });
        public void StopAllCoroutines() => Engine.routines.ForEach(r => { if (r.owner == this) r.done = true; });
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal float resumeAt;
        internal Coroutine waitFor;
        internal int lastFrame;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            this.owner = owner; this.name = name; stack.Push(routine);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

// Stand-in for Unity's object model: objects found by name are made when first found, and
// components are added when first asked for (there are no scene files here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c && c.gameObject) c.gameObject.RemoveComponent(c);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.Root.gameObject.persistent = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in GameObject.All())
            {
                var c = go.Existing(type);
                if (c != null) return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        internal bool persistent;
        internal bool asset;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, null) { }

        internal GameObject(string name, Transform parent, bool asset = false)
        {
            this.name = name;
            this.asset = asset;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            if (parent != null) transform.parent = parent;
            else if (!asset) Engine.Roots.Add(this);
        }

        internal static IEnumerable<GameObject> All()
        {
            foreach (var root in Engine.Roots.ToList())
                foreach (var go in root.transform.Tree()) yield return go.gameObject;
        }

        /// <summary>Finds the object at this path ("a/b" is b under a), making what is missing.</summary>
        public static GameObject Find(string path)
        {
            var found = Engine.Lookup(path);
            if (found != null) return found;
            string[] parts = path.Split('/');
            var start = All().FirstOrDefault(g => g.name == parts[0]) ?? new GameObject(parts[0]);
            return parts.Length > 1 ? start.transform.Find(string.Join("/", parts.Skip(1))).gameObject : start;
        }

        public void SetActive(bool value) => activeSelf = value;

        internal Component Existing(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));

        internal IEnumerable<Component> Components => components;

        public Component GetComponent(Type type) => Existing(type) ?? AddComponent(type);

        public Component GetComponent(string type)
        {
            var t = Engine.FindType(type);
            return t == null ? null : GetComponent(t);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal void Attach(Component c)
        {
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.Behaviours.Add(b);
                Engine.Guard(() => b.CallMessage("Awake"));
            }
        }

        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
            c.destroyed = true;
            if (c is MonoBehaviour b) Engine.Forget(b);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (var c in components.ToList()) RemoveComponent(c);
            destroyed = true;
            if (transform.parent != null) transform.parent.children.Remove(transform);
            Engine.Roots.Remove(this);
        }

        /// <summary>A copy with copies of its components and children, as Instantiate makes.</summary>
        internal GameObject Clone(Transform parent, string name)
        {
            var copy = new GameObject(name, parent);
            foreach (var c in components.Where(c => !(c is Transform)))
                copy.Attach(c.Copy());
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (var child in transform.children.ToList()) child.gameObject.Clone(copy.transform, child.gameObject.name);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name ?? base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }

        internal void Attach(GameObject go) => gameObject = go;

        internal Component Copy()
        {
            var c = (Component)MemberwiseClone();
            foreach (var f in AllFields(GetType()))
                if (f.GetValue(c) is IList list && f.FieldType.IsGenericType && !f.IsInitOnly)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType, list));
            c.destroyed = false;
            if (c is MonoBehaviour b) b.started = false;
            return c;
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position { get => localPosition; set => localPosition = value; }
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public int childCount => children.Count;

        public Transform parent
        {
            get => _parent;
            set
            {
                if (_parent != null) _parent.children.Remove(this);
                else Engine.Roots.Remove(gameObject);
                _parent = value;
                if (value != null) value.children.Add(this);
                else if (!gameObject.asset) Engine.Roots.Add(gameObject);
            }
        }

        internal Transform Root => _parent == null ? this : _parent.Root;

        internal Transform Child(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        internal IEnumerable<Transform> Tree()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var t in c.Tree()) yield return t;
        }

        /// <summary>The child at this path, made when missing.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var p in path.Split('/'))
                t = t.Child(p) ?? Loose(p, t) ?? new GameObject(p, t).transform;
            return t;
        }

        /// <summary>An object made loose by a bare-name Find, asked for now under a parent: it is
        /// the same object (a scene names it once), so it moves there.</summary>
        static Transform Loose(string name, Transform under)
        {
            var go = Engine.Roots.FirstOrDefault(g => g.name == name && g.name != "UI Root" && g.transform != under.Root);
            if (go != null) go.transform.parent = under;
            return go?.transform;
        }

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal bool Live => !destroyed && enabled && gameObject != null && gameObject.activeInHierarchy;

        internal void CallMessage(string method)
        {
            var m = FindMethod(method);
            if (m == null) return;
            var result = m.Invoke(this, null);
            if (result is IEnumerator e) StartCoroutine(e);
        }

        internal void RunStart() => CallMessage("Start");

        MethodInfo FindMethod(string method)
        {
            for (var t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 0);
                if (m != null) return m;
            }
            return null;
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public void StopAllCoroutines() => Engine.StopRoutines(this);
        public void Invoke(string method, float time) => Engine.Invoke(this, method, time, 0);
        public void InvokeRepeating(string method, float time, float repeatRate) => Engine.Invoke(this, method, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this);
    }
}

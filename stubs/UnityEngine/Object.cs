// A plain stand-in for the Unity engine, not the engine: Object, GameObject, Component and the attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models engine objects whose destroyed flag makes them compare equal to null, game objects
    /// that keep their own component lists plus a global list searched by Find, and Instantiate,
    /// which copies a hierarchy object by object into a map from source to copy, remaps references
    /// inside the copy through that map, sets position and rotation, and only then calls Awake on
    /// the active copies.
    /// </summary>
    public class Object
    {
        static int s_NextId;
        int m_InstanceId = ++s_NextId;
        internal void AssignNewId() => m_InstanceId = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && IsNull(this));
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- creation and destruction ----
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            // Outside a frame (Engine.InFrame false), a zero delay destroys the object at once in
            // this stub, unlike Unity, which always delays destruction until after the current
            // Update loop.
            if (t <= 0f && !Engine.InFrame) { Engine.DestroyNow(obj); return; }
            Engine.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            // allowDestroyingAssets is ignored here, unlike Unity, which refuses to destroy an
            // asset unless that argument is true.
            Engine.DestroyNow(obj);
        }

    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            s_All.Add(this);
            if (withTransform) AttachComponent(new Transform(), false);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public int layer { get; set; }

        // ---- activation ----
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform?.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        /// <summary>The Unity 4 shortcut: reads as activeInHierarchy, writes as SetActive.</summary>
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was && !now) Engine.OnDeactivated(this);
            if (!was && now) Engine.OnActivated(this);
        }
        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a concrete component type");
                return null;
            }
            if (type == typeof(Transform)) return m_Transform;
            // Like the engine, a second renderer, camera, animation or text mesh is refused.
            foreach (Type single in new[] { typeof(Renderer), typeof(Camera), typeof(Animation), typeof(TextMesh) })
                if (single.IsAssignableFrom(type) && GetComponent(single) != null)
                {
                    Debug.LogWarning("Can't add component '" + type.Name + "' to " + name + " because such a component is already added to the game object!");
                    return null;
                }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c, true);
            return c;
        }
        internal void AttachComponent(Component c, bool awake)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Transform t) m_Transform = t;
            if (c is Behaviour b) Engine.Register(b);
            if (awake && c is MonoBehaviour mb && activeInHierarchy) Engine.Awake(mb);
        }
        internal void DetachComponent(Component c) => m_Components.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public Component GetComponentInChildren(Type type)
        {
            foreach (Transform t in m_Transform.SelfAndDescendants())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var res = new List<Component>();
            foreach (Transform t in m_Transform.SelfAndDescendants())
                if (includeInactive || t.gameObject.activeInHierarchy) res.AddRange(t.gameObject.GetComponents(type));
            return res.ToArray();
        }
        // ---- Unity 4 shortcuts ----
        public Animation animation => GetComponent<Animation>();
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Camera camera => GetComponent<Camera>();

        /// <summary>No curves are kept, so sampling moves nothing.</summary>
        public void SampleAnimation(AnimationClip clip, float time) { clip?.SampleAnimation(this, time); }

        // ---- finding ----
        /// <summary>By name, or by a "/root/child" (or "parent/child") path; active objects only.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_All)
            {
                if (go.m_Destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && rooted && t.parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public Animation animation => m_GameObject.animation;
        public Renderer renderer => m_GameObject.renderer;
        public Collider collider => m_GameObject.collider;
        public Camera camera => m_GameObject.camera;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal int m_Order;
        bool m_Enabled = true;
        /// <summary>
        /// The setter only stores the flag, while Unity calls OnEnable or OnDisable right away when
        /// the enabled state of a behaviour on an active object changes.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    // ---- attributes ----
    /// <summary>AddComponent adds the required component first when the object has none.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    /// <summary>Instantiate: a deep copy of a GameObject hierarchy with its components.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)MemberwiseCloneOf(original);
                copy.name = original.name + "(Clone)";
                copy.AssignNewId();
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(srcGo.transform, null, map);
            root.name = srcGo.name + "(Clone)";
            // Unity remaps references to objects inside the copied hierarchy to their copies.
            foreach (var kv in map)
                if (kv.Value is Component c && !(c is Transform)) Remap(c, map);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (var kv in map)
                if (kv.Value is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Engine.Awake(mb);
            if (original is GameObject) return root;
            return map[original];
        }

        static GameObject CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject sgo = src.gameObject;
            var go = new GameObject(sgo.name, false) { layer = sgo.layer };
            go.m_ActiveSelf = sgo.m_ActiveSelf;
            map[sgo] = go;
            foreach (Component c in sgo.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                Component copy;
                if (c is Transform st)
                {
                    var t = new Transform();
                    t.CopyLocalFrom(st);
                    copy = t;
                }
                else
                {
                    // MemberwiseClone copies every field, private and non-serialized ones
                    // included, and leaves referenced lists and other reference objects shared
                    // with the source, unlike Unity's Instantiate, which copies only serialized
                    // fields.
                    copy = (Component)MemberwiseCloneOf(c);
                    copy.m_Destroyed = false;
                    copy.AssignNewId();
                    if (copy is Behaviour b) Engine.ResetLifecycle(b);
                    if (copy is IClonedComponent cc) cc.OnCloned();
                }
                map[c] = copy;
                go.AttachComponent(copy, false);
            }
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (Transform child in src.m_Children.ToArray()) if (!child.m_Destroyed) CopyTree(child, go.transform, map);
            return go;
        }

        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCloneOf(object o) => s_MemberwiseClone.Invoke(o, null);

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        var v = f.GetValue(c) as Object;
                        if (!ReferenceEquals(v, null) && map.TryGetValue(v, out Object nv)) f.SetValue(c, nv);
                    }
                    else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var arr = f.GetValue(c) as Array;
                        if (arr == null) continue;
                        Array copy = null;
                        for (int i = 0; i < arr.Length; i++)
                        {
                            var v = arr.GetValue(i) as Object;
                            if (!ReferenceEquals(v, null) && map.TryGetValue(v, out Object nv))
                            {
                                if (copy == null) { copy = (Array)arr.Clone(); f.SetValue(c, copy); }
                                copy.SetValue(nv, i);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>Engine components holding per-instance state implement this to copy it on Instantiate.</summary>
    internal interface IClonedComponent { void OnCloned(); }
}

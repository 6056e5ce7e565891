// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
// Lifecycle, cloning and destruction live in Engine.cs; this file holds the types the scripts see.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name = "";

        /// <summary>
        /// Reading or writing the name of a destroyed object still works here on the stored string,
        /// while Unity throws a MissingReferenceException when a destroyed object is accessed.
        /// </summary>
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) { m_Name = value; }

        // Unity's "fake null": a destroyed object equals null and converts to false.
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.m_Destroyed, bn = (object)b == null || b.m_Destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && !o.m_Destroyed;
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null) return false;
            return this == o;
        }
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, true, position, rotation);
        public static void Destroy(Object obj) => Engine.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_DontDestroy = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>(4);
        internal bool m_ActiveSelf = true, m_ActiveInHierarchy = true, m_DontDestroy, m_Dying;

        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, (Transform)null, false) { }
        public GameObject(string name, params Type[] components)
            : this(name, null, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
                if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // Creates the object (and its Transform) as a child of parent, or as a new root.
        internal GameObject(string name, Transform parent, bool rect)
        {
            m_Name = name ?? "";
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Transform.m_Awoken = true;
            m_Components.Add(m_Transform);
            if (parent == null) Engine.s_Roots.Add(this);
            else
            {
                m_Transform.m_Parent = parent;
                parent.m_Children.Add(m_Transform);
                m_ActiveInHierarchy = parent.gameObject.m_ActiveInHierarchy;
            }
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveInHierarchy;

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_Transform)) return m_Transform;
                throw new InvalidOperationException("A RectTransform must be given when the GameObject is created: new GameObject(name, typeof(RectTransform))");
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Engine.s_Defer == 0 && m_ActiveInHierarchy) Engine.Awaken(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            c.OnAttach();
        }

        public T GetComponent<T>()
        {
            for (int i = 0; i < m_Components.Count; i++)
                if (m_Components[i] is T t && !m_Components[i].m_Destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.m_ActiveInHierarchy) return;
            foreach (Component c in go.m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, includeInactive, list);
        }

        // "/a/b/c" is anchored at a root; "a/b" matches anywhere; a bare name finds any active object with that name.
        // Empty segments (a trailing '/') are ignored. Only active objects are found.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            List<GameObject> roots = Engine.s_Roots;
            for (int i = 0; i < roots.Count; i++)
            {
                GameObject r = roots[i];
                if (!r.m_ActiveInHierarchy || r.m_Destroyed) continue;
                GameObject found = name[0] == '/' ? (r.m_Name == parts[0] ? Match(r, parts, 1) : null) : Search(r, parts);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject Search(GameObject go, string[] parts)
        {
            if (go.m_Name == parts[0])
            {
                GameObject m = Match(go, parts, 1);
                if (m != null) return m;
            }
            foreach (Transform t in go.m_Transform.m_Children)
            {
                if (!t.m_GameObject.m_ActiveInHierarchy) continue;
                GameObject m = Search(t.m_GameObject, parts);
                if (m != null) return m;
            }
            return null;
        }

        static GameObject Match(GameObject go, string[] parts, int i)
        {
            if (i == parts.Length) return go;
            foreach (Transform t in go.m_Transform.m_Children)
            {
                GameObject c = t.m_GameObject;
                if (c.m_ActiveInHierarchy && c.m_Name == parts[i])
                {
                    GameObject m = Match(c, parts, i + 1);
                    if (m != null) return m;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnableSent;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject != null ? m_GameObject.m_Transform : null;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        internal override string GetName() => m_GameObject != null ? m_GameObject.m_Name : m_Name;
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.m_Name = value; else m_Name = value; }

        internal virtual bool IsEnabled => true;
        internal virtual void OnAttach() { }
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        internal override bool IsEnabled => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || !m_Awoken || m_GameObject == null || !m_GameObject.m_ActiveInHierarchy) return;
                if (value && !m_EnableSent) Engine.Enable(this);
                else if (!value && m_EnableSent) Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.m_ActiveInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal int m_Coroutines;
        internal Engine.Messages m_Messages;

        internal Engine.Messages Messages => m_Messages ?? (m_Messages = Engine.Messages.For(GetType()));

        // Runs the routine up to its first yield now; null (and a warning) when the object is inactive.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_Destroyed || m_GameObject == null || !m_GameObject.m_ActiveInHierarchy)
            {
                // Unity reports this case as an error, not as a warning.
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }

        public void StopAllCoroutines() => Engine.StopRoutines(this);

        // Stops one routine of this behaviour; a finished one or null does nothing.
        public void StopCoroutine(Coroutine routine) => Engine.StopRoutine(this, routine);
    }
}

// Stand-in for the Unity engine: the player loop. Frames on a simulated clock, lifecycle messages found by
// reflection, coroutines, scenes built in code, Instantiate (deep clone) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
        internal bool m_Done;
        internal int m_Kind, m_Frame;   // kind: 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine/operation
        internal double m_Until;
        internal object m_Target;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal int m_Frames;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Engine
    {
        /// <summary>
        /// Each Frame passes this fixed step to Time.Advance, so frame time here does not follow
        /// the wall clock as it does in Unity.
        /// </summary>
        public static float FrameTime = 0.05f;
        public static string SaveFolder;
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested { get; private set; }

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Updates = new List<MonoBehaviour>(), s_LateUpdates = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Starts = new List<MonoBehaviour>(), s_Kept = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static int s_Defer, s_Frame;   // s_Defer > 0: a scene is being built or a clone made, Awake waits
        static bool s_InFrame, s_EndOfFrame, s_Dirty;
        static string s_PendingScene;

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        public static List<GameObject> Roots() => new List<GameObject>(s_Roots);

        // Destroys the current scene's roots (not DontDestroyOnLoad ones), builds the scene with Awake deferred,
        // then sends Awake/OnEnable to every active object, parents before children, in creation order.
        public static void LoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            PlayerPrefs.EnsureLoaded();
            foreach (GameObject r in s_Roots.ToArray()) if (!r.m_DontDestroy) DestroyNow(r);
            s_Defer++;
            try { build(); }
            catch (Exception e) { LogException(e, "building scene " + name); }
            finally { s_Defer--; }
            if (s_Defer == 0) foreach (GameObject r in s_Roots.ToArray()) AwakenTree(r);
        }

        // Application.LoadLevel: inside a frame the load happens at its end, as Unity does.
        internal static void LoadLater(string name)
        {
            if (s_InFrame) s_PendingScene = name;
            else LoadScene(name);
        }

        internal static AsyncOperation LoadAsync(string name)
        {
            var op = new AsyncOperation { m_Scene = name };
            s_Loads.Add(op);
            return op;
        }

        public static void Run(float seconds)
        {
            if (FrameTime <= 0f) throw new InvalidOperationException("Engine.FrameTime must be positive");
            double end = Time.s_Unscaled + seconds - 1e-6;
            while (Time.s_Unscaled < end && !QuitRequested) Frame();
        }

        public static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("Engine.Frame called from inside a frame");
            s_InFrame = true;
            s_EndOfFrame = false;
            try
            {
                s_Frame++;
                Time.Advance(FrameTime);
                Input.NewFrame();
                for (int i = 0; i < s_Loads.Count; i++)
                {
                    AsyncOperation op = s_Loads[i];
                    // Every async load here completes on its fourth frame, whatever the scene's
                    // size: progress reads 0.3, 0.6 and 0.9 after frames one to three. On frame
                    // four the scene is built inside the frame and progress becomes 1. Unity
                    // instead loads in the background over real time.
                    if (++op.m_Frames < 4) { op.progress = Math.Min(0.9f, 0.3f * op.m_Frames); continue; }
                    s_Loads.RemoveAt(i--);
                    LoadScene(op.m_Scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
                RunStarts();
                int n = s_Updates.Count;
                for (int i = 0; i < n; i++)
                {
                    MonoBehaviour b = s_Updates[i];
                    if (!b.m_Destroyed && b.m_Enabled && b.m_GameObject.m_ActiveInHierarchy) Call(b, b.m_Messages.Update, "Update");
                }
                RunRoutines(false);
                Animation.Step(Time.deltaTime);
                n = s_LateUpdates.Count;
                for (int i = 0; i < n; i++)
                {
                    MonoBehaviour b = s_LateUpdates[i];
                    if (!b.m_Destroyed && b.m_Enabled && b.m_GameObject.m_ActiveInHierarchy) Call(b, b.m_Messages.LateUpdate, "LateUpdate");
                }
                // Destroy takes effect after the frame's updates, before the trigger contacts (the next frame's physics).
                DestroyPending();
                Physics.Step();
                s_EndOfFrame = true;
                RunRoutines(true);
                DestroyPending();
                if (s_PendingScene != null)
                {
                    string scene = s_PendingScene;
                    s_PendingScene = null;
                    LoadScene(scene);
                }
                Compact();
                PlayerPrefs.Flush();
            }
            finally
            {
                s_InFrame = false;
                s_EndOfFrame = false;
            }
        }

        // Application.Quit: OnApplicationQuit to the behaviours of active objects, then QuitRequested.
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour b in LiveBehaviours())
                if (!b.m_Destroyed && b.Messages.OnApplicationQuit != null) Call(b, b.m_Messages.OnApplicationQuit, "OnApplicationQuit");
            PlayerPrefs.Flush();
        }

        // The application going to the background (true) or coming back (false).
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                Action<MonoBehaviour, bool> m = b.Messages.OnApplicationPause;
                if (b.m_Destroyed || m == null) continue;
                try { m(b, paused); }
                catch (Exception e) { LogException(e, b.GetType().Name + ".OnApplicationPause"); }
            }
            PlayerPrefs.Flush();
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject r in s_Roots) CollectLive(r, list);
            return list;
        }

        static void CollectLive(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.m_ActiveInHierarchy) return;
            foreach (Component c in go.m_Components) if (c is MonoBehaviour b && b.m_Awoken) list.Add(b);
            foreach (Transform t in go.m_Transform.m_Children) CollectLive(t.m_GameObject, list);
        }

        // Every object goes at once (no messages); the clock, input, quit flag and services start over.
        public static void Reset()
        {
            PlayerPrefs.Flush();
            foreach (GameObject r in s_Roots)
            {
                var all = new List<GameObject>();
                Subtree(r, all);
                foreach (GameObject g in all) Kill(g);
            }
            foreach (Coroutine c in s_Routines) c.m_Done = true;
            s_Roots.Clear(); s_Updates.Clear(); s_LateUpdates.Clear(); s_Starts.Clear();
            s_Routines.Clear(); s_ToDestroy.Clear(); s_Loads.Clear();
            s_PendingScene = null;
            s_Defer = 0; s_Frame = 0; s_Dirty = false;
            QuitRequested = false;
            Physics.Clear(); Animation.s_All.Clear(); Camera.s_All.Clear();
            Time.Reset(); Input.Clear(); EventSystems.EventSystem.PointerOverUI = false; Screen.Reset(); QualitySettings.Reset(); RenderSettings.Reset();
            AudioListener.volume = 1f;
            Resources.Clear();
            PlayerPrefs.Load();
        }

        // ---- lifecycle ----

        internal static void Call(MonoBehaviour b, Action<MonoBehaviour> a, string what)
        {
            try { a(b); }
            catch (Exception e) { LogException(e, b.GetType().Name + "." + what); }
        }

        internal static void LogException(Exception e, string where)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            var sb = new StringBuilder();
            sb.Append(e.GetType().Name).Append(" in ").Append(where).Append(": ").Append(e.Message);
            string[] lines = (e.StackTrace ?? "").Split('\n');
            for (int i = 0; i < lines.Length && i < 6; i++) sb.Append('\n').Append(lines[i].TrimEnd());
            Debug.LogError(sb.ToString());
        }

        internal static void Awaken(Component c)
        {
            c.m_Awoken = true;
            if (c is MonoBehaviour b)
            {
                Messages m = b.Messages;
                if (m.Awake != null) Call(b, m.Awake, "Awake");
                if (b.m_Destroyed) return;
                if (m.Start != null || m.Update != null || m.LateUpdate != null) s_Starts.Add(b);
            }
            if (!c.m_Destroyed && !c.m_EnableSent && c.IsEnabled && c.m_GameObject.m_ActiveInHierarchy) Enable(c);
        }

        internal static void Enable(Component c)
        {
            c.m_EnableSent = true;
            if (c is MonoBehaviour b) { if (b.Messages.OnEnable != null) Call(b, b.m_Messages.OnEnable, "OnEnable"); }
            else c.OnEngineEnable();
        }

        internal static void Disable(Component c)
        {
            c.m_EnableSent = false;
            if (c is MonoBehaviour b) { if (b.Messages.OnDisable != null) Call(b, b.m_Messages.OnDisable, "OnDisable"); }
            else c.OnEngineDisable();
        }

        // Awake (when first active) or OnEnable to each component of an object that became active.
        static void SendActivate(GameObject o)
        {
            List<Component> comps = o.m_Components;
            for (int i = 0; i < comps.Count; i++)
            {
                if (!o.m_ActiveInHierarchy || o.m_Destroyed) return;
                Component c = comps[i];
                if (c.m_Destroyed) continue;
                if (!c.m_Awoken) { if (s_Defer == 0) Awaken(c); }
                else if (!c.m_EnableSent && c.IsEnabled) Enable(c);
            }
        }

        static void SendDeactivate(GameObject o)
        {
            List<Component> comps = o.m_Components;
            for (int i = 0; i < comps.Count; i++)
            {
                if (o.m_ActiveInHierarchy) return;
                Component c = comps[i];
                if (c.m_EnableSent) Disable(c);
                if (c is MonoBehaviour b) StopRoutines(b);
            }
        }

        // Called after activeSelf or the parent changed: flags the subtree first, then sends the messages.
        internal static void RefreshActive(GameObject go)
        {
            Transform p = go.m_Transform.m_Parent;
            bool want = go.m_ActiveSelf && (p == null || p.m_GameObject.m_ActiveInHierarchy);
            if (want == go.m_ActiveInHierarchy) return;
            var list = new List<GameObject>();
            Flag(go, want, list);
            foreach (GameObject o in list)
            {
                if (want) SendActivate(o);
                else SendDeactivate(o);
            }
        }

        static void Flag(GameObject go, bool value, List<GameObject> list)
        {
            go.m_ActiveInHierarchy = value;
            list.Add(go);
            foreach (Transform t in go.m_Transform.m_Children)
                if (t.m_GameObject.m_ActiveSelf && t.m_GameObject.m_ActiveInHierarchy != value) Flag(t.m_GameObject, value, list);
        }

        static void AwakenTree(GameObject go)
        {
            if (go.m_Destroyed || !go.m_ActiveInHierarchy) return;
            SendActivate(go);
            List<Transform> kids = go.m_Transform.m_Children;
            if (kids.Count == 0) return;
            foreach (Transform t in kids.ToArray())
                if (ReferenceEquals(t.m_Parent, go.m_Transform)) AwakenTree(t.m_GameObject);
        }

        static void RunStarts()
        {
            for (int i = 0; i < s_Starts.Count; i++)
            {
                MonoBehaviour b = s_Starts[i];
                if (b.m_Destroyed || b.m_Started) continue;
                if (!b.m_Enabled || !b.m_GameObject.m_ActiveInHierarchy) { s_Kept.Add(b); continue; }
                b.m_Started = true;
                Messages m = b.Messages;
                if (m.Update != null) s_Updates.Add(b);
                if (m.LateUpdate != null) s_LateUpdates.Add(b);
                if (m.Start != null) Call(b, m.Start, "Start");
            }
            s_Starts.Clear();
            s_Starts.AddRange(s_Kept);
            s_Kept.Clear();
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Routine = routine, m_Owner = owner };
            owner.m_Coroutines++;
            s_Routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour b)
        {
            if (b.m_Coroutines == 0) return;
            for (int i = 0; i < s_Routines.Count; i++)
            {
                Coroutine c = s_Routines[i];
                if (!c.m_Done && ReferenceEquals(c.m_Owner, b)) Finish(c);
            }
        }

        internal static void StopRoutine(MonoBehaviour b, Coroutine c)
        {
            if (c != null && !c.m_Done && ReferenceEquals(c.m_Owner, b)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Owner.m_Coroutines--;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e)
            {
                more = false;
                LogException(e, "coroutine of " + c.m_Owner.GetType().Name);
            }
            if (c.m_Done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            c.m_Frame = s_Frame;
            c.m_Target = null;
            if (y is WaitForSeconds w) { c.m_Kind = 1; c.m_Until = Time.s_Time + w.m_Seconds; }
            else if (y is WaitForEndOfFrame) { c.m_Kind = 2; if (!s_InFrame || s_EndOfFrame) c.m_Frame++; }
            else if (y is Coroutine || y is AsyncOperation) { c.m_Kind = 3; c.m_Target = y; }
            else if (y is IEnumerator e) { c.m_Kind = 3; c.m_Target = c.m_Owner.StartCoroutine(e); }
            else c.m_Kind = 0;
        }

        static void RunRoutines(bool endOfFrame)
        {
            int n = s_Routines.Count;
            for (int i = 0; i < (endOfFrame ? s_Routines.Count : n); i++)
            {
                Coroutine c = s_Routines[i];
                if (c.m_Done) continue;
                bool ready;
                if (endOfFrame) ready = c.m_Kind == 2 && c.m_Frame <= s_Frame;
                else if (c.m_Kind == 2 || s_Frame <= c.m_Frame) ready = false;
                else if (c.m_Kind == 1) ready = Time.s_Time >= c.m_Until - 1e-5;
                else if (c.m_Kind == 3) ready = c.m_Target is Coroutine o ? o.m_Done : !(c.m_Target is AsyncOperation a) || a.isDone;
                else ready = true;
                if (ready) Step(c);
            }
        }

        // ---- destruction ----

        internal static void DestroyLater(Object o)
        {
            if ((object)o != null && !o.m_Destroyed) s_ToDestroy.Add(o);
        }

        // Carries out the Destroys asked for so far (those they cause too).
        static void DestroyPending()
        {
            for (int i = 0; i < s_ToDestroy.Count; i++) DestroyNow(s_ToDestroy[i]);
            s_ToDestroy.Clear();
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.m_Destroyed) return;
            if (o is GameObject go)
            {
                if (go.m_Dying) return;
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (GameObject g in all) g.m_Dying = true;
                foreach (GameObject g in all)
                    for (int i = 0; i < g.m_Components.Count; i++) Unhook(g.m_Components[i]);
                Transform p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
                else s_Roots.Remove(go);
                foreach (GameObject g in all) Kill(g);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                Unhook(c);
                c.m_Destroyed = true;
                c.m_GameObject?.m_Components.Remove(c);
                s_Dirty = true;
            }
            else o.m_Destroyed = true;
        }

        static void Unhook(Component c)
        {
            if (c.m_Destroyed) return;
            if (c.m_EnableSent) Disable(c);
            if (c is MonoBehaviour b)
            {
                StopRoutines(b);
                if (b.m_Awoken && b.Messages.OnDestroy != null) Call(b, b.m_Messages.OnDestroy, "OnDestroy");
            }
        }

        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.m_Transform.m_Children) Subtree(t.m_GameObject, list);
        }

        static void Kill(GameObject g)
        {
            g.m_Destroyed = true;
            g.m_ActiveInHierarchy = false;
            foreach (Component c in g.m_Components) c.m_Destroyed = true;
            s_Dirty = true;
        }

        static void Compact()
        {
            s_Routines.RemoveAll(c => c.m_Done);
            if (!s_Dirty) return;
            s_Dirty = false;
            s_Updates.RemoveAll(b => b.m_Destroyed);
            s_LateUpdates.RemoveAll(b => b.m_Destroyed);
            s_Starts.RemoveAll(b => b.m_Destroyed);
            Physics.Compact();
            Animation.s_All.RemoveAll(a => a.m_Destroyed);
            Camera.s_All.RemoveAll(a => a.m_Destroyed);
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, bool pose, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null) return (T)CloneAsset(original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            s_Defer++;
            try
            {
                clone = CloneTree(src, null, map);
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (!(kv.Key is Transform) && kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
                Transform t = clone.m_Transform;
                t.localPosition = pose ? position : src.m_Transform.position;
                t.localRotation = pose ? rotation : src.m_Transform.rotation;
                clone.m_Name = src.m_Name + "(Clone)";
            }
            finally { s_Defer--; }
            if (s_Defer == 0) AwakenTree(clone);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            Transform st = src.m_Transform;
            var go = new GameObject(src.m_Name, parent, st is RectTransform);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_ActiveInHierarchy = src.m_ActiveSelf && (parent == null || parent.m_GameObject.m_ActiveInHierarchy);
            Transform t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
            map[src] = go;
            map[st] = t;
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                Component c = src.m_Components[i];
                if (c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children) CloneTree(child.m_GameObject, t, map);
            return go;
        }

        static Object CloneAsset(Object src)
        {
            Object copy;
            if (src is Material m) copy = new Material(m);
            else
            {
                copy = (Object)Activator.CreateInstance(src.GetType(), true);
                CopyFields(src, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            }
            copy.m_Name = src.m_Name + "(Clone)";
            return copy;
        }

        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        // Unity's serialization rule: public (not [NonSerialized]) or [SerializeField] fields of serializable kinds.
        static List<FieldInfo> SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            for (Type k = type; k != null && k != typeof(Object); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (Serializable(f.FieldType)) list.Add(f);
                }
            s_Fields[type] = list;
            return list;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
            return (t.IsValueType || (t.IsClass && !t.IsAbstract)) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Element(Type e) =>
            !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            Type t = v.GetType();
            if (v is IList l && t.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in l) r.Add(CopyValue(e, map, depth));
                return r;
            }
            if (t.IsValueType) return v;
            if (depth >= 7) return null;
            object copy = Activator.CreateInstance(t, true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // ---- lifecycle message lookup (once per type) ----

        internal sealed class Messages
        {
            internal Action<MonoBehaviour> Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationQuit;
            internal Action<MonoBehaviour, bool> OnApplicationPause;
            internal Action<MonoBehaviour, Collider> OnTriggerEnter, OnTriggerExit;

            static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

            internal static Messages For(Type t)
            {
                if (s_Cache.TryGetValue(t, out Messages m)) return m;
                m = new Messages
                {
                    Awake = Make0(t, "Awake"), Start = Make0(t, "Start"), Update = Make0(t, "Update"),
                    LateUpdate = Make0(t, "LateUpdate"), OnEnable = Make0(t, "OnEnable"), OnDisable = Make0(t, "OnDisable"),
                    OnDestroy = Make0(t, "OnDestroy"), OnApplicationQuit = Make0(t, "OnApplicationQuit"),
                    OnApplicationPause = Make1<bool>(t, "OnApplicationPause"),
                    OnTriggerEnter = Make1<Collider>(t, "OnTriggerEnter"), OnTriggerExit = Make1<Collider>(t, "OnTriggerExit"),
                };
                s_Cache[t] = m;
                return m;
            }

            static MethodInfo Find(Type t, string name, Type[] args)
            {
                for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                {
                    MethodInfo mi = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                    // A message method that returns a value is found but not called here, and the
                    // search stops at it. This means an IEnumerator Start never runs, whereas
                    // Unity starts such a Start as a coroutine.
                    if (mi != null) return mi.ReturnType == typeof(void) && !mi.ContainsGenericParameters ? mi : null;
                }
                return null;
            }

            static Action<MonoBehaviour> Make0(Type t, string name)
            {
                MethodInfo mi = Find(t, name, Type.EmptyTypes);
                if (mi == null) return null;
                MethodInfo open = typeof(Messages).GetMethod(nameof(Open0), BindingFlags.NonPublic | BindingFlags.Static);
                return (Action<MonoBehaviour>)open.MakeGenericMethod(mi.DeclaringType).Invoke(null, new object[] { mi });
            }

            static Action<MonoBehaviour, A> Make1<A>(Type t, string name)
            {
                MethodInfo mi = Find(t, name, new[] { typeof(A) });
                if (mi == null) return null;
                MethodInfo open = typeof(Messages).GetMethod(nameof(Open1), BindingFlags.NonPublic | BindingFlags.Static);
                return (Action<MonoBehaviour, A>)open.MakeGenericMethod(mi.DeclaringType, typeof(A)).Invoke(null, new object[] { mi });
            }

            static Action<MonoBehaviour> Open0<T>(MethodInfo mi) where T : class
            {
                var d = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), mi);
                return b => d((T)(object)b);
            }

            static Action<MonoBehaviour, A> Open1<T, A>(MethodInfo mi) where T : class
            {
                var d = (Action<T, A>)Delegate.CreateDelegate(typeof(Action<T, A>), mi);
                return (b, a) => d((T)(object)b, a);
            }
        }
    }
}

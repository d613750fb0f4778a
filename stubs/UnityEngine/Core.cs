// Stand-in for Unity's object model and frame loop: objects, components, the life cycle, coroutines,
// Invoke, transforms, Time, Input, Debug, Application and scene loading. The host drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int next_id;
        readonly int id = ++next_id;
        internal bool destroyed;
        string _name = "";
        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return id; }

        /// <summary>
        /// Any destroyed object counts as null here, so two different destroyed objects compare
        /// equal; Unity compares two non-null references by instance ID, so they stay unequal
        /// there.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object o, float t = 0) { if (o) Engine.QueueDestroy(o, t); }
        public static void DestroyImmediate(Object o) { if (o) Engine.DestroyNow(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var live = Engine.Objects.Where(g => g.activeInHierarchy);
            if (typeof(T) == typeof(GameObject)) return live.Cast<T>().ToArray();
            return live.SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();
        }
    }

    public class GameObject : Object
    {
        public List<Component> components = new List<Component>();
        internal Transform _t;
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] comps)
        {
            this.name = name;
            _t = comps.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _t.go = this;
            components.Add(_t);
            Engine.objects.Add(this);
            foreach (var c in comps) if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }

        public Transform transform { get { return _t; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (_t.parent == null || _t.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Activation(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (type == typeof(RectTransform) && !(_t is RectTransform))
            {
                var rt = new RectTransform { go = this };
                rt.CopyFrom(_t);
                components[0] = rt;
                _t = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            Engine.InitSerialized(c, 0);
            components.Add(c);
            if (activeInHierarchy && !Engine.building) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(c => ((Object)(object)c)); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(c => c && t.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.OfType<T>().Where(c => ((Object)(object)c)).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> list, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (var c in g._t.children.ToArray()) Collect(c.gameObject, list, inactive);
        }

        /// <summary>
        /// Calls the method on every live MonoBehaviour even when the object is inactive, and says
        /// nothing when no component has it; Unity sends no messages to inactive objects and by
        /// default logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string method, object arg = null)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb) Engine.Call(mb, method, arg);
        }

        public static GameObject Find(string path)
        {
            var parts = path.TrimStart('/').Split('/');
            foreach (var g in Engine.Objects)
            {
                if (!g.activeInHierarchy) continue;
                Transform t = g._t;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
                if (i < 0 && (!path.StartsWith("/") || t == null)) return g;
            }
            return null;
        }
        /// <summary>
        /// A tag that no object carries gives an empty array, whether or not it is defined; Unity
        /// throws a UnityException for a tag missing from the tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go._t; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } }
        public bool CompareTag(string t) { return go.tag == t; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string method, object arg = null) { go.SendMessage(method, arg); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy) Engine.Call(mb, value ? "OnEnable" : "OnDisable", null, true);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal float wake_at;
        internal int frame;
        internal object waiting;
        internal bool done;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, on_enabled, started;

        public Coroutine StartCoroutine(string method, object arg = null)
        {
            var m = Engine.FindMethod(GetType(), method, arg == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
            var r = (IEnumerator)m.Invoke(this, arg == null ? null : new[] { arg });
            return Engine.Start(this, r, method);
        }
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine, null); }
        public void StopCoroutine(string method) { Engine.coroutines.ForEach(c => { if (c.owner == this && c.method == method) c.done = true; }); }
        public void StopCoroutine(IEnumerator routine) { Engine.coroutines.ForEach(c => { if (c.owner == this && c.routine == routine) c.done = true; }); }
        public void StopAllCoroutines() { Engine.coroutines.ForEach(c => { if (c.owner == this) c.done = true; }); }
        public void Invoke(string method, float time) { Engine.invokes.Add(new Engine.Timer { owner = this, method = method, at = Time.time + time }); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        /// <summary>
        /// These are plain fields, so a single part can be set in place (localPosition.x = 1); in
        /// Unity they are properties that return copies, and such an assignment does not compile.
        /// </summary>
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale;
            _parent = t._parent; children = t.children;
            if (_parent != null) _parent.children[_parent.children.IndexOf(t)] = this;
            foreach (var c in children) c._parent = this;
        }

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        /// <summary>
        /// Enumerates a copy of the child list, so children moved or removed during a foreach are
        /// all still visited; Unity's enumerator walks the live child indexes and skips some in
        /// that case.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? q : _parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(localRotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != go.activeInHierarchy) Engine.Activation(go, !was);
        }

        public void Translate(Vector3 t) { Translate(t, Space.Self); }
        public void Translate(Vector3 t, Space space) { position += space == Space.Self ? TransformDirection(t) : t; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space space) { Translate(new Vector3(x, y, z), space); }
        public void Translate(Vector3 t, Transform relativeTo) { position += relativeTo != null ? relativeTo.TransformDirection(t) : t; }
        public void Translate(float x, float y, float z, Transform relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 euler, Space space = Space.Self)
        {
            if (space == Space.Self) localRotation = localRotation * Quaternion.Euler(euler);
            else rotation = Quaternion.Euler(euler) * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
        public void LookAt(Vector3 target, Vector3 up)
        {
            var d = target - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, up);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
        public void SetSiblingIndex(int i)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Max(0, Math.Min(i, _parent.children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
    }

    public class RectTransform : Transform
    {
        // With centred anchors: the x and y of the local position.
        public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition.x = value.x; localPosition.y = value.y; } }
        public Vector2 sizeDelta;
    }

    public enum Space { World, Self }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime, fixedTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static int frameCount;
    }

    /// <summary>
    /// Only these keys exist, numbered from 0 in this order; Unity's KeyCode has many more and
    /// other numbers (A is 97 and Escape 27 there), so only the names carry over.
    /// </summary>
    public enum KeyCode { None, Escape, Space, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool click;
        public static bool GetKeyDown(KeyCode k) { return keys.Contains(k); }
        /// <summary>
        /// Only button 0 ever reports a release here; Unity tracks each mouse button.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return click && button == 0; }
    }

    public static class Debug
    {
        public static bool isDebugBuild = true;
        public static void Log(object m) { Engine.Log.WriteLine(m); }
        public static void LogError(object m) { Engine.Log.WriteLine("Error: " + m); }
        public static void LogFormat(string format, params object[] args)
        {
            try { Engine.Log.WriteLine(args.Length == 0 ? format : string.Format(format, args)); }
            catch (FormatException) { Engine.Log.WriteLine(format); }
        }
        /// <summary>
        /// Writes the line's ends to the log; Unity draws it in the Scene view and logs nothing.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color color = default(Color)) { Engine.Log.WriteLine("DrawLine " + a + " -> " + b); }
    }

    public static class Application
    {
        public static string bundleIdentifier = "com.example.orca";
        /// <summary>
        /// Prints the link to standard output; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
        /// <summary>
        /// Only sets the quit flag, which the host reads between commands and Wait reads between
        /// frames; Unity closes a built player.
        /// </summary>
        public static void Quit() { Engine.quit = true; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type type) { m_Type0 = type; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone;
        public float progress;
        /// <summary>
        /// allowSceneActivation is never read, so a load always finishes; in Unity, setting it
        /// false holds an async load at progress 0.9 until it is set true.
        /// </summary>
        public bool allowSceneActivation = true;
    }

    // The frame loop, the scene registry and the engine's bookkeeping; the host calls the public members.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Timer> invokes = new List<Timer>();
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        internal static bool building, quit;
        static string pending_scene;
        static AsyncOperation pending_op;
        static float fixed_acc;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        internal class Timer { public MonoBehaviour owner; public string method; public float at; }

        public static TextWriter Log = Console.Error;
        public static int Exceptions;
        public static string SceneName = "";
        public static bool QuitRequested { get { return quit; } set { quit = value; } }
        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        public static void ReportException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions++;
            Console.Error.WriteLine(e);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void PressKey(KeyCode k) { Input.keys.Add(k); }
        public static void Click() { Input.click = true; }

        public static void LoadScene(string name)
        {
            foreach (var g in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(g);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            SceneName = name;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (var g in objects.Where(o => o.transform.parent == null).ToArray())
                if (g.activeInHierarchy) Activation(g, true);
        }
        internal static AsyncOperation RequestScene(string name)
        {
            pending_scene = name;
            pending_op = new AsyncOperation();
            return pending_op;
        }

        public static void SendToAll(string method)
        {
            foreach (var g in Objects) if (g.activeInHierarchy) g.SendMessage(method);
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();
        }
        static void CallAll(string method)
        {
            foreach (var mb in Live()) if (mb && mb.enabled && mb.go.activeInHierarchy) Call(mb, method, null);
        }

        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            float scaled = dt * Time.timeScale;
            foreach (var mb in Live())
                if (mb && mb.enabled && !mb.started && mb.go.activeInHierarchy) { mb.started = true; Call(mb, "Start", null, true); }
            fixed_acc += scaled;
            // The fixed-step loop has no cap, so a large dt runs every owed FixedUpdate; Unity
            // limits a frame's catch-up with Time.maximumDeltaTime.
            while (fixed_acc >= Time.fixedDeltaTime)
            {
                fixed_acc -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = scaled;
            Time.time += scaled;
            CallAll("Update");
            foreach (var c in coroutines.ToArray()) if (!c.done && c.frame < Time.frameCount && Ready(c)) Step(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var t in invokes.Where(i => i.at <= Time.time).ToArray())
            {
                invokes.Remove(t);
                if (t.owner) Call(t.owner, t.method, null, true);
            }
            Animator.UpdateAll(scaled);
            CallAll("LateUpdate");
            Input.keys.Clear();
            Input.click = false;
            foreach (var d in destroys.ToArray())
                if (d.Value <= Time.time) { destroys.Remove(d); DestroyNow(d.Key); }
            if (pending_scene != null)
            {
                string s = pending_scene;
                var op = pending_op;
                pending_scene = null;
                LoadScene(s);
                op.isDone = true;
                op.progress = 1;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.waiting is WaitForSeconds) return Time.time >= c.wake_at;
            if (c.waiting is Coroutine w) return w.done;
            if (c.waiting is AsyncOperation a) return a.isDone;
            return true;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.go.activeInHierarchy)
            {
                // Written to the log as a plain line; Unity reports this as an error.
                Log.WriteLine("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (!c.owner) { c.done = true; return; }
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; ReportException(e); return; }
            c.frame = Time.frameCount;
            c.waiting = c.routine.Current;
            if (c.waiting is WaitForSeconds w) c.wake_at = Time.time + w.seconds;
            if (c.waiting is IEnumerator inner) c.waiting = Start(c.owner, inner, null);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            var key = (t, name, args);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var tt = t; tt != null && m == null; tt = tt.BaseType)
                m = tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            if (m == null && args == 1) m = FindMethod(t, name, 0);
            methods[key] = m;
            return m;
        }

        internal static void Call(MonoBehaviour mb, string method, object arg, bool coroutine_ok = false)
        {
            var m = FindMethod(mb.GetType(), method, arg == null ? 0 : 1);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && coroutine_ok) Start(mb, e, null);
            }
            catch (Exception e) { ReportException(e); }
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb && mb.enabled && !mb.on_enabled && mb.go.activeInHierarchy) { mb.on_enabled = true; Call(mb, "OnEnable", null); }
        }

        internal static void Activation(GameObject g, bool on)
        {
            if (building) return;
            foreach (var c in g.components.ToArray())
            {
                if (on && c is AudioSource a && a.enabled && a.playOnAwake) a.Play();
                if (!on && c is Animator an) an.Rewind();
                if (!(c is MonoBehaviour mb) || !mb) continue;
                if (on) Wake(mb);
                else
                {
                    coroutines.ForEach(x => { if (x.owner == mb) x.done = true; });
                    if (mb.on_enabled) { mb.on_enabled = false; Call(mb, "OnDisable", null); }
                }
            }
            foreach (var ch in g.transform.children.ToArray())
                if (ch.gameObject.activeSelf) Activation(ch.gameObject, on);
        }

        internal static void QueueDestroy(Object o, float t) { destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        /// <summary>
        /// A Transform given here is only marked destroyed and stays in its object's component
        /// list; Unity refuses to destroy a Transform and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Activation(g, false);
                foreach (var ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
                    c.destroyed = true;
                }
                if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    coroutines.ForEach(x => { if (x.owner == mb) x.done = true; });
                    if (mb.on_enabled) Call(mb, "OnDisable", null);
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        // Serialized fields as a scene loader gives them: empty strings, arrays and lists, new [Serializable] instances.
        internal static void InitSerialized(object o, int depth)
        {
            // A [Serializable] object four levels down keeps its null fields here; Unity's
            // serializer fills nested classes down to its depth limit of ten.
            if (depth > 3) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null) { v = Activator.CreateInstance(t); InitSerialized(v, depth + 1); }
                if (v != null) f.SetValue(o, v);
            }
        }
        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }
        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            bool engine = t.Assembly == typeof(Engine).Assembly;
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsNotSerialized && !f.IsInitOnly
                        && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        // Instantiate: copies the whole hierarchy, pointing references into it at the copies.
        internal static Object Clone(Object original)
        {
            var root = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(root, null, map);
            copy.name = root.name + "(Clone)";
            copy.transform.localPosition = root.transform.position;
            copy.transform.localRotation = root.transform.rotation;
            copy.transform.localScale = root.transform.lossyScale;
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform))
                    foreach (var f in SerializedFields(src.GetType())) f.SetValue(pair.Value, Map(f.GetValue(src), map, 0));
            if (copy.activeInHierarchy && !building) Activation(copy, true);
            return original is Component ? map[original] : copy;
        }
        static GameObject CloneTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]) { tag = g.tag, layer = g.layer };
            c.SetActive(g.activeSelf);
            var t = c.transform;
            t._parent = parent;
            if (parent != null) parent.children.Add(t);
            t.localPosition = g.transform.localPosition; t.localRotation = g.transform.localRotation; t.localScale = g.transform.localScale;
            if (g.transform is RectTransform r) { ((RectTransform)t).anchoredPosition = r.anchoredPosition; ((RectTransform)t).sizeDelta = r.sizeDelta; }
            map[g] = c; map[g.transform] = t;
            foreach (var comp in g.components)
            {
                if (comp is Transform) continue;
                var n = (Component)Activator.CreateInstance(comp.GetType(), true);
                n.go = c;
                if (comp is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                c.components.Add(n);
                map[comp] = n;
            }
            foreach (var ch in g.transform.children.ToArray()) CloneTree(ch.gameObject, t, map);
            return c;
        }
        static object Map(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object u) return map.TryGetValue(u, out var m) ? m : u;
            if (v is Delegate) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Map(a.GetValue(i), map, depth), i);
                return na;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(Map(x, map, depth));
                return nl;
            }
            // Event fields get a new empty instance, so the copy has no listeners at all; Unity's
            // copy keeps the persistent listeners set in the Inspector.
            if (t.Name.StartsWith("UnityEvent") || t.Name.EndsWith("Event")) return Activator.CreateInstance(t);
            var copy = t.GetConstructors().FirstOrDefault(k => k.GetParameters().Length == 1 && k.GetParameters()[0].ParameterType.IsGenericType
                && k.GetParameters()[0].ParameterType.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (copy != null) return copy.Invoke(new[] { v });
            if (IsSerializableClass(t) && depth < 4)
            {
                var n = Activator.CreateInstance(t, true);
                foreach (var f in SerializedFields(t)) f.SetValue(n, Map(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) { Engine.RequestScene(name); }
        /// <summary>
        /// The operation completes at the end of the current Frame; Unity can take several frames
        /// for an async load.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name) { return Engine.RequestScene(name); }
    }
}

// Stand-in for the core of the Unity engine: Object with Unity's null semantics, GameObject,
// Component, Behaviour, MonoBehaviour with its messages and coroutines, ScriptableObject, the
// Transform hierarchy, Time, and the frame loop that the host (the example or a test) drives
// through Host. There are no scene files: the host says what a scene holds (SceneManagement.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        static int _nextId;
        internal int id = ++_nextId;
        internal bool destroyed;
        string _name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Instantiate(original, parent, false, t => { t.position = position; t.rotation = rotation; });
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => Instantiate(original, parent, instantiateInWorldSpace, null);
        static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace, Action<Transform> place) where T : Object
        {
            if (original is ScriptableObject so)
            {
                // The copy gets no Awake or OnEnable in this stub; Unity sends both to a
                // ScriptableObject it instantiates.
                var c = (ScriptableObject)Cloner.CopyObject(so, null);
                c.name = so.name + "(Clone)";
                return (T)(Object)c;
            }
            var srcGo = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            var go = Cloner.CloneTree(srcGo, map, parent ? parent.gameObject.scene.data : SceneManager.TargetScene());
            Cloner.FixUp(map);
            go.name = srcGo.name + "(Clone)";
            var srcT = srcGo.transform;
            if (parent)
            {
                if (instantiateInWorldSpace)
                {
                    go.transform.SetParent(parent, false);
                    go.transform.position = srcT.position;
                    go.transform.rotation = srcT.rotation;
                }
                else go.transform.SetParent(parent, false);
            }
            place?.Invoke(go.transform);
            Lifecycle.Activate(go);
            return (T)map[original];
        }

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (obj) Lifecycle.destroyQueue.Add((obj, Time.time + t));
        }

        /// <summary>
        /// Only components are searched here, so FindObjectsOfType&lt;GameObject&gt;() returns an
        /// empty array, whereas Unity returns the active GameObjects of the loaded scenes.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var c in Lifecycle.components)
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy && c.gameObject.scene.isLoaded) list.Add(t);
            return list.ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData ownScene;
        internal bool isAsset;
        bool _active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Host.buildingAsset;
            if (!isAsset) ownScene = SceneManager.TargetScene();
            var t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(t);
            foreach (var type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// A tag that was never defined just compares as false in this stub, while Unity reports an
        /// error for it.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene
        {
            get
            {
                var root = transform;
                while (root.parent != null) root = root.parent;
                return new Scene(root.gameObject.ownScene);
            }
        }
        internal bool live => !isAsset && !destroyed && activeInHierarchy && scene.data != null && scene.data.loaded && !scene.data.building;

        public void SetActive(bool value)
        {
            if (_active == value) return;
            var before = Lifecycle.Snapshot(this);
            _active = value;
            Lifecycle.Transition(before);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!isAsset) Lifecycle.components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt) return rt;
                var old = transform;
                var nt = new RectTransform { go = this };
                nt.CopyFrom(old);
                components[0] = nt;
                Lifecycle.components.Remove(old);
                if (!isAsset) Lifecycle.components.Add(nt);
                old.destroyed = true;
                return nt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerialized(c, 0);
            Attach(c);
            if (live) Lifecycle.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    found |= Lifecycle.Call(mb, methodName, value, true);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) return;
                list.AddRange(t.gameObject.GetComponents<T>());
                foreach (var child in t.children) Walk(child);
            }
            Walk(transform);
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!(this is MonoBehaviour mb) || !mb.awake || !go.live) return;
                if (value) Lifecycle.Wake(mb);
                else Lifecycle.Call(mb, "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var cr = new Coroutine { owner = this };
            cr.stack.Push(routine);
            Lifecycle.coroutines.Add(cr);
            cr.Step();
            return cr;
        }
        public void StopAllCoroutines()
        {
            foreach (var cr in Lifecycle.coroutines.ToArray()) if (cr.owner == this) cr.Stop();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// No Awake or OnEnable is sent to the new instance here, unlike Unity's CreateInstance,
        /// which calls both before returning.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Cloner.InitSerialized(Activator.CreateInstance(type, true), 0);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal void CopyFrom(Transform o)
        {
            _localPosition = o._localPosition; _localRotation = o._localRotation; _localScale = o._localScale;
            _parent = o._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(o)] = this;
            children.AddRange(o.children);
            foreach (var c in children) c._parent = this;
        }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 lossyScale
        {
            get
            {
                var p = _parent == null ? Vector3.one : _parent.lossyScale;
                return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            }
        }
        public Vector3 up { get => rotation * new Vector3(0, 1, 0); set => rotation = FromTo(new Vector3(0, 1, 0), value); }
        public Vector3 right { get => rotation * new Vector3(1, 0, 0); set => rotation = FromTo(new Vector3(1, 0, 0), value); }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public bool IsChildOf(Transform t)
        {
            for (var p = this; p != null; p = p._parent) if (p == t) return true;
            return false;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void Link(Transform p) { _parent = p; p.children.Add(this); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            var before = Lifecycle.Snapshot(gameObject);
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null)
            {
                gameObject.ownScene = _parent.gameObject.scene.data;
                _parent.children.Remove(this);
            }
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Lifecycle.Transition(before);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = _localPosition + _localRotation * new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            var v = Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Inverse(rotation) * d;
        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(Vector3 t, Space relativeTo) => position = position + (relativeTo == Space.Self ? TransformDirection(t) : t);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 euler) => _localRotation = _localRotation * Quaternion.Euler(euler.x, euler.y, euler.z);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static Quaternion FromTo(Vector3 from, Vector3 to)
        {
            float len = (float)Math.Sqrt(to.x * to.x + to.y * to.y + to.z * to.z);
            if (len < 1e-6f) return Quaternion.identity;
            to = new Vector3(to.x / len, to.y / len, to.z / len);
            var axis = new Vector3(from.y * to.z - from.z * to.y, from.z * to.x - from.x * to.z, from.x * to.y - from.y * to.x);
            float dot = from.x * to.x + from.y * to.y + from.z * to.z;
            float sin = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (sin < 1e-6f)
                return dot > 0 ? Quaternion.identity : Quaternion.AngleAxis(180, from.z != 0 ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1));
            float angle = (float)(Math.Atan2(sin, dot) * 180 / Math.PI);
            return Quaternion.AngleAxis(angle, new Vector3(axis.x / sin, axis.y / sin, axis.z / sin));
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        Vector2 AnchorOffset
        {
            get
            {
                if (!(parent is RectTransform p)) return Vector2.zero;
                var r = p.rect;
                return new Vector2(r.x + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                                   r.y + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
            }
        }
        public Vector2 anchoredPosition
        {
            get { var l = localPosition; var o = AnchorOffset; return new Vector2(l.x - o.x, l.y - o.y); }
            set { var o = AnchorOffset; localPosition = new Vector3(value.x + o.x, value.y + o.y, localPosition.z); }
        }
        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }
    }

    public class YieldInstruction
    {
        internal virtual bool keepWaiting => false;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, waitFixed;
        internal float waitUntil = -1, waitUntilRealtime = -1;
        int _yieldFrame = -1;
        internal object waitingOn;
        internal override bool keepWaiting => !done;

        internal void Stop()
        {
            done = true;
            Lifecycle.coroutines.Remove(this);
        }

        internal bool Ready()
        {
            if (waitFixed || Time.frameCount == _yieldFrame) return false;
            if (waitUntil >= 0) return Time.time >= waitUntil;
            if (waitUntilRealtime >= 0) return Time.unscaledTime >= waitUntilRealtime;
            if (waitingOn is YieldInstruction y) return !y.keepWaiting;
            return true;
        }

        internal void Step()
        {
            waitUntil = waitUntilRealtime = -1;
            waitingOn = null;
            waitFixed = false;
            _yieldFrame = Time.frameCount;
            while (!done)
            {
                if (!owner || !owner.go.live) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.Report(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSecondsRealtime w: waitUntilRealtime = Time.unscaledTime + w.waitTime; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: waitUntil = Time.time + w.seconds; return;
                    case WaitForFixedUpdate _: waitFixed = true; return;
                    case YieldInstruction y: waitingOn = y; return;
                    default: return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    /// <summary>
    /// Nothing special is done for this yield here: it resumes in the coroutine pass of the next
    /// frame, after that frame's Update, while Unity resumes it at the end of the same frame, after
    /// rendering.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// keepWaiting is always false here, unlike Unity, where it stays true until the real
        /// seconds have passed; a coroutine that yields it waits only because Coroutine.Step reads
        /// waitTime itself, so other code polling keepWaiting sees no wait.
        /// </summary>
        public override bool keepWaiting => false;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal void Finish() { isDone = true; }

        internal override bool keepWaiting => !isDone;
    }

    public static class Time
    {
        internal static bool inFixed;
        static float _deltaTime, _fixedTime;
        public static float time { get; internal set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : _deltaTime;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        // As in Unity, the fixed step is kept at 0.0001 or more (a pause that sets 0 gets that).
        static float _fixedDeltaTime = 0.02f;
        public static float fixedDeltaTime { get => _fixedDeltaTime; set => _fixedDeltaTime = Math.Max(value, 0.0001f); }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = _deltaTime = _fixedTime = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // dt is used as given: Unity caps deltaTime at Time.maximumDeltaTime (a third of a
            // second by default) and so limits the fixed steps per frame, while here one Frame
            // with a dt of 1 runs about 50 fixed steps at the 0.02 default.
            _deltaTime = dt * timeScale;
            time += _deltaTime;
        }
        internal static bool NextFixedStep()
        {
            if (_fixedTime + fixedDeltaTime > time + 1e-5f) return false;
            _fixedTime += fixedDeltaTime;
            return true;
        }
    }

    /// <summary>The engine's part, driven by the host: frames, prefab assets, a clean restart.</summary>
    public static class Host
    {
        internal static Action afterUpdate, endOfFrame, onReset;
        internal static bool buildingAsset;
        public static readonly List<Exception> exceptions = new List<Exception>();

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            exceptions.Add(e);
            Debug.LogError(e.ToString());
        }

        /// <summary>A prefab asset: it and what build adds under it get no messages until instantiated.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            var was = buildingAsset;
            buildingAsset = true;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { buildingAsset = was; }
        }

        static bool _initialized;

        public static void Frame(float dt = 1 / 60f)
        {
            if (!_initialized)
            {
                _initialized = true;
                // Each static method marked RuntimeInitializeOnLoadMethod in this assembly runs
                // once, on the first frame after start or after Reset, whatever load type its
                // attribute names; Unity runs each at its set point of the startup sequence around
                // the first scene load.
                foreach (var type in typeof(Host).Assembly.GetTypes())
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                            try { m.Invoke(null, null); } catch (Exception e) { Report(e); }
            }
            Time.Advance(dt);
            SceneManager.ProcessPending();
            Lifecycle.RunStarts();
            while (Time.NextFixedStep())
            {
                Time.inFixed = true;
                try
                {
                    Lifecycle.Broadcast("FixedUpdate");
                    try { Physics2D.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Report(e); }
                    foreach (var cr in Lifecycle.coroutines.ToArray())
                        if (cr.waitFixed && !cr.done) cr.Step();
                }
                finally { Time.inFixed = false; }
            }
            Lifecycle.RunStarts();
            Lifecycle.Broadcast("Update");
            foreach (var cr in Lifecycle.coroutines.ToArray())
                if (!cr.done && cr.Ready()) cr.Step();
            try { afterUpdate?.Invoke(); } catch (Exception e) { Report(e); }
            Lifecycle.Broadcast("LateUpdate");
            Lifecycle.ProcessDestroyQueue();
            endOfFrame?.Invoke();
        }

        /// <summary>Runs frames for the given real seconds.</summary>
        public static void Run(float seconds, float dt = 1 / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Frame(dt);
        }

        /// <summary>Runs frames until the condition holds or the real seconds run out; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10, float dt = 1 / 60f)
        {
            for (float t = 0; t < maxSeconds; t += dt)
            {
                if (condition()) return true;
                Frame(dt);
            }
            return condition();
        }

        /// <summary>Destroys every object and drops the engine's static state.</summary>
        public static void Reset()
        {
            foreach (var c in Lifecycle.components.ToArray())
                if (c.gameObject.transform.parent == null && !c.destroyed && c is Transform) Lifecycle.DestroyNow(c.gameObject);
            Lifecycle.components.Clear();
            Lifecycle.coroutines.Clear();
            Lifecycle.destroyQueue.Clear();
            Lifecycle.startQueue.Clear();
            SceneManager.Reset();
            Time.Reset();
            exceptions.Clear();
            _initialized = false;
            onReset?.Invoke();
        }
    }

    static class Lifecycle
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Find(Type type, string name, int args)
        {
            if (_methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
            return _methods[(type, name, args)] = m;
        }

        /// <summary>Calls a message (with no argument, or with one if the method takes one); says whether it exists.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            var m = withArg ? Find(mb.GetType(), name, 1) : null;
            object[] args = new[] { arg };
            if (m == null) { m = Find(mb.GetType(), name, 0); args = null; }
            if (m == null) return false;
            try
            {
                var result = m.Invoke(mb, args);
                if (result is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception e) { Host.Report(e); }
            return true;
        }

        internal static void Broadcast(string message, object arg = null)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.started && mb._enabled && !mb.destroyed && mb.go.live)
                    if (Find(mb.GetType(), message, arg == null ? 0 : 1) != null) Call(mb, message, arg, arg != null);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awake)
            {
                mb.awake = true;
                Call(mb, "Awake");
                if (mb.destroyed || !mb.go.live) return;
            }
            if (mb._enabled)
            {
                Call(mb, "OnEnable");
                if (!mb.started && !startQueue.Contains(mb)) startQueue.Add(mb);
            }
        }

        internal static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var mb = startQueue[0];
                startQueue.RemoveAt(0);
                if (mb.started || mb.destroyed || !mb._enabled || !mb.go.live) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, list);
        }

        /// <summary>Every object under go with whether it is live now.</summary>
        internal static List<(GameObject, bool)> Snapshot(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            return all.ConvertAll(g => (g, g.live));
        }

        /// <summary>Sends OnDisable/OnEnable (and first Awake) to what became dead or live.</summary>
        internal static void Transition(List<(GameObject, bool)> before)
        {
            foreach (var (g, was) in before)
            {
                if (!was || g.live) continue;
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awake && mb._enabled) Call(mb, "OnDisable");
                foreach (var cr in coroutines.ToArray()) if (cr.owner != null && cr.owner.go == g) cr.Stop();
            }
            foreach (var (g, was) in before)
                if (!was && g.live)
                    foreach (var c in g.components.ToArray()) if (g.live) Wake(c);
        }

        internal static void Activate(GameObject root)
        {
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (g.live) Wake(c);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool wasLive = go.live;
                foreach (var c in go.components.ToArray()) DestroyComponent(c, wasLive);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole GameObject in this stub; Unity refuses
                // that call with an error and leaves the object in place.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.go.live);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool wasLive)
        {
            if (c is MonoBehaviour mb && mb.awake)
            {
                if (wasLive && mb._enabled) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            foreach (var cr in coroutines.ToArray()) if (cr.owner == c) cr.Stop();
            c.destroyed = true;
            components.Remove(c);
        }

        internal static void ProcessDestroyQueue()
        {
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                var (obj, t) = destroyQueue[i];
                if (t > Time.time) continue;
                destroyQueue.RemoveAt(i--);
                DestroyNow(obj);
            }
        }
    }

    /// <summary>Instantiate's copy: what Unity would serialize is copied, references inside the copied tree point into the copy.</summary>
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineType(Type t) => t.Namespace != null;

        static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out var result)) return result;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !IsEngineType(t)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsEngineType(t) || (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true))
                        list.Add(f);
                }
            return _fields[type] = list.ToArray();
        }

        /// <summary>As Unity's serializer does for a new object: serialized strings, arrays, lists and nested classes are never null.</summary>
        internal static object InitSerialized(object o, int depth)
        {
            if (depth > 7) return o;
            foreach (var f in Fields(o.GetType()))
            {
                if (IsEngineType(f.DeclaringType) || f.GetValue(o) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(o, InitSerialized(Activator.CreateInstance(t), depth + 1));
            }
            return o;
        }

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map, SceneData scene)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, isAsset = false };
            if (!src.activeSelf) go.SetActive(false);
            go.ownScene = scene;
            Lifecycle.components.Remove(go.transform);
            go.components.Clear();
            map[src] = go;
            foreach (var c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                Lifecycle.components.Add(copy);
                map[c] = copy;
            }
            var t = (Transform)map[src.transform];
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            foreach (var child in src.transform.children)
            {
                CloneTree(child.gameObject, map, null).transform.Link(t);
            }
            return go;
        }

        internal static void FixUp(Dictionary<object, object> map)
        {
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value)._enabled = b._enabled;
                if (pair.Key is Component c && !(c is Transform && !(c is RectTransform)))
                    CopyFields(c, pair.Value, map);
            }
        }

        internal static object CopyObject(object src, Dictionary<object, object> map)
        {
            var copy = src is Object ? Activator.CreateInstance(src.GetType(), true) : RuntimeHelpers.GetUninitializedObject(src.GetType());
            CopyFields(src, copy, map);
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Transform)) continue;
                f.SetValue(dst, Copy(f.GetValue(src), map));
            }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return v;
                // Listeners added with AddListener sit in a List of delegates inside the
                // UnityEvent, so an instantiated Button or Toggle keeps them here, each retargeted
                // to the copy when its target was cloned; Unity serializes only persistent
                // listeners, so a copy made by Instantiate loses the ones added in code.
                case Delegate d when map != null:
                    Delegate calls = null;
                    foreach (var call in d.GetInvocationList())
                        calls = Delegate.Combine(calls, call.Target != null && map.TryGetValue(call.Target, out var target)
                            ? Delegate.CreateDelegate(call.GetType(), target, call.Method) : call);
                    return calls;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) l.Add(Copy(item, map));
                    return l;
            }
            var type = v.GetType();
            // A serialized field holding a class that is not marked Serializable keeps pointing at
            // the original's instance in the copy; Unity does not serialize such a field, so its
            // clone gets whatever the field initializer or constructor sets.
            if (type.IsPrimitive || type.IsEnum || v is Delegate || !(type.IsSerializable || (IsEngineType(type) && !type.IsValueType))) return v;
            return CopyObject(v, map);
        }
    }
}

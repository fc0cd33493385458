// Stand-in for the Unity engine (UnityEngine core module): the object model, the lifecycle of
// scripts, coroutines, invokes and the player loop that the host steps. Each change a player would
// see or hear is printed as one line by Engine.Show. Not Unity's code: written from the scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    /// <summary>The player loop: frames of fixed length, scene loading, the output lines.</summary>
    public static class Engine
    {
        public static TextWriter Out = Console.Out;
        public static readonly List<string> Lines = new List<string>();
        /// <summary>Builds scene N (the host's scene files); called inside a load.</summary>
        public static Action<int> SceneBuilder;
        public static bool QuitRequested;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static bool loading;
        static int? sceneToLoad;
        static HashSet<string> labels = new HashSet<string>(), shownLabels = new HashSet<string>();

        public static void Show(string what)
        {
            string line = $"[{Time.time:0.00}] {what}";
            Lines.Add(line);
            Out.WriteLine(line);
        }

        /// <summary>Unloads everything and loads scene N, as the engine does at start.</summary>
        public static void Start(int scene)
        {
            foreach (var go in objects.ToList()) go.DestroyNow();
            objects.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            Lines.Clear(); labels.Clear(); shownLabels.Clear();
            Time.time = 0; Time.frameCount = 0; QuitRequested = false; sceneToLoad = null;
            Random.InitState(0);
            Input.Reset(); Cursor.Reset(); LeanTween.Reset(); Physics.Reset();
            Photon.Pun.PhotonNetwork.Reset();
            Load(scene);
        }

        internal static void RequestLoad(int scene) => sceneToLoad = scene;

        static void Load(int scene)
        {
            loading = true;
            foreach (var go in objects.Where(o => o.transform.parent is null).ToList()) go.DestroyNow();
            try { SceneBuilder(scene); }
            finally { loading = false; }
            foreach (var root in objects.Where(o => o.transform.parent is null).ToList()) root.Refresh();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>One frame: Start, physics step, network messages, Update, coroutines, invokes, tweens, OnGUI, destroys, scene load.</summary>
        public static void Step()
        {
            Time.time += Time.deltaTime;
            Time.frameCount++;
            foreach (var mb in pendingStart.ToList())
            {
                pendingStart.Remove(mb);
                if (mb.Running) { mb.started = true; Call(mb, "Start"); }
            }
            Physics.Simulate(Time.fixedDeltaTime);
            Photon.Pun.Simple.NetMasterCallbacks.PostSimulate();
            Photon.Pun.PhotonNetwork.Dispatch();
            // Scripts get Start, Update and OnGUI from this loop but never FixedUpdate or
            // LateUpdate, which Unity also sends.
            foreach (var mb in Behaviours().ToList())
                if (mb.Running && mb.started) Call(mb, "Update");
            foreach (var co in coroutines.ToList()) co.Resume();
            foreach (var inv in invokes.ToList()) inv.Run();
            LeanTween.Update();
            labels.Clear();
            // OnGUI runs exactly once per frame here, where Unity may call it several times a
            // frame, once for each GUI event such as layout and repaint.
            foreach (var mb in Behaviours().ToList())
                if (mb.Running && mb.started) Call(mb, "OnGUI");
            foreach (var l in labels.Except(shownLabels)) Show("label: " + l);
            foreach (var l in shownLabels.Except(labels)) Show("label gone: " + l);
            (shownLabels, labels) = (labels, shownLabels);
            foreach (var d in destroyQueue.ToList())
                if (d.at <= Time.time) { destroyQueue.Remove(d); d.obj.DestroyNow(); }
            Input.EndFrame();
            if (sceneToLoad is int s) { sceneToLoad = null; Load(s); }
        }

        internal static bool Visible(Component c) => c.gameObject.inScene && !loading;

        internal static string Describe(Component c) =>
            c.transform.root == c.transform ? c.name : c.name + " of " + c.transform.root.name;

        internal static void AddLabel(string text) => labels.Add(text);

        internal static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.SelectMany(o => o.components).OfType<MonoBehaviour>();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message such as Update if the script has it; an exception is logged and the frame goes on.</summary>
        internal static object Call(object target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length) return null;
            return Invoke(target, m, args);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0)
        {
            if (!IsNull(obj)) Engine.destroyQueue.Add((obj, Time.time + t));
        }

        internal virtual void DestroyNow() { destroyed = true; }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var clone = Clone(original, parent, false);
            clone.root.Refresh();
            return clone.result;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = Clone(original, null, false);
            clone.root.transform.position = position;
            clone.root.transform.rotation = rotation;
            clone.root.Refresh();
            return clone.result;
        }

        /// <summary>Copies the original's whole hierarchy; references inside it point at the copy's own parts. The copy is not yet awake.</summary>
        internal static (GameObject root, T result) Clone<T>(T original, Transform parent, bool keepName) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CopyObjects(source, map);
            if (!keepName) root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            foreach (var t in root.transform.Hierarchy()) { t.gameObject.inScene = true; Engine.objects.Add(t.gameObject); }
            bool was = Engine.loading;
            Engine.loading = true;
            if (parent != null) root.transform.SetParent(parent, false);
            Engine.loading = was;
            if (!was) Engine.Show("spawned " + root.name);
            return (root, (T)map[original]);
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
                CopyObjects(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>What Unity serializes: public or [SerializeField] fields of scripts, and the state of the engine's own components.</summary>
        static bool Serialized(FieldInfo f) =>
            !f.IsNotSerialized && !f.IsInitOnly &&
            (f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(CopyValue(e, map));
                    return list;
                // Dictionaries are copied entry by entry into the clone here. Unity does not
                // serialize dictionaries, so its clones get only what their field initializers
                // create.
                case IDictionary d: return Activator.CreateInstance(v.GetType(), d);
            }
            var type = v.GetType();
            if (type.IsClass && type != typeof(string) && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type))
            {
                var copy = Activator.CreateInstance(type);
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
                return copy;
            }
            return v;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool inScene, dying;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool scene)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            inScene = scene;
            if (scene) Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Takes this hierarchy out of the scene: a prefab template, which runs nothing.</summary>
        public GameObject MakePrefab()
        {
            foreach (var t in transform.Hierarchy()) { t.gameObject.inScene = false; Engine.objects.Remove(t.gameObject); }
            return this;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (inScene && !Engine.loading) Engine.Show((value ? "shown " : "hidden ") + name);
            Refresh();
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Refresh();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => transform.Hierarchy().Where(t => t.gameObject.activeInHierarchy).Select(t => t.GetComponent<T>()).FirstOrDefault(c => c != null);
        /// <summary>
        /// Inactive parents are searched as well. Unity's GetComponentInParent by default returns
        /// only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T c) return c;
            return default;
        }

        /// <summary>Brings every script below in line with its object's state: Awake, OnEnable, OnDisable, coroutines stopped.</summary>
        internal void Refresh()
        {
            if (Engine.loading || !inScene || destroyed) return;
            foreach (var t in transform.Hierarchy().ToList())
            {
                var go = t.gameObject;
                bool active = go.activeInHierarchy;
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (active && !b.awoken) { b.awoken = true; Engine.Call(b, "Awake"); }
                    b.Refresh();
                }
                if (!active) Engine.coroutines.RemoveAll(c => c.owner.gameObject == go);
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var all = transform.Hierarchy().Reverse().ToList();
            foreach (var t in all) t.gameObject.dying = true;
            foreach (var t in all)
            {
                foreach (var c in t.gameObject.components.Skip(1).ToList()) c.DestroyNow();
                t.gameObject.destroyed = t.destroyed = true;
                Engine.objects.Remove(t.gameObject);
            }
            if (inScene && !Engine.loading) Engine.Show("destroyed " + name);
            transform.SetParentRaw(null);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;
        public GameObject gameObject { get => gameObjectField; internal set => gameObjectField = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is MonoBehaviour mb && mb.awoken)
            {
                if (mb.onEnabled) { mb.onEnabled = false; Engine.Call(mb, "OnDisable"); }
                Engine.Call(mb, "OnDestroy");
            }
            destroyed = true;
            gameObject.components.Remove(this);
            Engine.coroutines.RemoveAll(c => c.owner == this);
            Engine.invokes.RemoveAll(i => i.owner == this);
            if (!(this is Transform) && !gameObject.dying && Engine.Visible(this)) Engine.Show($"removed {GetType().Name} from {name}");
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Changed();
                (this as MonoBehaviour)?.Refresh();
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy && !destroyed;
        protected virtual void Changed() { }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        internal bool Running => !destroyed && awoken && enabled && gameObject.inScene && gameObject.activeInHierarchy;

        internal void Refresh()
        {
            if (Engine.loading || !gameObject.inScene) return;
            if (Running && !onEnabled)
            {
                onEnabled = true;
                Engine.Call(this, "OnEnable");
                if (!started && !Engine.pendingStart.Contains(this)) Engine.pendingStart.Add(this);
            }
            else if (!Running && onEnabled && awoken)
            {
                onEnabled = false;
                Engine.Call(this, "OnDisable");
            }
        }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.Find(GetType(), methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
            return StartCoroutine(routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Invocation { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });

        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        float until;
        int frame;

        internal void Resume()
        {
            if (!Engine.coroutines.Contains(this) || Time.frameCount <= frame || Time.time < until - 1e-4f) return;
            Step();
        }

        internal void Step()
        {
            bool more = false;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more) { Engine.coroutines.Remove(this); return; }
            frame = Time.frameCount;
            // Only WaitForSeconds is waited out. Any other yielded value, including another
            // Coroutine, resumes the routine on the next frame, whereas Unity waits for a yielded
            // coroutine to finish.
            until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }

    internal class Invocation
    {
        internal MonoBehaviour owner;
        internal string method;
        internal float next, rate;

        internal void Run()
        {
            if (owner.destroyed || Time.time < next - 1e-4f) return;
            next += rate;
            Engine.Call(owner, method);
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root => parentField is null ? this : parentField.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            // World position ignores every parent's localScale: the local offset is only rotated
            // and added. Unity also scales the offset by the parents' scale, so under a scaled
            // parent the results differ.
            get => parentField is null ? localPosition : parentField.position + parentField.rotation * localPosition;
            set => localPosition = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * (value - parentField.position);
        }

        public Quaternion rotation
        {
            get => parentField is null ? localRotation : parentField.rotation * localRotation;
            set => localRotation = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            SetParentRaw(p);
            // Only world position and rotation are restored. Unity, when worldPositionStays is
            // true, also adjusts localScale to keep the world scale.
            if (worldPositionStays) { position = pos; rotation = rot; }
            gameObject.Refresh();
        }

        internal void SetParentRaw(Transform p)
        {
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.World) rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            else localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        internal IEnumerable<Transform> Hierarchy()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var t in c.Hierarchy()) yield return t;
        }
    }

    public enum Space { World, Self }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Every frame here is exactly 0.02 seconds, equal to the fixed step, so each frame runs
        /// exactly one physics step. In Unity deltaTime varies from frame to frame, and a frame may
        /// run zero or several physics steps.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Show("log: " + message);
        public static void LogWarning(object message) => Engine.Show("warning: " + message);
        public static void LogError(object message) => Engine.Show("error: " + message);
        public static void LogException(Exception e) =>
            Engine.Show($"exception: {e.GetType().Name}: {e.Message} at {e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Show("quit");
            Engine.QuitRequested = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.Show("loading scene " + sceneBuildIndex);
            Engine.RequestLoad(sceneBuildIndex);
        }
    }
}

// Stands in for the Unity engine (plain, no rendering): the host API (StandInEngine), the live-object
// registry, MonoBehaviour messages, the frame loop with simulated time, coroutines, Instantiate and
// Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the host program uses to drive the engine stand-in: scene builders, prefabs, the frame loop,
    /// the pointer and keys. Objects made by a scene builder (or under an inactive parent) get their Awake
    /// and OnEnable only once the builder has returned, as in a Unity scene.
    /// </summary>
    public static partial class StandInEngine
    {
        /// <summary>Called by SceneManager when that scene loads, to create its root objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!sceneBuilders.ContainsKey(name)) sceneOrder.Add(name);
            sceneBuilders[name] = build;
        }

        /// <summary>
        /// Makes a GameObject loadable by Resources.Load(path). The prefab is detached, made inactive and
        /// kept out of the scene; Instantiate gives active copies if it was active before. Building it
        /// under an inactive parent (or inside a scene builder) keeps its own Awake from running.
        /// </summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            bool wasActive = prefab.selfActive;
            prefab.SetActive(false);
            if (prefab.tr.parentTransform != null)
            {
                prefab.tr.parentTransform.children.Remove(prefab.tr);
                prefab.tr.parentTransform = null;
            }
            RemoveFromWorld(prefab);
            prefab.prefabActive = wasActive;
            prefabs[path] = prefab;
        }

        /// <summary>Runs one frame: Start, Update, coroutines, end of frame (destroys, scene loads).</summary>
        public static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.deltaTime;
            Input.BeginFrame();
            inFrame = true;
            try
            {
                RunStarts();
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    MethodInfo update = Messages(mb.GetType()).Update;
                    if (update != null && mb.started && mb.running && !mb.destroyed) Call(mb, update);
                }
                foreach (Coroutine c in routines.ToArray())
                    if (!c.done && Ready(c)) Step(c);
                foreach (KeyValuePair<float, Action> timer in timers.ToArray())
                    if (Time.time >= timer.Key - 1e-4f) { timers.Remove(timer); timer.Value(); }
                EndOfFrame();
            }
            finally { inFrame = false; }
            Input.EndFrame();
            WWW.WaitBriefly();
        }

        /// <summary>Runs frames for that much game time; stops early when Application.Quit was called.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>The mouse for the next frame; down and up hold for that one frame only.</summary>
        public static void SetPointer(Vector3 position, bool down, bool held, bool up) { Input.SetPointer(position, down, held, up); }

        /// <summary>GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.PressKey(key); }

        /// <summary>Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to the active behaviours.</summary>
        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.isActiveAndEnabled) continue;
                MessageSet m = Messages(mb.GetType());
                if (m.OnApplicationFocus != null) Call(mb, m.OnApplicationFocus, !paused);
                if (m.OnApplicationPause != null && !mb.destroyed) Call(mb, m.OnApplicationPause, paused);
            }
        }

        public static bool QuitRequested { get; internal set; }

        /// <summary>Drops all objects, scenes, prefabs, coroutines, time, input and the PlayerPrefs cache.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear();
            roots.Clear();
            prefabs.Clear();
            sceneBuilders.Clear();
            sceneOrder.Clear();
            routines.Clear();
            timers.Clear();
            destroyQueue.Clear();
            ResetScenes();
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            Input.Reset();
            Random.Reset();
            frameCount = 0;
            deferDepth = 0;
            Time.time = 0f;
            Time.realtimeSinceStartup = 0f;
            QuitRequested = false;
        }

        // ---------------------------------------------------------------- registry

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Transform> roots = new List<Transform>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static int frameCount;
        static bool inFrame;
        /// <summary>While above zero (scene building, cloning), activation messages wait.</summary>
        static int deferDepth;

        internal static void AddToWorld(GameObject go)
        {
            go.inWorld = true;
            objects.Add(go);
            if (go.tr.parentTransform == null) roots.Add(go.tr);
        }

        static void RemoveFromWorld(GameObject go)
        {
            go.inWorld = false;
            objects.Remove(go);
            roots.Remove(go.tr);
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb) StopRoutines(mb, r => true);
            foreach (Transform child in go.tr.children) RemoveFromWorld(child.go);
        }

        internal static void Reparented(GameObject go, GameObject newParent)
        {
            if (!go.inWorld) return;
            roots.Remove(go.tr);
            if (newParent == null) roots.Add(go.tr);
        }

        internal static List<Transform> RootList(GameObject go)
        {
            return go.inWorld ? roots : new List<Transform> { go.tr };
        }

        internal static List<GameObject> LiveObjects() { return new List<GameObject>(objects); }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        /// <summary>The active live objects (and their components) of a type, in creation order. Callers must not change the world while enumerating.</summary>
        internal static IEnumerable<Object> FindLive(Type type)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                for (int j = 0; j < go.components.Count; j++)
                    if (!go.components[j].destroyed && type.IsInstanceOfType(go.components[j])) yield return go.components[j];
            }
        }

        /// <summary>GameObject.Find: a name, or a path "A/B" matched against the parents ("/A/B": A is a root).</summary>
        internal static GameObject FindByPath(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in LiveObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.tr.parentTransform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    if (t == null || t.go.name != parts[i]) ok = false;
                    else t = t.parentTransform;
                }
                if (ok && (!rooted || t == null)) return go;
            }
            return null;
        }

        /// <summary>Draw order of every live object: roots in order, depth first (later = on top).</summary>
        internal static Dictionary<GameObject, int> DrawOrder()
        {
            var order = new Dictionary<GameObject, int>();
            void Walk(Transform t) { order[t.go] = order.Count; foreach (Transform c in t.children) Walk(c); }
            foreach (Transform r in roots) Walk(r);
            return order;
        }

        // ---------------------------------------------------------------- components and messages

        internal sealed class MessageSet
        {
            public MethodInfo Awake, OnEnable, Start, Update, OnDisable, OnApplicationPause, OnApplicationFocus;
        }

        static readonly Dictionary<Type, MessageSet> messageCache = new Dictionary<Type, MessageSet>();

        internal static MessageSet Messages(Type type)
        {
            if (!messageCache.TryGetValue(type, out MessageSet m))
            {
                m = new MessageSet
                {
                    Awake = FindMethod(type, "Awake", 0),
                    OnEnable = FindMethod(type, "OnEnable", 0),
                    Start = FindMethod(type, "Start", 0),
                    Update = FindMethod(type, "Update", 0),
                    OnDisable = FindMethod(type, "OnDisable", 0),
                    OnApplicationPause = FindMethod(type, "OnApplicationPause", 1),
                    OnApplicationFocus = FindMethod(type, "OnApplicationFocus", 1),
                };
                messageCache[type] = m;
            }
            return m;
        }

        /// <summary>The most derived instance method of that name and parameter count, public or private.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(flags))
                    if (mi.Name == name && mi.GetParameters().Length == parameterCount) return mi;
            return null;
        }

        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();

        /// <summary>Runs action in the frame when that much game time has passed.</summary>
        internal static void After(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
        }

        /// <summary>Calls the behaviour's method of that name (with the argument, or none), if it has one.</summary>
        internal static void SendMessage(MonoBehaviour mb, string name, object argument)
        {
            MethodInfo method = FindMethod(mb.GetType(), name, argument == null ? 0 : 1);
            if (method != null) Call(mb, method, argument == null ? new object[0] : new[] { argument });
        }

        static void Call(MonoBehaviour mb, MethodInfo method, params object[] args)
        {
            try { method.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine("Exception: " + e);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb && go.activeInHierarchy && deferDepth == 0) ActivateBehaviour(mb);
            return c;
        }

        /// <summary>Awake (once) and OnEnable (if enabled) for the behaviours of an object that became active, then its children.</summary>
        internal static void Activate(GameObject go)
        {
            if (deferDepth > 0 || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) ActivateBehaviour(mb);
                else if (c is Animator a && a.enabledSelf) a.Enter();
            foreach (Transform child in go.tr.children.ToArray())
                if (child.go.selfActive) Activate(child.go);
        }

        static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            MessageSet m = Messages(mb.GetType());
            if (!mb.awoken)
            {
                mb.awoken = true;
                if (m.Awake != null) Call(mb, m.Awake);
            }
            if (mb.enabledSelf && !mb.running && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.running = true;
                if (m.OnEnable != null) Call(mb, m.OnEnable);
            }
        }

        /// <summary>OnDisable for the running behaviours of an object that became inactive; its coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopRoutines(mb, r => true);
                if (!mb.running) continue;
                mb.running = false;
                MethodInfo onDisable = Messages(mb.GetType()).OnDisable;
                if (onDisable != null) Call(mb, onDisable);
            }
            foreach (Transform child in go.tr.children.ToArray())
                if (child.go.selfActive) Deactivate(child.go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledSelf == value) return;
            b.enabledSelf = value;
            if (value && b is Animator a && deferDepth == 0 && a.go != null && a.go.activeInHierarchy) a.Enter();
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || deferDepth > 0 || !mb.go.activeInHierarchy) return;
            MessageSet m = Messages(mb.GetType());
            if (value && !mb.running)
            {
                mb.running = true;
                if (m.OnEnable != null) Call(mb, m.OnEnable);
            }
            else if (!value && mb.running)
            {
                mb.running = false;
                if (m.OnDisable != null) Call(mb, m.OnDisable);
            }
        }

        /// <summary>Start, once, for every running behaviour that has not started, including ones added meanwhile.</summary>
        static void RunStarts()
        {
            while (true)
            {
                bool any = false;
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (mb.started || !mb.running || mb.destroyed) continue;
                    mb.started = true;
                    any = true;
                    MethodInfo start = Messages(mb.GetType()).Start;
                    if (start != null) Call(mb, start);
                }
                if (!any) return;
            }
        }

        // ---------------------------------------------------------------- destroy

        static readonly List<Object> destroyQueue = new List<Object>();

        internal static void QueueDestroy(Object obj)
        {
            if (Object.Alive(obj) && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                if (go.tr.parentTransform != null) go.tr.parentTransform.children.Remove(go.tr);
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopRoutines(mb, r => true);
                    if (mb.running)
                    {
                        mb.running = false;
                        MethodInfo onDisable = Messages(mb.GetType()).OnDisable;
                        if (onDisable != null) Call(mb, onDisable);
                    }
                }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.tr.children.ToArray()) MarkDestroyed(child.go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb) { StopRoutines(mb, r => true); mb.running = false; }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            roots.Remove(go.tr);
        }

        static void EndOfFrame()
        {
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.waitFor is WaitForEndOfFrame) Step(c);
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            ProcessSceneLoads();
        }

        // ---------------------------------------------------------------- coroutines

        static readonly List<Coroutine> routines = new List<Coroutine>();

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.go == null || owner.destroyed || !owner.go.activeInHierarchy || !owner.go.inWorld)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in routines.ToArray())
                if (c.owner == (object)owner && !c.done && which(c)) Stop(c);
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
            foreach (Coroutine n in routines.ToArray())
                if (n.nestedIn == c && !n.done) Stop(n);
        }

        static bool Ready(Coroutine c)
        {
            if (c.yieldFrame >= frameCount) return false;
            switch (c.waitFor)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= c.resumeAt - 1e-4f;
                case WaitForEndOfFrame _: return false;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine child: return child.done;
                default: return true;
            }
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (c.done) return;
            if (!more)
            {
                Stop(c);
                Coroutine waiter = c.waiter;
                if (waiter != null && !waiter.done && waiter.waitFor == c) { waiter.yieldFrame = -1; Step(waiter); }
                return;
            }
            object y = c.routine.Current;
            c.yieldFrame = frameCount;
            c.waitFor = y;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else if (y is IEnumerator nested)
            {
                Coroutine child = StartRoutine(c.owner, nested, null);
                if (child != null) child.nestedIn = c;
                c.waitFor = child;
                y = child;
            }
            if (y is Coroutine ch && !ch.done) ch.waiter = c;
        }

        // ---------------------------------------------------------------- scenes

        sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int frame;
        }

        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        internal static readonly List<Scene> loadedScenes = new List<Scene>();
        internal static Scene activeScene;

        static void ResetScenes()
        {
            pendingLoads.Clear();
            loadedScenes.Clear();
            activeScene = default(Scene);
            SceneManager.ClearEvents();
        }

        /// <summary>Queues a load: a plain LoadScene at the end of this frame, an async one at the end of the next.</summary>
        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, bool async)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var load = new PendingLoad { name = name, mode = mode, op = new AsyncOperation() };
            load.frame = async || !inFrame ? frameCount + 1 : frameCount;
            pendingLoads.Add(load);
            return load.op;
        }

        static void ProcessSceneLoads()
        {
            foreach (PendingLoad load in pendingLoads.ToArray())
            {
                if (load.frame > frameCount) continue;
                pendingLoads.Remove(load);
                LoadNow(load.name, load.mode);
                load.op.isDone = true;
            }
        }

        /// <summary>Single: destroy the roots not kept by DontDestroyOnLoad, then build; additive: just build.</summary>
        static void LoadNow(string name, LoadSceneMode mode)
        {
            var scene = new Scene(name, sceneOrder.IndexOf(name));
            var unloaded = new List<Scene>();
            if (mode == LoadSceneMode.Single)
            {
                foreach (Transform root in roots.ToArray())
                    if (!root.go.dontDestroyOnLoad) DestroyNow(root.go);
                unloaded.AddRange(loadedScenes);
                loadedScenes.Clear();
                activeScene = scene;
            }
            loadedScenes.Add(scene);
            if (activeScene.name == null) activeScene = scene;
            foreach (Scene old in unloaded)
            {
                try { SceneManager.RaiseUnloaded(old); }
                catch (Exception e) { LogException(e); }
            }
            deferDepth++;
            try { sceneBuilders[name](); }
            catch (Exception e) { LogException(e); }
            finally { deferDepth--; }
            if (deferDepth == 0)
                foreach (Transform root in roots.ToArray())
                    if (root.go.selfActive) Activate(root.go);
            try { SceneManager.RaiseLoaded(scene, mode); }
            catch (Exception e) { LogException(e); }
        }

        // ---------------------------------------------------------------- instantiate

        /// <summary>
        /// Clones a GameObject (or a Component's GameObject) with its children and components, copying the
        /// serialized fields and remapping references into the cloned hierarchy; Awake/OnEnable follow if active.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            deferDepth++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map, pairs);
                foreach (var pair in pairs) FieldCopier.CopyFields(pair.Key, pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.selfActive = source.prefabActive ?? source.selfActive;
                Register(copy);
                if (parent != null) copy.tr.SetParent(parent, worldSpace);
                if (position.HasValue) copy.tr.position = position.Value;
                if (rotation.HasValue) copy.tr.rotation = rotation.Value;
            }
            finally { deferDepth--; }
            if (copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag };
            copy.selfActive = source.selfActive;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component cc = c is Transform ? copy.tr : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { cc.go = copy; copy.components.Add(cc); }
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.tr.children)
            {
                if (child.go.destroyed) continue;
                GameObject childCopy = CopyTree(child.go, map, pairs);
                childCopy.tr.parentTransform = copy.tr;
                copy.tr.children.Add(childCopy.tr);
            }
            return copy;
        }

        static void Register(GameObject go)
        {
            AddToWorld(go);
            foreach (Transform child in go.tr.children) Register(child.go);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitFor;
        internal int yieldFrame;
        internal float resumeAt;
        /// <summary>The coroutine that waits for this one to finish.</summary>
        internal Coroutine waiter;
        /// <summary>Set when this runs a yielded IEnumerator of another coroutine (stops with it).</summary>
        internal Coroutine nestedIn;

        internal Coroutine() { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        internal abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        internal override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool isDone;
        internal AsyncOperation() { }
    }

    /// <summary>Simulated time: every frame lasts 1/30 s.</summary>
    public static class Time
    {
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }
}

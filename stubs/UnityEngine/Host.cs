// Stand-in for the Unity player loop: the host's side of the engine (frames on one thread, scenes, life cycle,
// coroutines, Invoke, deferred Destroy, input events). example/ and the tests drive it; the game never sees it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        static string persistentDataPath;
        public static string PersistentDataPath
        {
            // Defaults to a game-data folder in the system temp directory, not a per-application
            // folder as Unity's persistentDataPath is.
            get => persistentDataPath ??= System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
            set => persistentDataPath = value;
        }
        public static bool QuitRequested { get; internal set; }
        public static event Action Updated;
        public static event Action<IList<GameObject>> SceneBuilt;
        public static event Action<string> Logged;
        public static SynchronizationContext Context { get; } = new FrameContext();

        internal static int screenWidth = 1080, screenHeight = 1920, frameCount, suspend;
        internal static Thread frameThread;
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        internal static float Now => (float)clock.Elapsed.TotalSeconds;

        static readonly ConcurrentQueue<Action> posts = new ConcurrentQueue<Action>();
        internal static readonly List<GameObject> sceneRoots = new List<GameObject>(), keepRoots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static GameObject pointerTarget;
        static bool pointerIsDown;
        static readonly object logLock = new object();

        // ---- host API ----
        public static void SetScreen(int width, int height) { screenWidth = width; screenHeight = height; }
        public static void Post(Action action) => posts.Enqueue(action);
        // Runs host code that calls into the game (a button's call) now, as game code: awaits in it come back in frames.
        public static void Invoke(Action action) => OnThread(action);
        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = null;
            OnThread(() => c = StartRoutine(routine, null));
            return c;
        }
        public static void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;
        public static void SetMousePosition(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
        public static GameObject Find(string path) => FindPath(path, false);

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            if (asset is GameObject g)
            {
                Detach(g);
                g.kind = RootKind.Asset;
                Refresh(g);
            }
        }

        // Builds prefab assets (or anything else) with the life cycle held back, as a scene's build action is.
        public static void BuildAssets(Action build) => OnThread(() =>
        {
            suspend++;
            try { build(); } finally { suspend--; }
            foreach (var g in sceneRoots.Concat(keepRoots).ToArray()) Refresh(g);
        });

        public static void LoadScene(int buildIndex) => OnThread(() =>
        {
            if (!scenes.TryGetValue(buildIndex, out var build)) throw new ArgumentException("No scene registered for build index " + buildIndex);
            // Unity's SceneManager.LoadScene finishes in the next frame. Here the old scene roots
            // are destroyed and the new scene is built and awoken within this call, while roots
            // kept on load survive.
            foreach (var g in sceneRoots.ToArray()) DestroyNow(g);
            sceneRoots.Clear();
            suspend++;
            try
            {
                build();
                var roots = sceneRoots.Where(g => !g.destroyed).ToList();
                Guard(() => SceneBuilt?.Invoke(roots));
            }
            finally { suspend--; }
            foreach (var g in sceneRoots.Concat(keepRoots).ToArray()) Refresh(g);
        });

        public static void PointerDown(GameObject go) { Input.down = true; pointerTarget = go; pointerIsDown = true; Frame(); }
        public static void PointerUp(GameObject go) { Input.up = true; pointerTarget = go; pointerIsDown = false; Frame(); }
        public static void TriggerEnter(GameObject target, GameObject other) => Trigger(target, other, "OnTriggerEnter2D");
        public static void TriggerExit(GameObject target, GameObject other) => Trigger(target, other, "OnTriggerExit2D");

        static void Trigger(GameObject target, GameObject other, string message) => OnThread(() =>
        {
            if (!target || !other || !target.activeInHierarchy) return;
            // Unity sends trigger messages only between colliders with a rigidbody involved. Here
            // neither is needed: the target needs no collider, and other gets a BoxCollider2D on
            // first use if it has no Collider2D.
            var col = other.GetComponent<Collider2D>() ?? other.AddComponent<BoxCollider2D>();
            foreach (var b in target.comps.OfType<MonoBehaviour>().ToArray())
                if (!b.Dead) Call(b, message, col);
        });

        public static void Run(float seconds)
        {
            var end = Now + seconds;
            do { Frame(); if (Now < end) Thread.Sleep(10); } while (Now < end);
        }

        public static void Frame() => OnThread(FrameBody);

        static void FrameBody()
        {
            var now = Now;
            // deltaTime is the whole wall-clock gap since the previous Frame, however long the
            // host waited between calls. Unity caps it at Time.maximumDeltaTime.
            Time.deltaTime = now - Time.time;
            Time.time = now;
            frameCount++;
            for (int n = posts.Count; n > 0 && posts.TryDequeue(out var a); n--) Guard(a);
            foreach (var op in operations.ToArray()) Guard(() => op.Step());
            if (pointerTarget != null) { var t = pointerTarget; pointerTarget = null; Guard(() => DeliverPointer(t, pointerIsDown)); }
            var snapshot = behaviours.ToArray();
            foreach (var b in snapshot)
                if (b.live && !b.started && b is MonoBehaviour && !b.Dead) { b.started = true; Call(b, "Start"); }
            foreach (var b in snapshot)
                if (b.live && b.started && !b.Dead) Call(b, "Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.lastFrame == frameCount) continue;
                if (c.owner is not null && (c.owner.Dead || !c.owner.go.activeInHierarchy)) { c.done = true; continue; }
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.target.Dead) Call(inv.target, inv.method);
            }
            foreach (var d in Updated?.GetInvocationList() ?? new Delegate[0]) Guard(() => ((Action)d)());
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            Input.down = Input.up = false;
        }

        public static void Reset() => OnThread(() =>
        {
            foreach (var g in sceneRoots.Concat(keepRoots).ToArray()) Guard(() => DestroyNow(g));
            sceneRoots.Clear(); keepRoots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear();
            pendingDestroy.Clear(); operations.Clear(); scenes.Clear(); resources.Clear(); Resources.cache.Clear();
            while (posts.TryDequeue(out _)) { }
            Updated = null; SceneBuilt = null; Logged = null;
            PlayerPrefs.data = null;
            QuitRequested = false;
            Input.down = Input.up = false; Input.mousePosition = default; pointerTarget = null;
            suspend = 0; frameCount = 0;
            clock.Restart();
            Time.time = Time.deltaTime = 0;
            screenWidth = 1080; screenHeight = 1920;
        });

        // ---- internals used by the engine classes ----
        // Game code runs with Context as the SynchronizationContext, so awaits come back in a frame. A caller's own context
        // (xunit's) is put back afterwards: its awaits must not wait for frames. A thread without one keeps Context.
        internal static void OnThread(Action body)
        {
            frameThread = Thread.CurrentThread;
            var previous = SynchronizationContext.Current;
            if (previous != Context) SynchronizationContext.SetSynchronizationContext(Context);
            try { body(); }
            finally { if (previous != null && previous != Context) SynchronizationContext.SetSynchronizationContext(previous); }
        }

        internal static void Write(string line)
        {
            lock (logLock) { Console.WriteLine(line); Console.Out.Flush(); }
            Logged?.Invoke(line);
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(e);
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        static MethodInfo Lookup(Type type, string name, Type arg)
        {
            var key = (type, name, arg);
            if (methods.TryGetValue(key, out var m)) return m;
            var args = arg == null ? Type.EmptyTypes : new[] { arg };
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            return methods[key] = m;
        }

        internal static void Call(Behaviour b, string name, Collider2D arg = null)
        {
            var m = Lookup(b.GetType(), name, arg == null ? null : typeof(Collider2D));
            if (m == null) return;
            try { m.Invoke(b, arg == null ? null : new object[] { arg }); }
            catch (Exception e) { LogException(e); }
        }

        internal static void Register(Behaviour b) => behaviours.Add(b);

        internal static bool Live(GameObject g) => suspend == 0 && !g.destroying && !g.destroyed && g.activeInHierarchy;

        internal static void Sync(Behaviour b)
        {
            if (b.destroyed || b.go == null) return;
            if (!b.awoken && !b.destroying && Live(b.go)) { b.awoken = true; Call(b, "Awake"); }
            bool want = b.awoken && b.enabled && !b.destroying && !b.destroyed && Live(b.go);
            if (want && !b.live) { b.live = true; Call(b, "OnEnable"); }
            else if (!want && b.live) { b.live = false; Call(b, "OnDisable"); }
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is Behaviour b) Sync(b);
            foreach (var ch in g.transform.children.ToArray()) Refresh(ch.go);
        }

        internal static GameObject RootOf(GameObject g)
        {
            while (g.transform._parent is not null) g = g.transform._parent.go;
            return g;
        }

        internal static void AddRoot(GameObject g, RootKind kind)
        {
            g.kind = kind;
            if (kind == RootKind.Scene) sceneRoots.Add(g);
            else if (kind == RootKind.Keep) keepRoots.Add(g);
        }

        static void Detach(GameObject g)
        {
            var t = g.transform;
            if (t._parent is null) { sceneRoots.Remove(g); keepRoots.Remove(g); }
            else { t._parent.children.Remove(t); t._parent = null; }
        }

        internal static void Reparent(Transform t, Transform p, bool keepWorld)
        {
            if (ReferenceEquals(t._parent, p)) return;
            var world = t.position;
            var kind = RootOf(t.go).kind;
            Detach(t.go);
            if (p is null) AddRoot(t.go, kind);
            else { t._parent = p; p.children.Add(t); }
            if (keepWorld) t.position = world;
            Refresh(t.go);
        }

        // Puts a fresh copy into the world (Instantiate): under parent keeping its local position, or as a scene root.
        internal static void Place(GameObject g, Transform parent)
        {
            if (parent is null) AddRoot(g, RootKind.Scene);
            else { g.transform._parent = parent; parent.children.Add(g.transform); }
            Refresh(g);
        }

        internal static void KeepOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g == null) return;
            // For a child object, its whole root is kept with no warning. Unity's
            // DontDestroyOnLoad warns that it only works for root GameObjects.
            g = RootOf(g);
            if (g.kind != RootKind.Scene) return;
            sceneRoots.Remove(g);
            AddRoot(g, RootKind.Keep);
        }

        internal static void DestroyLater(Object o)
        {
            if (o is null || o.destroyed || pendingDestroy.Contains(o)) return;
            pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is Transform tr) o = tr.go;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                void Gather(GameObject x) { all.Add(x); foreach (var ch in x.transform.children) Gather(ch.go); }
                Gather(g);
                foreach (var x in all) x.destroying = true;
                Refresh(g);
                foreach (var x in all)
                    foreach (var b in x.comps.OfType<Behaviour>().ToArray())
                        if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.comps) c.destroyed = true;
                }
                Detach(g);
                g.kind = RootKind.Asset;
            }
            else if (o is Behaviour b)
            {
                b.destroying = true;
                Sync(b);
                if (b.awoken) Call(b, "OnDestroy");
                b.destroyed = true;
                b.go?.comps.Remove(b);
            }
            else if (o is Component c) { c.destroyed = true; c.go?.comps.Remove(c); }
            else o.destroyed = true;
        }

        internal static Transform FindUnder(Transform t, string path, bool activeOnly)
        {
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.go.name == part && !c.go.destroyed && (!activeOnly || c.go.active));
                if (t is null) return null;
            }
            return t;
        }

        internal static GameObject FindPath(string path, bool activeOnly)
        {
            var roots = sceneRoots.Concat(keepRoots).Where(r => !r.destroyed && (!activeOnly || r.active)).ToList();
            var trimmed = path.TrimStart('/');
            var parts = trimmed.Split('/', 2);
            foreach (var r in roots.Where(r => r.name == parts[0]))
            {
                if (parts.Length == 1) return r;
                var t = FindUnder(r.transform, parts[1], activeOnly);
                if (t is not null) return t.go;
            }
            if (path.Contains('/')) return null;
            foreach (var r in roots)   // a bare name matches any object in the hierarchy, as in Unity
            {
                var hit = r.GetComponentsInChildren<Transform>(!activeOnly).FirstOrDefault(t => t.go.name == path);
                if (hit is not null) return hit.go;
            }
            return null;
        }

        static void DeliverPointer(GameObject go, bool down)
        {
            // The object the host names counts as the hit: no raycast, Canvas or EventSystem is
            // consulted, unlike Unity's UI input.
            if (!go || !go.activeInHierarchy) return;
            var data = new EventSystems.PointerEventData();
            for (var t = go.transform; t is not null; t = t._parent)
            {
                var handlers = t.go.comps.Where(c => c is Behaviour b && b.live &&
                    (down ? c is EventSystems.IPointerDownHandler : c is EventSystems.IPointerUpHandler)).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers)
                    Guard(() => { if (down) ((EventSystems.IPointerDownHandler)h).OnPointerDown(data); else ((EventSystems.IPointerUpHandler)h).OnPointerUp(data); });
                return;
            }
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartRoutine(IEnumerator routine, MonoBehaviour owner)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner is not null && (owner.Dead || !owner.go.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = frameCount;
            try
            {
                while (true)
                {
                    if (c.done) return;
                    if (c.waitFor is Coroutine w && !w.done) return;
                    if (c.waitFor is AsyncOperation op && !op.isDone) return;
                    if (c.waitUntil >= 0 && Time.time < c.waitUntil) return;
                    c.waitFor = null;
                    c.waitUntil = -1;
                    var top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        if (c.stack.Count == 0) { c.done = true; return; }
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator nested: c.stack.Push(nested); continue;
                        case WaitForSeconds ws: c.waitUntil = Time.time + ws.seconds; return;
                        case Coroutine other: c.waitFor = other; return;
                        case AsyncOperation aop: c.waitFor = aop; return;
                        // Any value not matched above resumes one frame later. Unity resumes a
                        // WaitForEndOfFrame at the end of the same frame and a WaitForFixedUpdate
                        // after the next physics step.
                        default: return;   // null, 0 or anything else: next frame
                    }
                }
            }
            catch (Exception e) { c.done = true; LogException(e); }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Time.time + delay));

        internal static void LoadSceneAsync(AsyncOperation op) => operations.Add(op);

        sealed class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == frameThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Host.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

// The host that stands in for Unity's player loop (not a Unity type): scene loading, simulated frames,
// deferred destruction, and a single-threaded TaskScheduler/SynchronizationContext on which task
// continuations (Firebase's ContinueWith) run as part of the frame loop. Used by the console player and tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float Step = 1f / 30f;

        public static string ProjectRoot { get; private set; }
        public static string DataPath { get; private set; }
        public static bool Offline { get; set; }
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;   // the device's language; a test may set it
        public static string Version { get; set; } = "1.0.0";
        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; private set; }
        // Where Application.OpenURL and the player print (stdout unless a test captures it).
        public static TextWriter Out { get; set; } = Console.Out;
        // Exceptions thrown by game callbacks and coroutines (logged, as Unity does, and listed here).
        public static readonly List<string> Errors = new List<string>();
        // Calls made on AndroidJavaClass/AndroidJavaObject.
        public static readonly List<string> DeviceCalls = new List<string>();
        // Raised by Reset, so other stand-ins can clear their statics.
        public static event Action Resetting;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static string pendingScene;
        static AsyncOperation pendingOp;
        static bool inFrame, loading;

        #region set-up
        // projectRoot: the folder holding src/Assets (found from the current or program folder when null).
        public static void Init(string dataDir = null, bool offline = false, string projectRoot = null)
        {
            ProjectRoot = projectRoot ?? FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory)
                ?? throw new DirectoryNotFoundException("no src/Assets above " + Directory.GetCurrentDirectory());
            DataPath = Path.GetFullPath(dataDir ?? ".player-data");
            Directory.CreateDirectory(DataPath);
            Offline = offline;
        }
        static string FindRoot(string dir)
        {
            for (; dir != null; dir = Path.GetDirectoryName(dir))
                if (Directory.Exists(Path.Combine(dir, "src", "Assets"))) return dir;
            return null;
        }

        // Everything back to the start, for the next test: objects (with their OnDisable/OnDestroy), time, prefs, input.
        public static void Reset()
        {
            Invoke(() => { foreach (GameObject g in roots.ToArray()) DestroyNow(g); });
            roots.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            pendingOp = null;
            Coroutines.running.Clear();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            while (scheduler.queue.TryDequeue(out _)) { }
            Errors.Clear();
            DeviceCalls.Clear();
            QuitRequested = false;
            SceneName = null;
            Resetting?.Invoke();
        }
        #endregion

        #region frames
        // Loads a scene now (between frames); during a frame the load happens at the frame's end.
        public static void LoadScene(string name) { RequestScene(name, null); }

        // One frame: physics, the input action (as UICamera would in Update), Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destruction, a requested scene load, task continuations.
        public static void Frame(Action input = null) { Invoke(() => FrameBody(input)); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Step);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        static void FrameBody(Action input)
        {
            inFrame = true;
            try
            {
                Time.Advance();
                Physics.Step(Time.deltaTime);
                input?.Invoke();
                List<MonoBehaviour> live = Live();
                foreach (MonoBehaviour mb in live) if (mb.live && !mb.started) { mb.started = true; Callbacks.Invoke(mb, "Start"); }
                foreach (MonoBehaviour mb in live) if (mb.live && mb.started) Callbacks.Invoke(mb, "Update");
                Coroutines.Resume(false);
                foreach (MonoBehaviour mb in Live()) if (mb.live && mb.started) Callbacks.Invoke(mb, "LateUpdate");
                Coroutines.Resume(true);
                while (pendingDestroy.Count > 0)
                {
                    Object o = pendingDestroy[0];
                    pendingDestroy.RemoveAt(0);
                    DestroyNow(o);
                }
                if (pendingScene != null)
                {
                    string name = pendingScene;
                    AsyncOperation op = pendingOp;
                    pendingScene = null;
                    pendingOp = null;
                    DoLoadScene(name);
                    if (op != null) op.isDone = true;
                }
            }
            finally
            {
                Input.EndFrame();
                inFrame = false;
            }
        }

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in ActiveObjects())
                foreach (Component c in g.comps) if (c is MonoBehaviour mb && mb.live) list.Add(mb);
            return list;
        }

        // Every active object, roots first, depth-first.
        internal static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) AddActive(r, list);
            return list;
        }
        static void AddActive(GameObject g, List<GameObject> list)
        {
            if (!g.activeInHierarchy) return;
            list.Add(g);
            foreach (Transform c in g.transform.children) AddActive(c.go, list);
        }

        // Input for the coming frame: a key down for one frame; the pointer (mouse button 0 / one touch) at x, y, held or not.
        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }
        public static void SetPointer(float x, float y, bool held)
        {
            Input.pointer = new Vector3(x, y, 0);
            if (held && !Input.held) Input.down = true;
            if (!held && Input.held) Input.up = true;
            Input.held = held;
        }
        public static bool PointerHeld { get { return Input.held; } }

        // Sends a message (e.g. OnApplicationFocus) to every active object; the MonoBehaviours that have it answer.
        public static void Broadcast(string message, object value = null)
        {
            Invoke(() =>
            {
                foreach (GameObject g in ActiveObjects()) g.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            });
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (GameObject g in ActiveObjects()) g.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
        }
        #endregion

        #region objects
        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            // Between frames the object goes at once, whereas Unity's Destroy always waits until
            // the current Update loop is over.
            if (!inFrame) DestroyNow(o);
            else if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                g.dying = true;
                RefreshTree(g);          // OnDisable, coroutines stopped
                MarkDestroyed(g);        // OnDestroy
                Transform p = g.transform.parentValue;
                if (p is null) roots.Remove(g); else p.children.Remove(g.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c.live) { c.live = false; c.EngineDisable(); }
                if (c.awoken) c.EngineDestroy();
                Forget(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (c.destroyed) continue;
                if (c.awoken) c.EngineDestroy();
                Forget(c);
            }
            foreach (Transform t in g.transform.children.ToArray()) MarkDestroyed(t.go);
            g.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            c.destroyed = true;
        }

        // Calls Awake/OnEnable or OnDisable on the object and its children as their active state now requires.
        internal static void RefreshTree(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Component c in g.comps.ToArray()) c.SyncState();
            foreach (Transform t in g.transform.children.ToArray()) RefreshTree(t.go);
        }

        // Turns a built (asset) tree into scene objects.
        internal static void Adopt(GameObject g)
        {
            g.isAsset = false;
            foreach (Transform t in g.transform.children) Adopt(t.go);
        }
        #endregion

        #region scenes
        internal static void RequestScene(string name, AsyncOperation op)
        {
            if (inFrame || loading || op != null) { pendingScene = name; pendingOp = op; return; }
            // Outside a frame the scene is loaded within this call, whereas Unity's
            // SceneManager.LoadScene only finishes the load in the next frame.
            Invoke(() => DoLoadScene(name));
        }

        // name: a scene of src/Assets/Scenes, or the path of a .scene file.
        static void DoLoadScene(string name)
        {
            string path = name.EndsWith(".scene") ? Path.GetFullPath(name) : Path.Combine(ProjectRoot, "src", "Assets", "Scenes", name + ".scene");
            if (!File.Exists(path)) { Debug.LogError("Scene '" + name + "' couldn't be loaded (" + path + ")"); return; }
            List<GameObject> built = Layout.Build(path);   // first, so a layout error leaves the old scene
            loading = true;
            try
            {
                foreach (GameObject g in roots.ToArray()) if (!g.dontDestroy) DestroyNow(g);
                SceneName = Path.GetFileNameWithoutExtension(path);
                foreach (GameObject g in built) { Adopt(g); roots.Add(g); }
                foreach (GameObject g in built) RefreshTree(g);
            }
            finally { loading = false; }
        }
        #endregion

        #region tasks
        sealed class LoopScheduler : TaskScheduler
        {
            internal readonly ConcurrentQueue<Task> queue = new ConcurrentQueue<Task>();
            internal Thread loopThread;
            protected override void QueueTask(Task task) { queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool wasQueued) { return Thread.CurrentThread == loopThread && TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { return queue.ToArray(); }
            internal void RunPending() { while (queue.TryDequeue(out Task t)) TryExecuteTask(t); }
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { Task.Factory.StartNew(() => d(state), CancellationToken.None, TaskCreationOptions.None, scheduler); }
            public override void Send(SendOrPostCallback d, object state) { d(state); }
        }

        static readonly LoopScheduler scheduler = new LoopScheduler();
        static readonly LoopContext context = new LoopContext();

        // Runs the action on the frame loop's scheduler, then every task continuation queued there.
        public static void Invoke(Action action)
        {
            SynchronizationContext before = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            scheduler.loopThread = Thread.CurrentThread;
            try
            {
                Task t = Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, scheduler);
                scheduler.RunPending();
                if (t.IsFaulted) ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
            }
            finally { SynchronizationContext.SetSynchronizationContext(before); }
        }
        #endregion
    }
}

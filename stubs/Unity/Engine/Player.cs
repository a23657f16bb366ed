// Stand-in for Unity's player: the main thread and its loop (about 60 frames a second), the
// messages that Unity sends to behaviours, scene loading and the wiring of scene references.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(float time, Action action)> s_Timers = new List<(float, Action)>();
        static readonly Queue<Action> s_MainQueue = new Queue<Action>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static string s_PendingScene;
        static Thread s_MainThread;
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static bool s_Loading;
        internal static Scene s_ActiveScene;
        static int s_SceneHandle = 1;
        static volatile bool s_Running;

        /// <summary>False in tests: Application.Quit then only sends OnApplicationQuit.</summary>
        public static bool ExitOnQuit = true;
        public static int QuitRequests;
        public static bool IsMainThread => Thread.CurrentThread == s_MainThread;
        public static event Action<string> SceneLoaded;

        /// <summary>The scene table: each scene that the code loads, by name, with what builds it.</summary>
        public static void AddScene(string name, Action build) => s_Scenes[name] = build;

        /// <summary>Starts the player loop on its own thread with the first scene.</summary>
        public static void Boot(string firstScene)
        {
            if (s_Running) { Run(() => SceneManager.LoadScene(firstScene)); return; }
            var ready = new ManualResetEventSlim();
            s_Running = true;
            s_MainThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                // Every static method marked RuntimeInitializeOnLoadMethod runs here, before the
                // first scene is built, whatever load type it names; by default Unity runs such
                // methods after the first scene has loaded.
                RuntimeInitialize();
                LoadSceneNow(firstScene);
                ready.Set();
                Loop();
            }) { Name = "Unity main thread", IsBackground = true };
            s_MainThread.Start();
            ready.Wait();
        }

        public static bool Running => s_Running;

        static void RuntimeInitialize()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine")))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var m in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) m.Invoke(null, null);
            }
        }
        public static void WaitForExit() => s_MainThread?.Join();

        /// <summary>Runs an action on the main thread between frames and waits for it.</summary>
        public static void Run(Action action)
        {
            if (IsMainThread || !s_Running) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                if (!done.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("main thread did not answer");
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }
        public static T Run<T>(Func<T> f) { T r = default; Run(() => { r = f(); }); return r; }
        public static void Post(Action a) { lock (s_MainQueue) s_MainQueue.Enqueue(a); }

        internal static float RealTime => (float)s_Clock.Elapsed.TotalSeconds;

        static void Loop()
        {
            double last = s_Clock.Elapsed.TotalSeconds;
            while (s_Running)
            {
                double start = s_Clock.Elapsed.TotalSeconds;
                Time.Advance((float)Math.Min(start - last, 0.333));
                last = start;
                try { Frame(); }
                catch (Exception e) { Debug.LogException(e); }
                double spent = s_Clock.Elapsed.TotalSeconds - start;
                int sleep = (int)((1.0 / 60 - spent) * 1000);
                if (sleep > 0) Thread.Sleep(sleep);
            }
        }

        static void Frame()
        {
            Input.BeginFrame();
            RunQueue();
            if (s_PendingScene != null) { var n = s_PendingScene; s_PendingScene = null; LoadSceneNow(n); }
            RunStarts();
            // Bodies move once a frame by that frame's deltaTime, and no FixedUpdate message is
            // ever sent, whereas Unity steps 2D physics on its fixed timestep, zero or more times
            // a frame, alongside FixedUpdate.
            Physics2D.Step(Time.deltaTime);
            foreach (var b in Behaviours()) Send(b, "Update");
            Coroutines.Step(false);
            RunTimers();
            Invokes.Step();
            DG.Tweening.DOTween.Step();
            foreach (var b in Behaviours()) Send(b, "LateUpdate");
            Coroutines.Step(true);
            Destroys();
            Input.EndFrame();
            Time.frameCount++;
        }

        static void RunQueue()
        {
            while (true)
            {
                Action a;
                lock (s_MainQueue) { if (s_MainQueue.Count == 0) return; a = s_MainQueue.Dequeue(); }
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<MonoBehaviour>())
                .Where(b => b.m_Enabled && b.m_Started && !b.m_Destroyed).ToList();

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var r in s_Roots.ToList())
                if (!r.m_Destroyed)
                    foreach (var t in r.transform.SelfAndDescendants())
                        if (!t.gameObject.m_Destroyed) yield return t.gameObject;
        }

        internal static void Register(GameObject go)
        {
            go.m_Scene = s_ActiveScene;
            if (!go.m_IsAsset) s_Roots.Add(go);
        }
        internal static void AddRoot(GameObject go) { if (!go.m_IsAsset && !s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);

        /// <summary>Makes a GameObject that is no part of any scene: a prefab.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name, false) { m_IsAsset = true };
            return go;
        }

        // ---------------- messages ----------------
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Method(Type t, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((t, name), out var m)) return m;
                for (var k = t; k != null && m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                    m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return s_Methods[(t, name)] = m;
            }
        }

        internal static void Send(MonoBehaviour b, string name, object arg = null)
        {
            var m = Method(b.GetType(), name);
            if (m == null || b.m_Destroyed) return;
            try
            {
                var args = m.GetParameters().Length == 1 ? new[] { arg } : null;
                var r = m.Invoke(b, args);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // while Unity does not run Awake or Update as coroutines.
                if (r is System.Collections.IEnumerator e && b.gameObject.activeInHierarchy) Coroutines.Start(b, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Calls the method on each behaviour of the object that has it; false when none has.</summary>
        internal static bool SendMessage(GameObject go, string name, object arg)
        {
            bool found = false;
            foreach (var b in go.m_Components.OfType<MonoBehaviour>().ToList())
            {
                if (Method(b.GetType(), name) != null) found = true;
                Send(b, name, arg);
            }
            return found;
        }

        static void AwakeAndEnable(MonoBehaviour b)
        {
            if (b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.m_Awoken) { b.m_Awoken = true; Send(b, "Awake"); }
            if (b.m_Enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Send(b, "OnEnable");
                if (!b.m_Started && !s_PendingStart.Contains(b)) s_PendingStart.Add(b);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_Loading || !(c is MonoBehaviour b)) return;
            AwakeAndEnable(b);
        }

        internal static void Awaken(GameObject go)
        {
            if (s_Loading || go.m_IsAsset) return;
            foreach (var t in go.transform.SelfAndDescendants().ToList())
                foreach (var b in t.gameObject.m_Components.OfType<MonoBehaviour>().ToList()) AwakeAndEnable(b);
        }

        internal static void ActivityChanged(GameObject go, bool active)
        {
            if (s_Loading || go.m_IsAsset) return;
            foreach (var t in go.transform.SelfAndDescendants().ToList())
            {
                if (t.gameObject.activeInHierarchy != active) continue;
                foreach (var b in t.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) AwakeAndEnable(b);
                    else { Disable(b); Coroutines.StopAll(b); }
                }
            }
        }

        internal static void EnabledChanged(Behaviour c)
        {
            if (s_Loading || !(c is MonoBehaviour b)) return;
            if (b.m_Enabled) AwakeAndEnable(b); else Disable(b);
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var list = s_PendingStart.ToList();
                s_PendingStart.Clear();
                foreach (var b in list)
                    if (!b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled && !DestroyQueued(b)) { b.m_Started = true; Send(b, "Start"); }
            }
        }

        // ---------------- destroy ----------------
        /// <summary>What was destroyed this frame gets no Start, as in Unity.</summary>
        static bool DestroyQueued(MonoBehaviour b) =>
            s_DestroyQueue.Any(o => o == b || (o is GameObject g && b.transform.IsChildOf(g.transform)));

        internal static void QueueDestroy(Object o) { if (!s_DestroyQueue.Contains(o)) s_DestroyQueue.Add(o); }
        static void Destroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var list = s_DestroyQueue.ToList();
                s_DestroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var all = go.transform.SelfAndDescendants().ToList();
                foreach (var t in all)
                    foreach (var b in t.gameObject.m_Components.OfType<MonoBehaviour>().ToList()) { Disable(b); }
                foreach (var t in all)
                    foreach (var c in t.gameObject.m_Components.ToList())
                    {
                        if (c is MonoBehaviour b) { Coroutines.StopAll(b); Invokes.Cancel(b, null); if (b.m_Awoken) Send(b, "OnDestroy"); }
                        c.m_Destroyed = true;
                    }
                foreach (var t in all) { t.gameObject.m_Destroyed = true; DG.Tweening.DOTween.KillTarget(t); }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Roots.Remove(go);
            }
            else if (o is Transform tr) DestroyNow(tr.gameObject);
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) { Disable(b); Coroutines.StopAll(b); Invokes.Cancel(b, null); if (b.m_Awoken) Send(b, "OnDestroy"); }
                c.m_Destroyed = true;
                c.gameObject?.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        // ---------------- timers ----------------
        internal static void After(float seconds, Action a) => s_Timers.Add((Time.time + seconds, a));
        static void RunTimers()
        {
            var due = s_Timers.Where(t => t.time <= Time.time).ToList();
            foreach (var t in due) { s_Timers.Remove(t); try { t.action(); } catch (Exception e) { Debug.LogException(e); } }
        }

        // ---------------- scenes ----------------
        internal static void RequestScene(string name)
        {
            if (!s_Scenes.ContainsKey(name)) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings."); return; }
            if (!s_Running) { LoadSceneNow(name); return; }
            s_PendingScene = name;
        }

        static void LoadSceneNow(string name)
        {
            foreach (var r in s_Roots.ToList())
                if (r.m_Scene.handle != Scene.DontDestroy.handle) DestroyNow(r);
            s_PendingStart.RemoveAll(b => b.m_Destroyed);
            s_ActiveScene = new Scene(name, ++s_SceneHandle);
            s_Loading = true;
            var before = new List<GameObject>();
            try
            {
                s_Scenes[name]();
                Wiring.Wire(SceneObjects().Where(g => g.m_Scene.handle == s_ActiveScene.handle).ToList());
            }
            finally { s_Loading = false; }
            foreach (var r in s_Roots.Where(g => g.m_Scene.handle == s_ActiveScene.handle).ToList())
                if (r.activeInHierarchy) Awaken(r);
            Debug.Log("Scene loaded: " + name);
            SceneLoaded?.Invoke(name);
        }

        internal static void Quit()
        {
            QuitRequests++;
            foreach (var g in SceneObjects().ToList())
                foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToList())
                    if (b.m_Awoken) Send(b, "OnApplicationQuit");
            // Quitting only ends the loop; unlike Unity, which on quitting also sends OnDisable
            // and OnDestroy to the scene's behaviours, nothing more is sent.
            if (ExitOnQuit) s_Running = false;
        }

        internal static void Pause(bool paused)
        {
            foreach (var g in SceneObjects().ToList())
                foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToList())
                    if (b.m_Awoken) Send(b, "OnApplicationPause", paused);
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Player.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

// Stand-in for the Unity engine's player loop (Unity itself cannot be had here): scenes by name,
// Start/Update, coroutines, Invoke, and work posted from other threads, about 30 frames a second.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly ConcurrentQueue<System.Action> posted = new ConcurrentQueue<System.Action>();
        static readonly List<System.Action> endOfFrame = new List<System.Action>();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        internal static float Now => (float)clock.Elapsed.TotalSeconds;
        internal static float DeltaTime = 1f / 30f;
        static string pendingScene;
        public static string CurrentScene { get; private set; }
        public static int LoopThread { get; private set; }

        /// <summary>Runs an action on the frame loop (from any thread).</summary>
        public static void Post(System.Action action) => posted.Enqueue(action);

        /// <summary>Runs an action on the frame loop and waits until it has run.</summary>
        public static void Call(System.Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == LoopThread) { action(); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public static void LoadLevel(string scene) => pendingScene = scene;

        internal static void AtEndOfFrame(System.Action action) => endOfFrame.Add(action);

        /// <summary>The object at this path if it exists, without making it (for the host); a part #N is the Nth active child, from 0.</summary>
        public static GameObject Lookup(string path)
        {
            string[] parts = path.Split('/');
            foreach (var go in GameObject.All().Where(g => g.name == parts[0]).ToList())
            {
                var t = go.transform;
                foreach (var p in parts.Skip(1)) t = p.StartsWith("#") && t != null ? t.children.Where(c => c.gameObject.activeSelf).ElementAtOrDefault(int.Parse(p.Substring(1))) : t?.Child(p);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>The components of an object, without adding any (for the host).</summary>
        public static IEnumerable<Component> ComponentsOf(GameObject go) => go.Components.ToList();

        /// <summary>Loads the first scene and runs the frame loop on this thread, for ever.</summary>
        public static void Run(string firstScene)
        {
            LoopThread = Thread.CurrentThread.ManagedThreadId;
            LoadLevel(firstScene);
            float last = Now;
            while (true)
            {
                float start = Now;
                DeltaTime = Math.Max(start - last, 0.001f);
                last = start;
                Frame();
                int rest = 33 - (int)((Now - start) * 1000);
                if (rest > 0) Thread.Sleep(rest);
            }
        }

        static void Frame()
        {
            // What came before this frame runs in it; what comes while it runs waits for the next.
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--) Guard(action);
            if (pendingScene != null) SwitchScene();
            foreach (var b in Behaviours.ToList())
                if (!b.started && b.Live) { b.started = true; Guard(() => b.RunStart()); }
            foreach (var b in Behaviours.ToList())
                if (b.started && b.Live) Guard(() => b.CallMessage("Update"));
            foreach (var r in routines.ToList()) if (r.Ready()) Step(r);
            foreach (var i in invokes.ToList())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (Now < i.at) continue;
                if (i.repeat > 0) i.at = Now + i.repeat; else invokes.Remove(i);
                Guard(() => i.owner.CallMessage(i.method));
            }
            foreach (var action in endOfFrame.ToList()) Guard(action);
            endOfFrame.Clear();
        }

        static void SwitchScene()
        {
            string scene = pendingScene;
            pendingScene = null;
            foreach (var go in Roots.ToList())
                if (!go.persistent) go.DestroyNow();
            CurrentScene = scene;
            Console.WriteLine("[scene] " + scene);
            // Unity builds a scene from its saved objects. Here a scene is only a new "UI Root"
            // object given the component type named "scene" plus the scene name, found by its
            // simple name in any loaded assembly.
            Type script = FindType("scene" + scene);
            var root = new GameObject("UI Root");
            if (script == null) Console.WriteLine("[scene] no script scene" + scene + " in this build");
            else root.AddComponent(script);
        }

        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t;
                try { t = asm.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); }
                catch (ReflectionTypeLoadException) { continue; }
                if (t != null) return t;
            }
            return null;
        }

        internal static void Guard(System.Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
        {
            var r = new Routine { owner = owner, e = e, handle = new Coroutine() };
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        static void Step(Routine r)
        {
            bool more = false;
            Guard(() => more = r.e.MoveNext());
            if (!more)
            {
                // As in Unity, a routine that waits on this one goes on at once, in the same frame.
                r.Finish();
                foreach (var parent in routines.Where(p => p.wait == r.handle).ToList()) Step(parent);
                return;
            }
            object w = r.e.Current;
            r.wait = w;
            if (w is WaitForSeconds s) r.until = Now + s.seconds;
            else if (w is IEnumerator nested) r.wait = StartRoutine(r.owner, nested);
            else r.until = 0;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
            => invokes.Add(new Invocation { owner = owner, method = method, at = Now + delay, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner) => invokes.RemoveAll(i => i.owner == owner);

        internal static void Forget(MonoBehaviour owner)
        {
            Behaviours.Remove(owner);
            foreach (var r in routines.Where(r => r.owner == owner).ToList()) r.Finish();
            CancelInvoke(owner);
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (var r in routines.Where(r => r.owner == owner).ToList()) r.Finish();
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator e;
            public object wait;
            public float until;
            public Coroutine handle;
            public bool Ready()
            {
                if (owner.destroyed) { Finish(); return false; }
                if (wait is WaitForSeconds) return Now >= until;
                if (wait is WWW www) return www.isDone;
                if (wait is Coroutine c) return c.done;
                return true;
            }
            public void Finish() { handle.done = true; routines.Remove(this); }
        }

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { internal bool done; }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}

// Part of the plain stand-in for the game engine, written from the calls in src/: the scene, the
// frame loop with its messages, invokes and coroutines, Time and Application. The player registers
// a builder for each level and runs frames; it is one engine per process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static bool building;
        private static string pendingLevel;
        private static float fixedTime;
        // Game time is summed in double, as frames far shorter than a float's step at a few hundred
        // seconds would otherwise leave Time.time standing still.
        private static double gameTime;
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;

        public static bool Quitting { get; private set; }
        public static int Errors { get; private set; }

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingFor;
            public bool done;
        }

        public static void Register(string level, Action builder) => builders[level] = builder;

        // Destroys every object not kept by DontDestroyOnLoad, builds the named scene and wakes it.
        public static void LoadLevelNow(string level)
        {
            foreach (GameObject g in objects.ToList())
                if (!g.keep && g.transform.parent == null)
                    Object.DestroyImmediate(g);
            building = true;
            try
            {
                // An unregistered level name throws KeyNotFoundException here, after the old scene
                // is already destroyed. Unity instead logs an error and loads nothing.
                builders[level]();
            }
            finally
            {
                building = false;
            }
            Application.loadedLevelName = level;
            Time.levelLoadTime = Time.time;
            Wake(objects.Where(g => !g.live && !g.prefab).ToList());
        }

        // Marks an object of the scene being built, and its children, as a prefab: no messages,
        // not found, not collided with.
        public static T Prefab<T>(T obj) where T : Object
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            go.prefab = true;
            foreach (Transform child in go.transform)
                Prefab(child.gameObject);
            return obj;
        }

        // Puts the engine back to its first state: no objects, time 0, no quit.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList())
                Object.DestroyImmediate(g);
            objects.Clear();
            invokes.Clear();
            routines.Clear();
            pendingLevel = null;
            Quitting = false;
            Errors = 0;
            Time.Reset();
            fixedTime = 0;
            gameTime = 0;
            Input.Clear();
            GUI.Clear();
        }

        internal static void Created(GameObject g)
        {
            objects.Add(g);
        }

        internal static void Remove(GameObject g)
        {
            objects.Remove(g);
            invokes.RemoveAll(i => ReferenceEquals(i.target.gameObject, g));
            routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, g));
        }

        public static IEnumerable<GameObject> Objects() => objects.Where(g => g.live && !g.destroyed).ToList();

        internal static void MakeLive(GameObject g)
        {
            if (building)
                return;
            List<GameObject> all = new List<GameObject>();
            Collect(g, all);
            Wake(all);
        }

        // Makes the objects live together, then wakes their components, so that each Awake finds
        // the others.
        private static void Wake(List<GameObject> all)
        {
            foreach (GameObject o in all)
                o.live = true;
            foreach (GameObject o in all)
                foreach (Component c in o.components.ToList())
                    Awake(c);
        }

        private static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform child in g.transform.children)
                Collect(child.gameObject, all);
        }

        internal static void Awake(Component c)
        {
            if (c is Behaviour b && !b.awoken && !c.gameObject.destroyed)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        // Calls the behaviour's method of that name, if it has one; a coroutine it returns is started.
        private static void Send(Behaviour b, string message)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
                return;
            try
            {
                if (method.Invoke(b, null) is IEnumerator routine && b is MonoBehaviour mb)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        private static void LogException(Exception e)
        {
            Errors++;
            Console.WriteLine(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        private static IEnumerable<Behaviour> Behaviours(bool enabledOnly)
        {
            foreach (GameObject g in Objects())
                foreach (Component c in g.components.ToList())
                    if (c is Behaviour b && (!enabledOnly || b.enabled) && !g.destroyed)
                        yield return b;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            // The returned Coroutine is a fresh empty object that is not linked to the routine.
            return new Coroutine();
        }

        // Runs a coroutine up to its next yield and notes what it waits for.
        private static void Step(Routine r)
        {
            try
            {
                while (r.stack.Count > 0)
                {
                    IEnumerator top = r.stack.Peek();
                    if (!top.MoveNext())
                    {
                        r.stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        r.stack.Push(nested);
                        continue;
                    }
                    r.waitingFor = top.Current;
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            r.done = true;
            routines.Remove(r);
        }

        private static void Resume(Func<object, bool> ready)
        {
            foreach (Routine r in routines.ToList())
                if (!r.done && routines.Contains(r) && !r.owner.gameObject.destroyed && ready(r.waitingFor))
                    Step(r);
        }

        // One frame: game time moves by the real time it took (at most maximumDeltaTime), or by
        // exactly 1 / captureFramerate while that is set.
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float delta = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : Math.Min((float)(now - lastFrame), Time.maximumDeltaTime);
            lastFrame = now;
            Time.deltaTime = delta * Time.timeScale;
            double frameTime = gameTime + Time.deltaTime;
            Time.frameCount++;
            foreach (Behaviour b in Behaviours(true).ToList())
                if (!b.started && b.enabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            while (fixedTime + Time.fixedDeltaTime <= frameTime)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = fixedTime;
                float saved = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (Behaviour b in Behaviours(true).ToList())
                    if (b.started && !b.gameObject.destroyed)
                        Send(b, "FixedUpdate");
                Time.deltaTime = saved;
            }
            gameTime = frameTime;
            Time.time = (float)frameTime;
            // Unlike Unity, no LateUpdate follows Update here, and OnGUI below is sent once a
            // frame rather than once for each GUI event.
            foreach (Behaviour b in Behaviours(true).ToList())
                if (b.started && !b.gameObject.destroyed)
                    Send(b, "Update");
            foreach (Invocation i in invokes.OrderBy(i => i.time).ToList())
            {
                if (i.time > Time.time || !invokes.Contains(i))
                    continue;
                if (i.repeat < 0)
                    invokes.Remove(i);
                else
                    i.time += Math.Max(i.repeat, 0.0001f);
                if (!i.target.gameObject.destroyed)
                    Send(i.target, i.method);
            }
            // Only a null yield or a finished WWW resumes here. A Coroutine yielded from
            // StartCoroutine is never ready, whereas Unity resumes the caller when that coroutine
            // ends.
            Resume(w => w == null || (w is WWW www && www.isDone));
            GUI.BeginPass();
            foreach (Behaviour b in Behaviours(true).ToList())
                if (!b.gameObject.destroyed)
                    Send(b, "OnGUI");
            GUI.EndPass();
            Input.Clear();
            Resume(w => w is WaitForEndOfFrame);
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadLevelNow(level);
            }
        }

        // Runs frames until the given game time has passed or the game quits.
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end && !Quitting)
                Frame();
        }

        internal static void LoadLevel(string level) => pendingLevel = level;

        internal static void Quit()
        {
            if (Quitting)
                return;
            foreach (Behaviour b in Behaviours(false).ToList())
                Send(b, "OnApplicationQuit");
            Quitting = true;
        }
    }

    public class Coroutine
    {
    }

    public class WaitForEndOfFrame
    {
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int captureFramerate { get; set; }
        public static int frameCount { get; internal set; }
        internal static float levelLoadTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            frameCount = 0;
            levelLoadTime = 0;
            captureFramerate = 0;
            timeScale = 1f;
            maximumDeltaTime = 0.3333333f;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        public static bool isWebPlayer => false;

        public static void LoadLevel(string name) => Engine.LoadLevel(name);
        public static void Quit() => Engine.Quit();

        /// <summary>
        /// Unity derives this path from the platform and the product. Here it is the
        /// PERSISTENT_DATA_PATH environment variable or a .creatures folder under the user's home,
        /// created on each read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".creatures");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // There is no renderer: the screenshot is a blank 1 x 1 PNG.
        public static void CaptureScreenshot(string filename)
        {
            // The file is written at once here, whereas Unity writes the capture after the frame
            // is rendered.
            File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        }
    }
}

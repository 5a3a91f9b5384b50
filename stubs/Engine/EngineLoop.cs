// Stand-in for the Unity engine's player loop. Unity has no such API: the Player and the tests
// drive the built scene through it, one frame at a time, and feed each frame's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        /// <summary>Engine time in seconds: the sum of the frames' lengths.</summary>
        public static float time;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quit;
        /// <summary>This frame's input, cleared after it.</summary>
        public static Touch[] touches = new Touch[0];
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static string guiTap;
        /// <summary>The labels of the GUI buttons drawn in the last frame.</summary>
        public static HashSet<string> guiLabels = new HashSet<string>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<GameObject> destroys = new List<GameObject>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();

        /// <summary>Runs the RuntimeInitializeOnLoadMethod methods, as Unity does after the scene loads.</summary>
        public static void StartScene()
        {
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == typeof(EngineLoop).Assembly.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
            foreach (var method in methods) Run(() => method.Invoke(null, null));
        }

        public static void Frame(float seconds)
        {
            time += seconds;
            GL.lines = 0;
            foreach (var behaviour in Live().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            Send("Update");
            foreach (var invocation in invokes.Where(i => i.due <= time).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(invocation)) continue;
                if (invocation.repeat < 0) invokes.Remove(invocation);
                else invocation.due += invocation.repeat;
                invocation.target.Send(invocation.method);
            }
            foreach (var coroutine in coroutines.ToList())
            {
                bool waiting = coroutine.routine.Current is AsyncOperation operation && !operation.isDone;
                if (!coroutine.owner.gameObject.activeInHierarchy || !waiting && !Step(coroutine.routine))
                {
                    coroutines.Remove(coroutine);
                }
            }
            Send("LateUpdate");
            foreach (var behaviour in Live().Where(b => b.GetComponent<Camera>() is Camera camera && camera.live))
            {
                behaviour.Send("OnPostRender");
            }
            guiLabels.Clear();
            Send("OnGUI");
            // What an OnDisable or OnDestroy destroys in turn waits for the next frame.
            var destroyed = destroys.ToList();
            destroys.Clear();
            foreach (var gameObject in destroyed) gameObject.Kill();
            touches = new Touch[0];
            keys.Clear();
            guiTap = null;
        }

        /// <summary>The app leaves (true) or comes back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (var behaviour in Live()) behaviour.Send("OnApplicationPause", paused);
        }

        /// <summary>Ends the scene (OnDisable and OnDestroy run) and clears the loop's state.</summary>
        public static void Reset()
        {
            foreach (var gameObject in objects.Where(go => go.transform.parent == null).ToList()) gameObject.Kill();
            objects.Clear();
            behaviours.Clear();
            destroys.Clear();
            invokes.Clear();
            coroutines.Clear();
            time = 0;
            quit = false;
        }

        static List<Behaviour> Live() => behaviours.Where(b => b.live).ToList();

        static void Send(string message)
        {
            foreach (var behaviour in Live().Where(b => b.live)) behaviour.Send(message);
        }

        internal static bool Step(IEnumerator routine)
        {
            bool more = false;
            Run(() => more = routine.MoveNext());
            return more;
        }

        /// <summary>An exception in a script is logged and the frame goes on, as in Unity.</summary>
        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }
}

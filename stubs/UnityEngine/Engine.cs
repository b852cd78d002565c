// Stand-in for Unity's player loop and MonoBehaviour: Engine is the host's entry that runs frames
// of the one live scene, calling each behaviour's messages as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = Engine.FindMessage(GetType(), methodName);
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            Engine.StartRoutine(this, methodName, (IEnumerator)method.Invoke(this, args));
        }

        /// <summary>
        /// Returns nothing here, while Unity's StartCoroutine returns a Coroutine that can be
        /// yielded or stopped.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { Engine.StartRoutine(this, null, routine); }

        // Stops only the coroutines that were started by this name.
        public void StopCoroutine(string methodName) { Engine.StopRoutines(this, methodName); }

        public void StopAllCoroutines() { Engine.StopRoutines(this, null); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Call { owner = this, method = methodName, at = Time.time + time }); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(c => c.owner == this && c.method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 s on every frame in this stub, while Unity's deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static string keyDown;
        internal static bool mouseDown;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(string name) { return keyDown == name; }

        /// <summary>
        /// Only the left button can be down here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
    }

    public static class Engine
    {
        internal class Call { public MonoBehaviour owner; public string method; public float at; }

        class Routine { public MonoBehaviour owner; public string name; public IEnumerator body; public int frame; public float at; public bool done; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Call> invokes = new List<Call>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frame;
        const float Epsilon = 1e-4f;

        /// <summary>Empties the scene, as loading a new one would; the clock goes on.</summary>
        public static void Reset()
        {
            while (objects.Count > 0) Object.Destroy(objects[0]);
            invokes.Clear();
            routines.Clear();
            started.Clear();
            NavMesh.areas.Clear();
        }

        /// <summary>Runs the frames of the given seconds (one at least); the first of them sees the key and mouse press given.</summary>
        public static void Run(float seconds, string keyDown = null, Vector3? mouseDown = null)
        {
            Input.keyDown = keyDown;
            Input.mouseDown = mouseDown.HasValue;
            if (mouseDown.HasValue) Input.mousePosition = mouseDown.Value;
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < frames; i++)
            {
                Frame();
                Input.keyDown = null;
                Input.mouseDown = false;
            }
        }

        static void Frame()
        {
            frame++;
            Time.time = frame * Time.deltaTime;
            List<Behaviour> live = objects.SelectMany(o => o.components).OfType<Behaviour>().ToList();
            foreach (Behaviour b in live)
                if (b.enabled && !b.destroyed && started.Add(b)) Send(b, "Start");
            foreach (Behaviour b in live)
                if (b.enabled && !b.destroyed && started.Contains(b)) Send(b, "Update");
            foreach (Call call in invokes.Where(c => c.at <= Time.time + Epsilon).ToList())
                if (invokes.Remove(call) && !call.owner.destroyed) Send(call.owner, call.method);
            foreach (Routine r in routines.ToList())
                if (!r.done && !r.owner.destroyed && r.frame < frame && r.at <= Time.time + Epsilon) Step(r);
            routines.RemoveAll(r => r.done || r.owner.destroyed);
            foreach (Behaviour b in live)
                if (b.enabled && !b.destroyed && started.Contains(b)) Send(b, "LateUpdate");
        }

        // A message is looked up by name from the most derived class up, private or not.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; found == null && t != typeof(Behaviour); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                messages[(type, name)] = found;
            }
            return found;
        }

        // An exception from one component is logged and the loop goes on, as in Unity.
        static void Send(Behaviour target, string name)
        {
            MethodInfo method = FindMessage(target.GetType(), name);
            try { method?.Invoke(target, null); }
            catch (TargetInvocationException e) { Fault(e.InnerException); }
        }

        internal static void Fault(Exception e)
        {
            Debug.Log(e.GetType().Name + ": " + e.Message + " (in " + e.TargetSite?.DeclaringType?.Name + "." + e.TargetSite?.Name + ")");
        }

        // A coroutine runs at once up to its first yield.
        internal static void StartRoutine(MonoBehaviour owner, string name, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, name = name, body = body };
            routines.Add(r);
            Step(r);
        }

        internal static void StopRoutines(MonoBehaviour owner, string name)
        {
            foreach (Routine r in routines)
                if (r.owner == owner && (name == null || r.name == name)) r.done = true;
        }

        static void Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) r.done = true;
            }
            catch (Exception e)
            {
                r.done = true;
                Fault(e);
            }
            r.frame = frame;
            // Any yielded value but WaitForSeconds waits exactly one frame; in Unity, yielding a
            // Coroutine waits until that coroutine ends.
            r.at = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }
}

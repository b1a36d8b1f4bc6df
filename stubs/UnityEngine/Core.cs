// Stand-in for the Unity engine (not Unity's code): objects, components, their messages, the
// frame loop and coroutines, written from what the game's scripts call. PlayerLoop.RunFrame,
// Input.PressKey and GameObject.AddComponent are the host's part that Unity itself plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction happens at once here; Unity destroys the object at the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                GameObject.scene.Remove(go);
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            obj.destroyed = true;
        }

        // An inactive GameObject serves as a prefab: a template outside the scene. Its clone is
        // made active in the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unity gives the clone the original's active state, so an inactive prefab yields an
            // inactive clone; here every clone is active, and its copied components are awoken as
            // they are attached.
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (Component c in original.components)
            {
                Component copy = (Component)c.MemberwiseClone();
                copy.awoken = false;
                if (copy is MonoBehaviour mb)
                    mb.started = false;
                clone.Attach(copy);
            }
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; } = new Transform();

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
        }

        internal bool alive => !destroyed && activeSelf;

        /// <summary>
        /// No OnEnable or OnDisable message is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                foreach (Component c in components.ToArray())
                    Awaken(c);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal void SendToScripts(string message, params object[] args)
        {
            foreach (MonoBehaviour s in components.OfType<MonoBehaviour>().ToArray())
                PlayerLoop.Send(s, message, args);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Awaken(c);
            return c;
        }

        void Awaken(Component c)
        {
            if (alive && !c.awoken)
            {
                c.awoken = true;
                PlayerLoop.Send(c, "Awake");
            }
        }

        internal static IEnumerable<GameObject> Active => scene.Where(g => g.alive).ToArray();

        public static GameObject Find(string name) => Active.FirstOrDefault(g => g.name == name);

        /// <summary>
        /// Any tag works here, and one that is not defined gives null or an empty array; Unity
        /// throws for a tag that is not defined in its tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(g => g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs to the first yield now, as in Unity; PlayerLoop resumes it later.
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(new PlayerLoop.Coroutine { owner = this, routine = routine });
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        public Quaternion rotation;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class PlayerLoop
    {
        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public int frame;
            public double wakeTime;
        }

        static readonly List<Coroutine> waiting = new List<Coroutine>();
        static int frame;
        static double time;

        public static int waitingCoroutines => waiting.Count;

        // One frame: trigger events, Start then Update for each active script, then the
        // coroutines whose wait is over.
        public static void RunFrame()
        {
            frame++;
            time += Time.deltaTime;
            Input.BeginFrame();
            Physics.Step();
            MonoBehaviour[] scripts = GameObject.Active.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour s in scripts.Where(s => !s.started))
            {
                s.started = true;
                Send(s, "Start");
            }
            foreach (MonoBehaviour s in scripts)
                if (s.gameObject.alive && !s.destroyed)
                    Send(s, "Update");
            foreach (Coroutine c in waiting.ToArray())
            {
                if (!c.owner.gameObject.alive || c.owner.destroyed)
                    waiting.Remove(c);
                else if (c.frame < frame && c.wakeTime <= time + 1e-6)
                {
                    waiting.Remove(c);
                    Resume(c);
                }
            }
            Input.EndFrame();
        }

        internal static void Resume(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return;
            }
            c.frame = frame;
            c.wakeTime = c.routine.Current is WaitForSeconds w ? time + w.seconds : 0;
            waiting.Add(c);
        }

        // Calls a message method such as Update on a script if it declares one; an exception is
        // printed and the frame goes on.
        internal static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                args.Select(a => a.GetType()).ToArray());
            try
            {
                method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 seconds here; in Unity deltaTime is the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode { RightArrow, LeftArrow, UpArrow, DownArrow, U, N }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // The key goes down in the next frame.
        public static void PressKey(KeyCode key) => pressed.Add(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame() => down.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}

// Stand-in for the Unity engine (UnityEngine): not the engine, a plain host that lets the game's scripts run
// without a renderer. Objects, components and their messages, coroutines, Instantiate and Destroy, and the
// player loop (Engine, the host's side: load a scene, run frames at 60 a second, send application messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Alive { get { return !destroyed; } }

        // A destroyed or missing object tests false, as in Unity.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.Alive; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = Engine.Owner(original);
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Engine.Clone(source, copies);
            copy.name = source.name + "(Clone)";
            foreach (Component c in copies.Values.OfType<Component>().Where(c => !(c is Transform)).ToList())
            {
                foreach (FieldInfo field in Engine.Fields(c.GetType()))
                {
                    if (field.GetValue(c) is Object o && copies.TryGetValue(o, out Object mapped))
                    {
                        field.SetValue(c, mapped);
                    }
                }
            }
            Engine.WakeAll(copy);
            return (T)copies[original];
        }

        // Taken out at the start of the next frame, as Unity does at the end of the current one.
        public static void Destroy(Object obj) { Engine.destroyQueue.Add(obj); }

        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object through scene loads. Here only
        /// Engine.Reset ends a scene, and it takes this object out with the rest.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; private set; }
        internal List<Component> components = new List<Component>();
        internal bool inScene = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every new object gets a RectTransform in this stub, while Unity gives a new
            // GameObject a plain Transform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy { get { return activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            // Turning an object off sends nothing here; Unity sends OnDisable to the enabled
            // behaviours on it and on its children.
            if (value)
            {
                Engine.WakeAll(this);
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.Where(c => c.Alive).OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Engine.Wake(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        /// <summary>
        /// A plain field: setting it sends no OnEnable or OnDisable, unlike Unity's
        /// Behaviour.enabled.
        /// </summary>
        public bool enabled = true;
        internal bool awake, started;

        internal override bool Alive { get { return !destroyed && gameObject.Alive; } }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
        internal Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }
    }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wakeTime;
        internal int frame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored in this stub; Unity's AddComponent also adds the required component
        /// when it is missing.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    // The host's side of the engine: what Unity's player does around the scripts.
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        static List<Component> toStart = new List<Component>();
        static List<Component> updating = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Action> later = new List<Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int frame;

        // Every live object of the running scene, in creation order.
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => o.Alive); } }

        // A new launch: the running scene, its time and its input are gone.
        public static void Reset()
        {
            foreach (GameObject o in objects)
            {
                Take(o);
            }
            objects.Clear();
            destroyQueue.Clear();
            toStart.Clear();
            updating.Clear();
            coroutines.Clear();
            later.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Input.mousePosition = Vector3.zero;
            Input.buttonDown = Input.buttonUp = false;
        }

        // Loads a scene: build creates and wires the objects, then each active component gets Awake and
        // OnEnable, in the order of creation; Start comes before its first Update.
        public static void Load(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject o in objects.ToList())
            {
                WakeAll(o);
            }
        }

        // Takes an object and its children out of the running scene: a prefab, whose scripts don't run.
        public static T Prefab<T>(T root) where T : Object
        {
            foreach (GameObject o in Tree(Owner(root)))
            {
                o.inScene = false;
                objects.Remove(o);
            }
            return root;
        }

        internal static GameObject Owner(Object obj) { return obj as GameObject ?? ((Component)obj).gameObject; }

        // Runs an action at the start of the next frame: a service's answer that comes later.
        public static void Later(Action action) { later.Add(action); }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>
        /// Unity also sends FixedUpdate, LateUpdate, OnDisable and OnDestroy, which this loop never
        /// sends.
        /// </summary>
        public static void Frame()
        {
            frame++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Flush();
            List<Action> actions = later;
            later = new List<Action>();
            foreach (Action action in actions)
            {
                action();
            }
            foreach (Component c in toStart.ToList())
            {
                if (Running(c) && !c.started)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
            toStart.RemoveAll(c => c.started || !c.Alive);
            foreach (Component c in updating.ToList())
            {
                if (Running(c) && c.started)
                {
                    Send(c, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.frame < frame && Time.time >= co.wakeTime)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
            updating.RemoveAll(c => !c.Alive);
            objects.RemoveAll(o => !o.Alive);
            Input.buttonDown = Input.buttonUp = false;
            PlayerPrefs.Save();
        }

        // Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every
        // active behaviour.
        public static void Send(string message, params object[] args)
        {
            foreach (Component c in Objects.ToList().SelectMany(o => o.components.ToList()))
            {
                if (Running(c))
                {
                    Send(c, message, args);
                }
            }
        }

        static void Flush()
        {
            List<Object> queue = destroyQueue;
            destroyQueue = new List<Object>();
            foreach (Object obj in queue)
            {
                if (obj is GameObject go)
                {
                    if (go.transform.parent)
                    {
                        go.transform.parent.children.Remove(go.transform);
                    }
                    foreach (GameObject o in Tree(go))
                    {
                        Take(o);
                    }
                }
                else
                {
                    obj.destroyed = true;
                }
            }
        }

        static void Take(GameObject o)
        {
            o.destroyed = true;
            foreach (Component c in o.components)
            {
                c.destroyed = true;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
            {
                foreach (GameObject o in Tree(child.gameObject))
                {
                    yield return o;
                }
            }
        }

        static bool Running(Component c)
        {
            return c.Alive && c.awake && c.enabled && c.gameObject.activeInHierarchy;
        }

        internal static void WakeAll(GameObject root)
        {
            foreach (GameObject o in Tree(root).ToList())
            {
                foreach (Component c in o.components.ToList())
                {
                    Wake(c);
                }
            }
        }

        // Awake once, when the component first stands active in the running scene; then OnEnable.
        internal static void Wake(Component c)
        {
            if (loading || !c.gameObject.inScene || !c.gameObject.activeInHierarchy || !c.Alive)
            {
                return;
            }
            if (!c.awake)
            {
                c.awake = true;
                if (Method(c.GetType(), "Start") != null)
                {
                    toStart.Add(c);
                }
                else
                {
                    c.started = true;
                }
                if (Method(c.GetType(), "Update") != null)
                {
                    updating.Add(c);
                }
                Send(c, "Awake");
            }
            if (c.enabled && c.gameObject.activeInHierarchy)
            {
                Send(c, "OnEnable");
            }
        }

        static void Send(Component c, string message, params object[] args)
        {
            MethodInfo method = Method(c.GetType(), message);
            if (method != null)
            {
                method.Invoke(c, args);
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, name)] = method;
            }
            return method;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs a coroutine to its next yield; it stops with its object.
        static void Step(Coroutine co)
        {
            if (co.done || !co.owner.Alive || !co.owner.gameObject.activeInHierarchy || !co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            co.frame = frame;
            // Only WaitForSeconds delays a coroutine in this stub; any other yielded value, a
            // nested IEnumerator or a Coroutine included, resumes it on the next frame, whereas
            // Unity waits for the nested routine to finish.
            co.wakeTime = co.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.activeSelf = source.activeSelf;
            copy.transform.CopyFrom(source.transform);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => c != source.transform))
            {
                // MemberwiseClone copies every field and shares lists and arrays with the source;
                // Unity's Instantiate copies only serialized fields, as deep copies, and does not
                // copy the others.
                Component clone = c.Copy();
                clone.gameObject = copy;
                clone.awake = clone.started = false;
                copy.components.Add(clone);
                copies[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }
}

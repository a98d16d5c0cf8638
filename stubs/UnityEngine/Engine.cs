// A plain stand-in for the Unity engine, written from the game's calls (see README): objects,
// components, their messages, coroutines, frames and scenes. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What a host uses to drive the scripts: the scene's objects, a builder per scene index, and
    /// one frame at a time.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static int scene = -1;
        internal static int pending = -1, frame;
        internal static bool loading;
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<GameObject> destroying = new List<GameObject>();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Sets fields, private [SerializeField] ones too, as a scene file would: name, value, name, value...</summary>
        public static void Set(object target, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
            {
                FieldInfo field = null;
                for (Type t = target.GetType(); field == null; t = t.BaseType)
                    field = t.GetField((string)pairs[i], Fields);
                field.SetValue(target, pairs[i + 1]);
            }
        }

        /// <summary>Destroys the scene's objects and has the builder for index make the new ones.</summary>
        public static void Load(int index)
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToList())
                Kill(root);
            scene = index;
            loading = true;
            if (scenes.TryGetValue(index, out Action build))
                build();
            loading = false;
            foreach (GameObject o in objects.ToList())
                Refresh(o);
        }

        /// <summary>Runs one frame of the given length: physics, Start, Update, coroutines, then destruction and scene loads.</summary>
        public static void Step(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Physics2D.Step(Time.deltaTime);
            List<MonoBehaviour> live = Live<MonoBehaviour>();
            foreach (MonoBehaviour b in live.Where(b => b.live && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.live))
                b.Send("Update");
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && r.frame < frame && Time.time >= r.at)
                    Advance(r);
            foreach (GameObject o in destroying.ToList())
                Kill(o);
            destroying.Clear();
            if (pending >= 0)
            {
                int next = pending;
                pending = -1;
                Load(next);
            }
            Input.EndFrame();
        }

        internal static List<T> Live<T>() where T : Component
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>()
                .Where(c => !(c is Behaviour b) || b.enabled).ToList();
        }

        internal static void Refresh(GameObject o)
        {
            foreach (Component c in o.components.ToList())
                c.Sync();
            foreach (Transform child in o.transform.children.ToList())
                Refresh(child.gameObject);
        }

        internal static void Run(Routine r)
        {
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            r.frame = frame;
            if (r.it.MoveNext())
                r.at = Time.time + (r.it.Current is WaitForSeconds w ? w.seconds : 0);
            else
                routines.Remove(r);
        }

        static void Kill(GameObject o)
        {
            if (!objects.Contains(o))
                return;
            foreach (Transform child in o.transform.children.ToList())
                Kill(child.gameObject);
            o.activeSelf = false;
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>())
            {
                b.Sync();
                if (b.awoken)
                    b.Send("OnDestroy");
                routines.RemoveAll(r => r.owner == b);
            }
            objects.Remove(o);
            o.transform.parent?.children.Remove(o.transform);
        }

        /// <summary>Instantiate: copies an object with its children and components; references to parts of the original point to the copy's.</summary>
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, parent, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (t != typeof(MonoBehaviour) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Engine).Assembly))
                        {
                            object v = f.GetValue(pair.Key);
                            if (v is Object o && map.TryGetValue(o, out Object mapped))
                                v = mapped;
                            // Only null, strings, engine objects and value types are copied in
                            // this stub. Arrays, lists and other serializable classes keep the
                            // copy's own initial values, whereas Unity's Instantiate copies them.
                            if (v == null || v is string || v is Object || v.GetType().IsValueType)
                                f.SetValue(pair.Value, v);
                        }
            Refresh(copy);
            return copy;
        }

        static GameObject Clone(GameObject o, Transform parent, Dictionary<Object, Object> map)
        {
            var c = new GameObject(o.name, false, parent) { tag = o.tag, layer = o.layer, activeSelf = o.activeSelf };
            c.transform.localPosition = o.transform.localPosition;
            c.transform.localScale = o.transform.localScale;
            map[o] = c;
            map[o.transform] = c.transform;
            foreach (Component part in o.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(part.GetType(), true);
                n.gameObject = c;
                n.name = part.name;
                c.components.Add(n);
                map[part] = n;
            }
            foreach (Transform child in o.transform.children)
                Clone(child.gameObject, c.transform, map);
            return c;
        }
    }

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator it;
        public float at;
        public int frame;
        public bool invoke;
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            return Engine.Copy(original, parent);
        }

        /// <summary>
        /// The rotation is ignored in this stub; Unity gives the copy this rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Copy(original, null);
            copy.transform.position = position;
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(GameObject obj)
        {
            Engine.destroying.Add(obj);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool prefab;

        /// <summary>A prefab (or a child of one) stays outside the scene: never updated, kept across loads.</summary>
        public GameObject(string name, bool prefab = false, Transform parent = null)
        {
            this.name = name;
            this.prefab = prefab || parent != null && parent.gameObject.prefab;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            transform.SetParent(parent);
            if (!this.prefab)
                Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            c.Sync();
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken;

        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual void Sync()
        {
            if (!gameObject.prefab && !Engine.loading && gameObject.activeInHierarchy && !awoken)
            {
                awoken = true;
                Awaken();
            }
        }

        internal virtual void Awaken()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                Sync();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool live, started;

        /// <summary>
        /// Returns nothing in this stub, unlike Unity's StartCoroutine, which returns a Coroutine
        /// handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Run(new Routine { owner = this, it = routine });
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Run(new Routine { owner = this, it = After(methodName, time), invoke = true });
        }

        IEnumerator After(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Send(methodName);
        }

        /// <summary>Calls a message method whatever its access.</summary>
        internal void Send(string message, params object[] args)
        {
            if (!messages.TryGetValue((GetType(), message), out MethodInfo m))
                messages[(GetType(), message)] = m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal override void Awaken()
        {
            Send("Awake");
        }

        internal override void Sync()
        {
            base.Sync();
            if (!awoken)
                return;
            bool active = gameObject.activeInHierarchy;
            if (live != (active && enabled))
            {
                live = !live;
                Send(live ? "OnEnable" : "OnDisable");
            }
            if (!active)
                Engine.routines.RemoveAll(r => r.owner == this && !r.invoke);
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        /// <summary>A child's position follows its parent's.</summary>
        public Vector3 position
        {
            // Adds only the parent's position; unlike Unity, a parent's scale and rotation do not
            // change a child's world position here.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsLastSibling()
        {
            parent?.children.Remove(this);
            parent?.children.Add(this);
        }

        internal void SetParent(Transform p)
        {
            parent = p;
            p?.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public static class Time
    {
        /// <summary>
        /// Plain writable fields in this stub, whereas Unity's time and deltaTime are read-only;
        /// Engine.Step advances them each frame.
        /// </summary>
        public static float deltaTime, time, timeScale = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    using System.Linq;

    public struct Scene
    {
        /// <summary>The root objects in the order they were made.</summary>
        public GameObject[] GetRootGameObjects()
        {
            return Engine.objects.Where(o => o.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.pending = sceneBuildIndex;
        }

        public static Scene GetActiveScene()
        {
            return new Scene();
        }
    }
}

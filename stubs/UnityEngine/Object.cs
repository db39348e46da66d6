// A plain stand-in for the Unity engine: objects, components, the frame loop and coroutines.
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
        [NonSerialized] internal bool destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// A GameObject goes at the end of the frame; any other object is only marked, so a
        /// finalizer may call this.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // A destroyed component stays in its object's list, so GetComponent can still return
            // it and Host.Step still calls its Update. Unity removes it at the end of the frame.
            if (obj is GameObject go) Host.doomed.Add(go);
            else if (!ReferenceEquals(obj, null)) obj.destroyed = true;
        }

        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Host.CloneTree(original, map);
            foreach (var pair in map.Where(p => p.Key is Component))
                foreach (var field in Host.Fields(pair.Key.GetType()).Where(Host.IsSerialized))
                    field.SetValue(pair.Value, Host.Remap(field.GetValue(pair.Key), map));
            // While a scene is being built, a copy gets no Awake here until LoadScene's pass over
            // all objects; Unity runs Awake during Instantiate.
            if (!Host.building)
                foreach (var component in map.Values.OfType<Component>().ToList()) Host.Call(component, "Awake");
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault(c => !c.destroyed);
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] bool active = true;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            this.components.Add(new Transform { gameObject = this });
            Host.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes; no OnEnable or OnDisable runs, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// A Transform type replaces the object's plain Transform, as a RectTransform does in Unity.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform) components[0] = component;
            else components.Add(component);
            if (!Host.building && Host.objects.Contains(this)) Host.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public IEnumerable<Component> Components => components;
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        [NonSerialized] internal bool started;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Offsets add up along the parents; there is no rotation.
        /// </summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }

        /// <summary>
        /// Keeps the world position, as Unity does by default.
        /// </summary>
        public void SetParent(Transform parent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Host.coroutines.Remove(routine);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Runs a nested IEnumerator to its end before the outer one goes on.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        float wakeAt;
        AsyncOperation operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (owner.destroyed) Host.coroutines.Remove(this);
            // A coroutine on an inactive object only pauses here and goes on when the object is
            // active again; Unity stops it when the object is deactivated.
            if (!Host.coroutines.Contains(this) || !owner.gameObject.activeInHierarchy || Time.time < wakeAt || (operation != null && !operation.isDone))
                return;
            operation = null;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                    // Yielding a Coroutine, which is no IEnumerator here, falls through and
                    // resumes the next frame, whereas Unity waits for that coroutine to finish.
                    if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                    if (top.Current is WaitForSeconds wait) wakeAt = Time.time + wait.seconds;
                    operation = top.Current as AsyncOperation;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            Host.coroutines.Remove(this);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;
        public bool isDone => task.IsCompleted;
    }

    /// <summary>
    /// The host's side of the engine: scenes by build index, the frame step, prefabs and the
    /// serialized fields a scene file would set.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int activeScene = -1, requestedScene = -1;
        internal static bool building;

        public static IEnumerable<GameObject> Objects => objects.Where(o => o.activeInHierarchy);
        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        public static void LoadScene(int buildIndex)
        {
            requestedScene = -1;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) Kill(go);
            doomed.Clear();
            coroutines.Clear();
            activeScene = buildIndex;
            building = true;
            try { scenes[buildIndex](); }
            finally { building = false; }
            foreach (var component in objects.SelectMany(o => o.components).ToList()) Call(component, "Awake");
        }

        /// <summary>
        /// One frame: Start, Update, coroutines, then what was destroyed goes and a requested
        /// scene loads. What was destroyed before the frame, as in Awake, gets no Start or Update.
        /// Input holds what was set for this frame only.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // In this stub the only messages sent are Awake, Start, Update and OnDestroy; no
            // OnEnable, LateUpdate or FixedUpdate is called, unlike Unity.
            var live = objects.Where(o => o.activeInHierarchy && !doomed.Contains(o)).SelectMany(o => o.components).ToList();
            foreach (var component in live.Where(c => !c.started))
            {
                component.started = true;
                Call(component, "Start");
            }
            foreach (var component in live) Call(component, "Update");
            foreach (var coroutine in coroutines.ToList()) coroutine.Step();
            Input.Clear();
            while (doomed.Count > 0)
            {
                Kill(doomed[0]);
                doomed.RemoveAt(0);
            }
            if (requestedScene >= 0) LoadScene(requestedScene);
        }

        /// <summary>
        /// Takes an object out of the scene, so it is a prefab: it gets no Awake, Start or Update.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            objects.Remove(go);
            foreach (var child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        /// <summary>
        /// Sets fields by name, private ones too, from name and value pairs.
        /// </summary>
        public static T Set<T>(T target, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
            {
                var field = Fields(target.GetType()).FirstOrDefault(f => f.Name == (string)pairs[i]);
                if (field == null) throw new MissingFieldException(target.GetType().Name, (string)pairs[i]);
                field.SetValue(target, pairs[i + 1]);
            }
            return target;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
        }

        /// <summary>
        /// The engine's own components keep all their state; a script keeps its public and
        /// [SerializeField] fields, as Unity serializes them.
        /// </summary>
        internal static bool IsSerialized(FieldInfo field) =>
            !field.IsNotSerialized && (field.DeclaringType.Assembly == typeof(Host).Assembly || field.IsPublic || field.IsDefined(typeof(SerializeField)));

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
            if (value is Object[] array)
            {
                var result = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array[i], map), i);
                return result;
            }
            return value;
        }

        internal static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name);
            go.SetActive(original.activeSelf);
            go.components.Clear();
            foreach (var component in original.components)
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[component] = copy;
            }
            map[original] = go;
            foreach (var child in original.transform.children.ToList()) CloneTree(child.gameObject, map).transform.SetParent(go.transform);
            return go;
        }

        internal static void Call(Component component, string method)
        {
            var info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { info?.Invoke(component, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            foreach (var component in go.components)
            {
                Call(component, "OnDestroy");
                component.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            go.transform.SetParent(null);
        }
    }
}

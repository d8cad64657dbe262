// Stand-in for the Unity engine: the player loop that the host program drives. It sends the
// messages (Awake, OnEnable, Start, Update, ...), runs coroutines, copies and destroys objects and
// loads the scenes that the host registered by name. Not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_Building;
        internal static readonly Queue<string> s_PendingScenes = new Queue<string>();
        internal static string s_ActiveScene = "";

        /// <summary>
        /// True once Application.Quit has run; the host stops then.
        /// </summary>
        public static bool IsQuitting { get; internal set; }

        /// <summary>
        /// Every live component outside prefab assets, in creation order.
        /// </summary>
        public static IEnumerable<Component> Live => s_Components.Where(c => !c.m_Destroyed && !c.gameObject.IsAsset).ToList();

        /// <summary>
        /// Forgets every object, scene and setting, as a new run of the program would start.
        /// </summary>
        public static void Start(string persistentDataPath)
        {
            s_Objects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_ToDestroy.Clear();
            s_Scenes.Clear();
            s_Building = 0;
            s_PendingScenes.Clear();
            s_ActiveScene = "";
            IsQuitting = false;
            Time.Reset();
            Input.Reset();
            Application.persistentDataPath = persistentDataPath;
            Application.targetFrameRate = -1;
            PlayerPrefs.Reset();
            Physics.Reset();
            Advertisements.Advertisement.s_Ready = true;
            Advertisements.Advertisement.s_Result = Advertisements.ShowResult.Finished;
            Purchasing.Store.s_Pays = false;
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
        internal static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

        /// <summary>
        /// Builds a prefab asset: it and its children never get messages; only its copies do.
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build, params Type[] components)
        {
            s_Building++;
            var root = new GameObject(name, components) { m_Asset = true };
            build(root);
            s_Building--;
            return root;
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Register(Component c) { s_Components.Add(c); }

        /// <summary>
        /// Runs one frame: pending Starts, FixedUpdate and physics, Update, coroutines, LateUpdate,
        /// then the end-of-frame destroys and the first pending scene load; a later one waits for
        /// the next frame.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            foreach (var c in Live)
                EnsureStarted(c);
            // FixedUpdate goes out once per Frame with that frame's deltaTime, and physics steps
            // by the same time; Unity instead runs FixedUpdate on its fixed timestep, zero or more
            // times in one frame.
            SendToLive("FixedUpdate");
            Physics.Simulate(Time.deltaTime);
            SendToLive("Update");
            foreach (var co in s_Coroutines.ToList())
                Step(co);
            s_Coroutines.RemoveAll(co => co.m_Done);
            SendToLive("LateUpdate");
            Input.EndFrame();
            foreach (var obj in s_ToDestroy.ToList())
                DestroyNow(obj);
            s_ToDestroy.Clear();
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            if (s_PendingScenes.Count > 0)
                LoadScene(s_PendingScenes.Dequeue());
        }

        static void SendToLive(string message)
        {
            foreach (var c in Live)
            {
                if (!c.m_On || c.m_Destroyed)
                    continue;
                EnsureStarted(c);
                Send(c, message);
            }
        }

        static void EnsureStarted(Component c)
        {
            if (c.m_On && !c.m_Started)
            {
                c.m_Started = true;
                Send(c, "Start");
            }
        }

        static void LoadScene(string name)
        {
            foreach (var go in s_Objects.Where(o => o.transform.parent == null && !o.m_Kept && !o.m_Asset).ToList())
                DestroyNow(go);
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_ActiveScene = name;
            Time.timeSinceLevelLoad = 0f;
            s_Building++;
            s_Scenes[name]();
            s_Building--;
            foreach (var go in s_Objects.Where(o => o.transform.parent == null).ToList())
                Refresh(go);
        }

        /// <summary>
        /// Brings every component of the object and its children up to date with its active and
        /// enabled state: Awake the first time it is active, then OnEnable or OnDisable.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (s_Building > 0 || go.IsAsset || go.m_Destroyed)
                return;
            foreach (var c in go.m_Components.ToList())
            {
                bool active = go.activeInHierarchy;
                if (c.m_Destroyed)
                    continue;
                if (active && !c.m_Awoken)
                {
                    c.m_Awoken = true;
                    Send(c, "Awake");
                }
                bool on = go.activeInHierarchy && c.IsEnabled && !c.m_Destroyed;
                if (on && !c.m_On)
                {
                    c.m_On = true;
                    Send(c, "OnEnable");
                }
                else if (!on && c.m_On)
                {
                    c.m_On = false;
                    Send(c, "OnDisable");
                }
                if (!go.activeInHierarchy)
                    StopCoroutines(c);
            }
            foreach (Transform child in go.transform)
                Refresh(child.gameObject);
        }

        static void StopCoroutines(Component c)
        {
            foreach (var co in s_Coroutines.Where(co => co.m_Owner == c))
                co.m_Done = true;
        }

        /// <summary>
        /// Calls the named method if the component's class or one of its bases declares it, private
        /// ones included, and tells whether one does. Exceptions are logged, as Unity does, and the
        /// frame goes on.
        /// </summary>
        internal static bool Send(Component c, string message, params object[] args)
        {
            var type = c.GetType();
            if (!s_Methods.TryGetValue((type, message, args.Length), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                s_Methods[(type, message, args.Length)] = method;
            }
            if (method == null)
                return false;
            try
            {
                method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        internal static void SendToAll(string message)
        {
            foreach (var c in Live.Where(c => c.m_Awoken))
                Send(c, message);
        }

        /// <summary>
        /// Sends a message to every woken component of the object, with the argument where its
        /// method takes one and without it where it takes none.
        /// </summary>
        internal static void SendTo(GameObject go, string message, object arg)
        {
            foreach (var c in go.m_Components.ToList())
                if (c.m_Awoken && !c.m_Destroyed && !Send(c, message, arg))
                    Send(c, message);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            if (co.m_Done || co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
            {
                co.m_Done = true;
                return;
            }
            if (Time.time < co.m_ResumeAt)
                return;
            Advance(co);
        }

        /// <summary>
        /// Runs the coroutine up to its next wait. A nested IEnumerator runs at once and the outer
        /// one goes on when it ends.
        /// </summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    co.m_Done = true;
                    return;
                }
                var top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    co.m_Done = true;
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (top.Current is WaitForSeconds wait)
                    co.m_ResumeAt = Time.s_Time + wait.m_Seconds - 1e-4;
                // Any other yielded value, null included, resumes the coroutine at the next Frame;
                // Unity gives some yield instructions, such as WaitForEndOfFrame, timing of their
                // own.
                return;
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (obj != null && !s_ToDestroy.Contains(obj))
                s_ToDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            // Destroying a Transform here destroys its whole GameObject and children; Unity
            // refuses to destroy a Transform component and logs an error instead.
            if (obj is Component component && !(obj is Transform))
            {
                Kill(component, true);
                return;
            }
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            foreach (Transform child in go.transform)
                DestroyNow(child.gameObject);
            foreach (var c in go.m_Components.ToList())
                Kill(c, false);
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
            go.m_Destroyed = true;
        }

        static void Kill(Component c, bool remove)
        {
            if (c.m_Destroyed)
                return;
            if (c.m_On)
            {
                c.m_On = false;
                Send(c, "OnDisable");
            }
            StopCoroutines(c);
            if (c.m_Awoken)
                Send(c, "OnDestroy");
            c.m_Destroyed = true;
            if (remove)
                c.gameObject.m_Components.Remove(c);
        }

        /// <summary>
        /// Copies the object with its children and what Unity serializes, points references inside
        /// the copy at the copy, then wakes the copy.
        /// </summary>
        internal static T Copy<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            s_Building++;
            var copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(Component), map);
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            s_Building--;
            Refresh(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = source.transform;
            // Of a RectTransform only sizeDelta is carried over besides the local position,
            // rotation and scale, while Unity's Instantiate copies the whole RectTransform.
            var go = new GameObject(source.name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = source.tag;
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.transform.localPosition = transform.localPosition;
            go.transform.localRotation = transform.localRotation;
            go.transform.localScale = transform.localScale;
            if (transform is RectTransform rect)
                ((RectTransform)go.transform).sizeDelta = rect.sizeDelta;
            map[source] = go;
            map[transform] = go.transform;
            foreach (var c in source.m_Components.Skip(1))
            {
                var added = (Component)Activator.CreateInstance(c.GetType(), true);
                added.m_GameObject = go;
                go.m_Components.Add(added);
                Register(added);
                map[c] = added;
            }
            foreach (Transform child in transform)
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object source, object target, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != stop; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly;
                    if (serialized && IsSerializable(field.FieldType))
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsArray)
                return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && type.Namespace == "UnityEngine") || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType || type == typeof(string))
                return value;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, type, typeof(object), map);
            return copy;
        }
    }
}

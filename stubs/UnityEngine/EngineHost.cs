// Stand-in for the Unity engine, not the engine itself: the one global world, its scenes and the frame
// loop that the host advances one frame at a time, sending the scripts' messages as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal const float FrameTime = 0.02f;

        internal static List<GameObject> objects = new List<GameObject>();
        public static IEnumerable<GameObject> SceneObjects { get { return objects; } }
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static int pendingScene = -1;
        static double accumulated;

        /// <summary>The host's builder for a scene: it creates the scene's objects and sets their fields.</summary>
        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        internal static void LoadScene(int index) { pendingScene = index; }

        /// <summary>Takes an object and its children out of the scene: a prefab gets no messages.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            foreach (var child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        /// <summary>Starts the world afresh on a scene: time, input and the old scene are cleared.</summary>
        public static void Start(int scene)
        {
            Time.Reset();
            Input.Reset();
            accumulated = 0;
            Load(scene);
        }

        /// <summary>One frame: pending Starts, fixed steps with physics, Update, OnGUI, destroys, a scene load.</summary>
        public static void Frame()
        {
            Input.BeginFrame();
            foreach (var c in Components<MonoBehaviour>()) EnsureStarted(c);
            Time.Advance(FrameTime);
            accumulated += FrameTime * Time.timeScale;
            while (accumulated >= Time.fixedDeltaTime - 1e-6)
            {
                accumulated -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Send("Update");
            Send("OnGUI");
            DestroyPending();
            if (pendingScene >= 0) Load(pendingScene);
            Input.EndFrame();
        }

        static void Load(int scene)
        {
            pendingScene = -1;
            foreach (var go in objects.ToArray()) MarkDestroying(go);
            foreach (var go in objects.ToArray()) DestroyNow(go);
            toDestroy.Clear();
            building = true;
            scenes[scene]();
            building = false;
            foreach (var go in objects.ToArray()) Wake(go);
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return objects.Where(go => !go.destroying && go.activeInHierarchy);
        }

        /// <summary>The components of type T on the active objects of the scene.</summary>
        internal static List<T> Components<T>()
        {
            return ActiveObjects().SelectMany(go => go.components).OfType<T>().ToList();
        }

        static bool Receives(Component c)
        {
            return c.awoken && !c.destroying && !c.Gone && c.gameObject.activeInHierarchy;
        }

        static void Send(string message) { Deliver(Components<MonoBehaviour>(), message); }

        /// <summary>A message to the scripts of one object, as collisions send them.</summary>
        internal static void SendTo(GameObject go, string message, object argument)
        {
            Deliver(go.components.OfType<MonoBehaviour>().ToList(), message, argument);
        }

        static void Deliver(List<MonoBehaviour> scripts, string message, params object[] arguments)
        {
            foreach (var c in scripts)
            {
                if (!Receives(c)) continue;
                EnsureStarted(c);
                if (Receives(c)) Call(c, message, arguments);
            }
        }

        static void EnsureStarted(Component c)
        {
            if (c.started || !Receives(c)) return;
            c.started = true;
            Call(c, "Start");
        }

        /// <summary>Awake, once, for the scripts of an object and its children that are now active in the scene.</summary>
        internal static void Wake(GameObject go)
        {
            if (building || go.isPrefab || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList())
            {
                if (c.awoken) continue;
                c.awoken = true;
                Call(c, "Awake");
            }
            foreach (var child in go.transform.children.ToList()) Wake(child.gameObject);
        }

        // The method found by name on the runtime type, the most derived declaration first, public or not.
        static void Call(Component c, string message, params object[] arguments)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                methods[(type, message)] = method;
            }
            try
            {
                method?.Invoke(c, arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception in " + type.Name + "." + message + ": " + e.InnerException);
            }
        }

        internal static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            MarkDestroying(obj);
            toDestroy.Add(obj);
        }

        static void MarkDestroying(Object obj)
        {
            obj.destroying = true;
            if (obj is GameObject go)
            {
                foreach (var c in go.components) c.destroying = true;
                foreach (var child in go.transform.children) MarkDestroying(child.gameObject);
            }
        }

        static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        // OnDestroy, then the object equals null; a GameObject takes its children with it.
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            foreach (var comp in go.components.ToList()) DestroyNow(comp);
            go.destroyed = true;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            if (go.transform.parent != null && !go.transform.parent.destroyed) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        /// <summary>
        /// Clones the whole hierarchy with every field of every component; references to objects inside the
        /// original hierarchy, in fields, arrays and lists, point at their clones. Awake runs after all are set.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clones = new List<GameObject>();
            void Collect(GameObject g)
            {
                var copy = (GameObject)g.Copy();
                copy.isPrefab = false;
                map[g] = copy;
                clones.Add(copy);
                foreach (var c in g.components) map[c] = c.Copy();
                foreach (var child in g.transform.children) Collect(child.gameObject);
            }
            Collect(original);
            foreach (var copy in map.Values) Remap(copy, map);

            var root = (GameObject)map[original];
            root.name += "(Clone)";
            root.transform.parent = null;
            root.transform.position = position ?? original.transform.position;
            root.transform.rotation = rotation ?? original.transform.rotation;
            objects.AddRange(clones);
            Wake(root);
            return root;
        }

        static void Remap(object copy, Dictionary<object, object> map)
        {
            for (var t = copy.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Object && map.TryGetValue(value, out var clone)) f.SetValue(copy, clone);
                    else if (value is IList list && !f.FieldType.IsValueType)
                    {
                        var fresh = list is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(list.GetType(), list);
                        for (int i = 0; i < fresh.Count; i++)
                            if (fresh[i] != null && map.TryGetValue(fresh[i], out var item)) fresh[i] = item;
                        f.SetValue(copy, fresh);
                    }
                }
        }
    }
}

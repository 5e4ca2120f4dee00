// Stand-in for the Unity engine (not Unity itself): the player loop, scenes and boot, and the few calls
// that Unity keeps inside its player and the example and tests make here (boot, frames, keys, mouse, touches, pointer events).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal sealed class SceneData
        {
            public readonly string name;
            public readonly List<GameObject> objects = new List<GameObject>();
            public SceneData(string name) { this.name = name; }
        }

        sealed class Invocation { public MonoBehaviour owner; public string method; public float time; }

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static SceneData active = new SceneData("");
        internal static string pendingScene;
        static bool buildingAsset, buildingScene;
        static int counter;
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, int> executionOrders = new Dictionary<Type, int>();

        // ---------------- the host's calls ----------------

        /// <summary>Registers a scene ("Assets/Scenes/NAME.unity") with the code that builds it.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Builds an asset (a prefab) outside every scene: it gets no Awake, Start or Update.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            buildingAsset = true;
            try { return build(); }
            finally { buildingAsset = false; }
        }

        /// <summary>Makes the first scene active, runs the BeforeSceneLoad methods, then loads the scene they asked for, or the first.</summary>
        public static void Boot(string firstScene)
        {
            Unload();
            pendingDestroy.Clear();
            Time.Reset();
            Input.Reset();
            active = new SceneData(firstScene);
            pendingScene = null;
            // Only BeforeSceneLoad methods run; methods marked AfterSceneLoad or with no load type
            // are never called here, while Unity calls them after the first scene loads.
            foreach (var type in Assembly.Load("Assembly-CSharp").GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
                        m.Invoke(null, null);
            LoadNow(pendingScene ?? firstScene);
        }

        /// <summary>Runs one frame of 1 / Application.targetFrameRate s, or 1/60 s while it is -1 (unlimited).</summary>
        public static void Frame()
        {
            Input.BeginFrame();
            Time.Advance(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));

            List<Behaviour> waiting;
            while ((waiting = Live().Where(b => !b.started && b.isActiveAndEnabled).ToList()).Count > 0)
                foreach (var b in waiting)
                    if (!b.started && b && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }

            foreach (var b in Live()) if (b.started && b && b.isActiveAndEnabled) Send(b, "Update");

            foreach (var co in coroutines.ToList())
            {
                if (co.stopped || !co.owner || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (co.frame != Time.frameCount && Time.time >= co.resumeAt) Step(co);
            }
            foreach (var call in invocations.Where(i => Time.time >= i.time).ToList())
            {
                invocations.Remove(call);
                if (call.owner) Send(call.owner, call.method);
            }

            foreach (var b in Live()) if (b.started && b && b.isActiveAndEnabled) Send(b, "LateUpdate");

            DestroyPending();
            if (pendingScene != null)
            {
                string next = pendingScene;
                pendingScene = null;
                LoadNow(next);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            for (double passed = 0; passed < seconds - 0.0001; passed += Time.unscaledDeltaTime) Frame();
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held ? Input.held.Add(key) : Input.held.Remove(key))
                (held ? Input.pressed : Input.released).Add(key);
        }

        /// <summary>Moves the mouse by delta in the next frame.</summary>
        public static void MoveMouse(Vector2 delta) => Input.mouseDelta += delta;

        /// <summary>Gives these touches for the next frame.</summary>
        public static void SetTouches(params Touch[] touches) => Input.touches.AddRange(touches);

        /// <summary>Hands a pointer event to the handlers on a UI object, as the event system would.</summary>
        public static void PointerDown(GameObject target, Vector2 position) =>
            Array.ForEach(target.GetComponents<IPointerDownHandler>(), h => h.OnPointerDown(new PointerEventData { position = position }));
        public static void Drag(GameObject target, Vector2 position, Vector2 delta) =>
            Array.ForEach(target.GetComponents<IDragHandler>(), h => h.OnDrag(new PointerEventData { position = position, delta = delta }));
        public static void PointerUp(GameObject target, Vector2 position) =>
            Array.ForEach(target.GetComponents<IPointerUpHandler>(), h => h.OnPointerUp(new PointerEventData { position = position }));

        /// <summary>
        /// Handlers come from the target alone, disabled ones included, and each gets its own new
        /// PointerEventData; Unity's event system skips disabled behaviours and, finding no handler
        /// on the target, goes up to its parents.
        /// </summary>
        static T[] GetComponents<T>(this GameObject go) => go.components.OfType<T>().ToArray();

        // ---------------- inside the engine ----------------

        internal static void Register(GameObject go)
        {
            if (!buildingAsset)
            {
                go.scene = active;
                active.objects.Add(go);
            }
        }

        internal static void Register(Component c)
        {
            c.order = counter++;
            if (c.gameObject.scene == null) return;
            if (c is Behaviour b) behaviours.Add(b);
            if (c is Collider col) colliders.Add(col);
        }

        /// <summary>
        /// Behaviours with the same execution order run in the order their components were created;
        /// Unity promises no order between them.
        /// </summary>
        static IEnumerable<Behaviour> Live() => behaviours.Where(b => b).OrderBy(b => ExecutionOrder(b.GetType())).ThenBy(b => b.order).ToList();

        static int ExecutionOrder(Type type)
        {
            if (!executionOrders.TryGetValue(type, out int order))
                executionOrders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            return order;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.scene == null || buildingScene || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) AwakeComponent(c);
            foreach (var child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        internal static void AwakeComponent(Component c)
        {
            if (!(c is Behaviour b) || b.awoken || c.gameObject.scene == null || buildingScene || !c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        // Calls a message method by name, private ones too; an exception is logged and the frame goes on, as in Unity.
        internal static void Send(Component target, string name, params object[] args)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            if (!co.routine.MoveNext()) { coroutines.Remove(co); return; }
            // Only WaitForSeconds delays a coroutine; any other yielded value, including a nested
            // IEnumerator, a Coroutine or WaitForEndOfFrame, resumes it in the next frame after
            // Update, whereas Unity waits for the nested routine to finish or for the end of the
            // frame.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) =>
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + delay });

        static void DestroyPending()
        {
            foreach (var obj in pendingDestroy.ToList())
            {
                if (obj is GameObject go)
                {
                    go.transform.parentTransform?.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                    DestroyTree(go);
                }
                else if (obj is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            pendingDestroy.Clear();
            behaviours.RemoveAll(b => !b);
            colliders.RemoveAll(c => !c);
        }

        static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            go.scene?.objects.Remove(go);
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) DestroyTree(child.gameObject);
        }

        static void Unload()
        {
            foreach (var go in active.objects) { go.destroyed = true; go.components.ForEach(c => c.destroyed = true); }
            behaviours.Clear();
            colliders.Clear();
            coroutines.Clear();
            invocations.Clear();
        }

        static void LoadNow(string name)
        {
            Unload();
            active = new SceneData(name);
            buildingScene = true;
            // A scene name that was never registered throws KeyNotFoundException here; Unity logs
            // an error and loads nothing.
            try { scenes[name](); }
            finally { buildingScene = false; }
            foreach (var go in active.objects.ToList()) AwakeTree(go);
        }

        // Instantiate: clones the whole tree, copies the serialized fields (pointing references inside the tree at their clones), then Awake.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            AwakeTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.active = source.active;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddInternal(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
            {
                Transform t = CopyTree(child.gameObject, map).transform;
                t.parentTransform = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        /// <summary>
        /// Field values that are not Objects, arrays or generic lists are assigned as they are, so
        /// a nested serializable class instance is shared by the original and the clone, while
        /// Unity gives the clone its own copy.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public string path => "Assets/Scenes/" + name + ".unity";
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Host.active.name };

        /// <summary>Loads the scene at the end of this frame.</summary>
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
    }
}

// Stand-in for the Unity engine (not the engine itself): the part of the player loop that the start
// program drives. Messages are found by name and sent in the engine's order; scenes are registered
// by name as code that builds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int building;
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static double lastFrame;

        public static string ActiveScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>Frames that an asynchronous scene load takes before it activates.</summary>
        public static int AsyncLoadFrames = 30;

        internal static double Now { get { return clock.Elapsed.TotalSeconds; } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Takes a hierarchy out of the world: it is an asset to instantiate, and gets no messages.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (GameObject go in Tree(root)) { go.live = false; objects.Remove(go); }
            return root;
        }

        public static GameObject Find(string name)
        {
            // When no active object has the name, an inactive one is returned; Unity's
            // GameObject.Find returns only active objects.
            return objects.Where(g => g.name == name && !g.destroyed).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();
        }

        /// <summary>Forgets every object, coroutine and setting of the running world (a new process).</summary>
        public static void Reset()
        {
            objects.Clear(); coroutines.Clear(); toDestroy.Clear(); scenes.Clear();
            pendingScene = null; pendingOperation = null; ActiveScene = null; QuitRequested = false;
            Time.time = 0; Time.deltaTime = 0; Input.Clear(); PlayerPrefs.Forget();
            EventSystems.EventSystem.current = null;
        }

        /// <summary>Loads a registered scene at once, replacing the objects that are not kept.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Remove(go);
            ActiveScene = name;
            int before = objects.Count;
            building++;
            try { build(); } finally { building--; }
            foreach (GameObject go in objects.Skip(before).Where(g => g.transform.parent == null).ToList()) Wake(go);
        }

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            pendingOperation = operation;
        }

        /// <summary>Runs one frame: Start, Update, coroutines, camera messages, end of frame.</summary>
        public static void Frame()
        {
            double now = Now;
            Time.deltaTime = lastFrame == 0 ? 0.016f : (float)(now - lastFrame);
            lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour mb in Behaviours().Where(b => b.on && !b.started).ToList())
            {
                if (!mb.on) continue;
                mb.started = true;
                IEnumerator routine = Send(mb, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(mb, routine);
            }
            // Only Start and Update are sent to behaviours here: Unity also sends LateUpdate after
            // Update each frame and FixedUpdate on its fixed time step, and this loop sends
            // neither.
            foreach (MonoBehaviour mb in Behaviours().Where(b => b.on && b.started).ToList())
                if (mb.on) Send(mb, "Update");

            foreach (Coroutine c in coroutines.ToList()) if (!(c.waitFor is WaitForEndOfFrame) && c.Ready()) Step(c);

            foreach (Camera cam in objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToList())
            {
                foreach (MonoBehaviour mb in cam.gameObject.components.OfType<MonoBehaviour>().Where(b => b.on).ToList()) Send(mb, "OnPreCull");
                foreach (MonoBehaviour mb in cam.gameObject.components.OfType<MonoBehaviour>().Where(b => b.on).ToList()) Send(mb, "OnPreRender");
            }

            foreach (Coroutine c in coroutines.ToList()) if (c.waitFor is WaitForEndOfFrame) Step(c);
            Input.EndFrame();
            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();

            if (pendingScene != null && (pendingOperation == null || ++pendingOperation.frames >= AsyncLoadFrames))
            {
                string name = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = null; pendingOperation = null;
                LoadScene(name);
                if (op != null) op.isDone = true;
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => g.live && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>());
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                foreach (GameObject go in Tree(child.gameObject)) yield return go;
        }

        /// <summary>Sends a message to one component; the most derived method of that name wins.</summary>
        public static object Send(Component target, string message)
        {
            string key = target.GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = target.GetType(); method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void Wake(GameObject root)
        {
            if (building > 0 || !root.live || !root.activeInHierarchy) return;
            foreach (Component c in root.components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                if (mb.enabled && !mb.on && root.activeInHierarchy) { mb.on = true; Send(mb, "OnEnable"); }
            }
            foreach (Transform child in root.transform.children.ToList())
                if (child.gameObject.activeSelf) Wake(child.gameObject);
        }

        static void Sleep(GameObject root)
        {
            foreach (MonoBehaviour mb in root.components.OfType<MonoBehaviour>().Where(b => b.on).ToList())
            {
                mb.on = false;
                Send(mb, "OnDisable");
            }
            coroutines.RemoveAll(c => c.owner.gameObject == root);
            foreach (Transform child in root.transform.children.ToList())
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour && building == 0 && c.gameObject.live && c.gameObject.activeInHierarchy)
            {
                MonoBehaviour mb = (MonoBehaviour)c;
                mb.awoken = true; Send(mb, "Awake");
                if (mb.enabled && !mb.on) { mb.on = true; Send(mb, "OnEnable"); }
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (building > 0 || !go.live) return;
            bool now = go.activeInHierarchy;
            if (now && !was) Wake(go);
            else if (was && !now) Sleep(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || building > 0 || !mb.gameObject.live || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.on) { if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); } mb.on = true; Send(mb, "OnEnable"); }
            else if (!mb.enabled && mb.on) { mb.on = false; Send(mb, "OnDisable"); }
        }

        internal static void Destroy(Object o)
        {
            if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        static void DestroyNow(Object o)
        {
            GameObject go = o as GameObject;
            if (go != null) { Remove(go); return; }
            Component c = o as Component;
            if (c == null || c.destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.on) { mb.on = false; Send(mb, "OnDisable"); }
            if (mb != null && mb.awoken) Send(mb, "OnDestroy");
            coroutines.RemoveAll(r => r.owner == c);
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        static void Remove(GameObject root)
        {
            if (root.destroyed) return;
            if (root.live && root.activeInHierarchy) Sleep(root);
            List<GameObject> tree = Tree(root).ToList();
            foreach (GameObject go in tree)
            {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Send(mb, "OnDestroy");
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
                objects.Remove(go);
            }
            coroutines.RemoveAll(c => c.owner.destroyed);
            if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.waitFor = null;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.stack.Clear(); break; }
                if (!moved) { c.stack.Pop(); continue; }
                IEnumerator nested = top.Current as IEnumerator;
                if (nested != null) { c.stack.Push(nested); continue; }
                c.Wait(top.Current);
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
            }
            finally { building--; }
            Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Every instance field is copied, private and non-serialized ones included, and reference
        /// values that are not Unity objects, such as plain lists or class instances, stay shared
        /// with the original; Unity's Instantiate copies only serialized fields and gives the copy
        /// its own copies of serialized lists and classes.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(Transform) && (f.Name == "parentT" || f.Name == "children")) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        /// <summary>References into the copied hierarchy point at the copy's own parts.</summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            UnityEventBase ev = value as UnityEventBase;
            if (ev != null) return ev.Copy(d => d.Target is Object && map.ContainsKey((Object)d.Target)
                ? Delegate.CreateDelegate(d.GetType(), map[(Object)d.Target], d.Method) : d);
            Array array = value as Array;
            if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double until;
        internal int frame;
        internal bool done;

        internal void Wait(object instruction)
        {
            waitFor = instruction;
            frame = Time.frameCount;
            if (instruction is WaitForSeconds) until = Time.time + ((WaitForSeconds)instruction).seconds;
            if (instruction is WaitForSecondsRealtime) until = Engine.Now + ((WaitForSecondsRealtime)instruction).seconds;
        }

        internal bool Ready()
        {
            if (waitFor is WaitForSeconds) return Time.time >= until;
            if (waitFor is WaitForSecondsRealtime) return Engine.Now >= until;
            if (waitFor is WWW) return ((WWW)waitFor).isDone;
            if (waitFor is AsyncOperation) return ((AsyncOperation)waitFor).isDone;
            if (waitFor is Coroutine) return ((Coroutine)waitFor).done;
            return Time.frameCount > frame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Only isDone is offered; Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int frames;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Like the engine, the scene is replaced at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, null); }

        /// <summary>
        /// The operation is done after Engine.AsyncLoadFrames frames, whatever the scene holds,
        /// while Unity finishes it when loading actually completes.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }
    }
}

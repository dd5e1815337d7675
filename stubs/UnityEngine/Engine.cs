// Stand-in for Unity's player loop, scene and prefab handling: the stand-in's own entry points (Step,
// MakePrefab, Reset, the printed log) that let the example play the engine's part on the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Every line printed, as the screen and speakers would show it.</summary>
        public static readonly List<string> log = new List<string>();
        public static bool echo = true;
        public static bool quit;

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static int frame;
        internal static bool loading;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Print(string line)
        {
            line = $"[{Time.unscaledTime,6:0.00}] {line}";
            log.Add(line);
            if (echo) Console.WriteLine(line);
        }

        /// <summary>A text component's new text, printed when it changes.</summary>
        internal static string ShowText(Component c, string old, string text)
        {
            if (old != text) Print($"{PathOf(c.gameObject)} text \"{text}\"");
            return text;
        }

        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : go.transform.parent.gameObject.name + "/" + go.name;

        /// <summary>Makes go and its children an asset to instantiate: out of the scene, never woken.</summary>
        public static void MakePrefab(GameObject go)
        {
            foreach (GameObject o in Tree(go)) { scene.Remove(o); o.inScene = false; }
        }

        /// <summary>Empties the scene, the clock, the pads and the log, for a new run.</summary>
        public static void Reset()
        {
            scene.Clear(); destroyQueue.Clear(); routines.Clear(); touching.Clear(); log.Clear();
            frame = 0; quit = false;
            Time.time = Time.unscaledTime = 0; Time.timeScale = 1;
            Rewired.ReInput.players = new Rewired.PlayerHelper();
            Input.keys.Clear();
        }

        /// <summary>One frame: scene load, triggers, pads, Start and Update, coroutines and invokes, animators, LateUpdate, destroys.</summary>
        public static void Step(float dt = 1f / 60)
        {
            if (SceneManager.pending >= 0) Load();
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;

            Triggers();
            Rewired.ReInput.players.Tick();
            var live = Live().ToList();
            foreach (MonoBehaviour mb in live.OfType<MonoBehaviour>())
                if (mb.live && mb.enabled && !mb.started) { mb.started = true; Send(mb, "Start"); }
            foreach (MonoBehaviour mb in live.OfType<MonoBehaviour>())
                if (mb.live && mb.enabled) Send(mb, "Update");
            foreach (Coroutine co in routines.ToList())
            {
                if (co.done || co.frame == frame || Time.time < co.wakeAt) continue;
                if (co.invoke == null) Resume(co);
                else if (!co.owner.destroyed) { co.done = true; Send(co.owner, co.invoke); }
            }
            routines.RemoveAll(co => co.done);
            foreach (Component c in live) if (c.live) c.Tick();
            foreach (MonoBehaviour mb in live.OfType<MonoBehaviour>())
                if (mb.live && mb.enabled) Send(mb, "LateUpdate");
            Rewired.ReInput.players.EndFrame();
            Input.keys.Clear();
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
        }

        internal static IEnumerable<Component> Live() => scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(c => c.live);

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject o in Tree(child.gameObject)) yield return o;
        }

        static void Load()
        {
            int index = SceneManager.pending;
            SceneManager.pending = -1;
            foreach (GameObject go in scene.ToList()) if (go.transform.parent == null) DestroyNow(go, false);
            touching.Clear();
            Print("load scene " + index);
            loading = true;
            SceneManager.sceneBuilder(index);
            loading = false;
            foreach (GameObject go in scene.ToList()) WakeSelf(go);
        }

        internal static void Wake(GameObject root)
        {
            foreach (GameObject go in Tree(root).ToList()) WakeSelf(go);
        }

        static void WakeSelf(GameObject go)
        {
            if (!go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
            {
                if (c.live) continue;
                c.live = true;
                if (c is MonoBehaviour mb)
                {
                    if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                    if (mb.enabled) Send(mb, "OnEnable");
                }
                else c.Enabled();
            }
        }

        internal static void Sleep(GameObject root)
        {
            foreach (GameObject go in Tree(root).ToList())
                foreach (Component c in go.components.ToList())
                {
                    if (!c.live) continue;
                    c.live = false;
                    if (!(c is MonoBehaviour mb)) continue;
                    mb.StopAllCoroutines();
                    if (mb.enabled) Send(mb, "OnDisable");
                }
        }

        static void DestroyNow(Object o, bool print = true)
        {
            if (o.destroyed) return;
            // Destroying a single component here only marks it and removes it from its object. A
            // MonoBehaviour gets neither OnDisable nor OnDestroy, both of which Unity sends.
            if (!(o is GameObject root)) { o.destroyed = true; if (o is Component c) c.owner.components.Remove(c); return; }
            if (print && root.inScene) Print("destroy " + PathOf(root));
            Sleep(root);
            root.transform.parentTransform?.children.Remove(root.transform);
            foreach (GameObject go in Tree(root).ToList())
            {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(mb => mb.awoken).ToList()) Send(mb, "OnDestroy");
                go.destroyed = true;
                scene.Remove(go);
                foreach (Component c in go.components) c.destroyed = true;
            }
            foreach (Coroutine co in routines) if (co.owner.destroyed) co.done = true;
        }

        internal static void Resume(Coroutine co)
        {
            bool more = false;
            Run(() => more = co.routine.MoveNext(), co.owner.GetType().Name + " coroutine");
            co.frame = frame;
            if (!more) { co.done = true; return; }
            // Any yielded value other than WaitForSeconds resumes on the next frame here. Unity
            // instead waits for a nested coroutine to finish, counts WaitForSecondsRealtime in
            // real time and resumes WaitForEndOfFrame within the same frame.
            co.wakeAt = co.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        /// <summary>Calls a message by name on a script, private ones included, as Unity does, if it has one.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var key = (mb.GetType(), message + args.Length);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m != null) Run(() => m.Invoke(mb, args), mb.GetType().Name + "." + message);
        }

        /// <summary>Sends a message to every script on the object.</summary>
        internal static void SendAll(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Send(mb, message, args);
        }

        /// <summary>An exception in a script is printed and the frame goes on, as in Unity.</summary>
        internal static void Run(Action action, string where)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException t) e = t.InnerException;
                Print($"exception in {where}: {e.GetType().Name}: {e.Message}");
            }
        }

        static void Triggers()
        {
            var colliders = Live().OfType<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            // Only pairs with a CharacterController on one side are tested, once a frame before
            // Update. Unity tests triggers on its physics step and also pairs other colliders when
            // a Rigidbody is involved.
            foreach (CharacterController body in colliders.OfType<CharacterController>())
                foreach (Collider other in colliders)
                    if (other != body && (other.isTrigger || body.isTrigger) && Overlap(body, other)) now.Add((body, other));
            foreach (var pair in now) Touch(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching)
                if (!now.Contains(pair) && pair.Item1.live && pair.Item2.live && pair.Item1.enabled && pair.Item2.enabled) Touch(pair, "OnTriggerExit");
            touching = now;
        }

        static void Touch((Collider a, Collider b) pair, string message)
        {
            SendAll(pair.a.owner, message, pair.b);
            SendAll(pair.b.owner, message, pair.a);
        }

        static bool Overlap(Collider a, Collider b)
        {
            // Boxes stay axis-aligned and ignore rotation and scale, and a CharacterController
            // counts as a box rather than the capsule Unity uses.
            Vector3 ac = a.transform.position + a.center, bc = b.transform.position + b.center, ah = a.HalfSize(), bh = b.HalfSize();
            return Mathf.Abs(ac.x - bc.x) <= ah.x + bh.x && Mathf.Abs(ac.y - bc.y) <= ah.y + bh.y && Mathf.Abs(ac.z - bc.z) <= ah.z + bh.z;
        }

        /// <summary>Instantiate: clones the prefab's hierarchy and serialized fields, pointing references inside it at the clone.</summary>
        internal static T Clone<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var tree = Tree(root).ToList();
            foreach (GameObject go in tree)
            {
                map[go] = new GameObject();
                foreach (Component c in go.components) map[c] = Activator.CreateInstance(c.GetType(), true);
            }
            foreach (var pair in map) CopyFields(pair.Key, pair.Value, map);
            var clone = (GameObject)map[root];
            clone.name = root.name + "(Clone)";
            clone.transform.parentTransform = null;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (GameObject go in tree) { var copy = (GameObject)map[go]; copy.inScene = true; scene.Add(copy); }
            Print($"spawn {clone.name} at {position}");
            Wake(clone);
            return (T)map[original];
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object) return map.TryGetValue(value, out object mapped) ? mapped : value;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is System.Collections.IList list && t.IsGenericType)
            {
                var copy = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0)
            {
                object copy = t.IsValueType ? RuntimeHelpers.GetObjectValue(value) : Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}

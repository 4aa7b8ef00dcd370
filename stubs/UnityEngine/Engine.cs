// Stand-in for the Unity engine's player loop: the scene, the life-cycle messages, coroutines,
// destruction at the end of the frame, trigger messages and scene loading. The host and the tests
// drive it through LoadScene and Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Engine
    {
        public const float FixedStep = 0.02f;
        public static string DataPath = AppContext.BaseDirectory;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static float fixedAccumulator;
        internal static int frameCount;
        internal static string activeScene = "";
        static bool building;

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }

        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        /// <summary>Every live scene object, depth first in scene order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Walk(root.transform))
                    yield return go;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            if (t.gameObject.destroyed) yield break;
            yield return t.gameObject;
            foreach (Transform child in t.children.ToArray())
                foreach (GameObject go in Walk(child))
                    yield return go;
        }

        internal static void Register(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) colliders.Add(col);
        }

        // ---------- messages ----------

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message on one script; an exception is printed and the loop goes on.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            try
            {
                object[] callArgs = m.GetParameters().Length == args.Length ? args : new object[m.GetParameters().Length];
                m.Invoke(mb, callArgs);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e) => Console.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);

        /// <summary>OnApplicationPause(pause) to every script in the scene.</summary>
        public static void ApplicationPause(bool pause)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnApplicationPause", pause);
        }

        // ---------- activation ----------

        /// <summary>Brings the scripts under go up to date with its activity: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject go)
        {
            if (building || go.isAsset || go.destroyed) return;
            foreach (GameObject g in Walk(go.transform).ToList())
            {
                bool active = g.activeInHierarchy;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (active && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                    if (mb.destroyed) continue;
                    bool shouldRun = active && mb.enabled;
                    if (shouldRun && !mb.onEnabled) { mb.onEnabled = true; Send(mb, "OnEnable"); }
                    else if (!shouldRun && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                    if (!active) mb.StopAllCoroutines();
                }
            }
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            owner.coroutines.Add(c);
            Step(owner, c);
            return c;
        }

        static void Step(MonoBehaviour owner, Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; owner.coroutines.Remove(c); return; }
                c.waitFor = c.routine.Current;
                c.yieldFrame = frameCount;
                if (c.waitFor is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
            }
            catch (Exception e)
            {
                Report(e);
                c.done = true;
                owner.coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.yieldFrame >= frameCount) return false;
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time >= c.resumeTime;
                case WWW www: return www.isDone;
                // Any other yielded value, a Coroutine included, resumes the routine on the next
                // frame, while Unity waits until a yielded Coroutine has finished.
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (!c.done && !mb.destroyed && Ready(c)) Step(mb, c);
            }
        }

        // ---------- destruction ----------

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            destroyQueue.Add((obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in Walk(go.transform).Reverse().ToList())
                {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                }
                if (go.transform.parentTransform is null) RemoveRoot(go);
                else go.transform.parentTransform.children.Remove(go.transform);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                // Only OnDisable is sent when a script is destroyed. Unity also sends OnDestroy to
                // a destroyed script that had been awoken, and this stub never sends it.
                if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                mb.StopAllCoroutines();
                behaviours.Remove(mb);
            }
            if (c is Collider col) colliders.Remove(col);
            c.destroyed = true;
        }

        // ---------- the frame ----------

        /// <summary>Runs one frame of the given real length.</summary>
        public static void Frame(float seconds)
        {
            float scaled = seconds * Time.timeScale;
            Time.time += scaled;
            RunStarts();
            fixedAccumulator += scaled;
            int steps = 0;
            while (fixedAccumulator >= FixedStep && steps < 20)
            {
                fixedAccumulator -= FixedStep;
                steps++;
                Time.deltaTime = FixedStep;
                foreach (MonoBehaviour mb in Running()) if (mb.started) Send(mb, "FixedUpdate");
                Physics();
            }
            if (steps == 20) fixedAccumulator = 0;
            Time.deltaTime = scaled;
            RunStarts();
            foreach (MonoBehaviour mb in Running()) if (mb.started) Send(mb, "Update");
            RunCoroutines();
            EndOfFrame();
            frameCount++;
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) yield return mb;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Running())
                if (!mb.started && mb.awoken) { mb.started = true; Send(mb, "Start"); }
        }

        static void EndOfFrame()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.time > Time.time) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        // ---------- triggers ----------

        static void Physics()
        {
            var live = colliders.Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.transform.IsAncestorOf(b.transform) || b.transform.IsAncestorOf(a.transform)) continue;
                    // A pair touches here when the distance between the two transforms is at most
                    // the sum of their radius values, and no Rigidbody is needed. In Unity, at
                    // least one collider of the pair must have a Rigidbody, and the colliders'
                    // real shapes decide contact.
                    if (Vector3.Distance(a.transform.position, b.transform.position) > a.radius + b.radius) continue;
                    var pair = (a, b);
                    now.Add(pair);
                    string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                    Notify(a, b, message);
                    Notify(b, a, message);
                }
            foreach (var pair in touching)
                if (!now.Contains(pair) && live.Contains(pair.Item1) && live.Contains(pair.Item2))
                {
                    Notify(pair.Item1, pair.Item2, "OnTriggerExit");
                    Notify(pair.Item2, pair.Item1, "OnTriggerExit");
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Notify(Collider self, Collider other, string message)
        {
            foreach (Component c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled) Send(mb, message, other);
        }

        // ---------- scenes and prefabs ----------

        /// <summary>Destroys every scene object and builds Scenes/NAME.scene at once.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            roots.Clear();
            behaviours.Clear();
            colliders.Clear();
            destroyQueue.Clear();
            touching.Clear();
            activeScene = name;
            List<GameObject> built = Build(SceneFile.Read(System.IO.Path.Combine(DataPath, "Scenes", name + ".scene")), false);
            foreach (GameObject go in built) Refresh(go);
        }

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Builds objects from a parsed file without sending any message.</summary>
        internal static List<GameObject> Build(SceneFile file, bool asset)
        {
            building = true;
            try { return file.Build(asset); }
            finally { building = false; }
        }

        /// <summary>Copies a hierarchy with its components and field values; references inside it point at the copies.</summary>
        internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            building = true;
            try
            {
                clone = CopyObject(source.transform, null, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { building = false; }
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = position;
            clone.transform.localRotation = rotation;
            Refresh(clone);
            return clone;
        }

        static GameObject CopyObject(Transform source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject from = source.gameObject;
            var go = new GameObject(from.name, false) { tag = from.tag };
            go.activeFlag = from.activeFlag;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            map[from] = go;
            map[source] = go.transform;
            foreach (Component c in from.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                Register(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.children.ToArray())
                CopyObject(child, go.transform, map);
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized) yield return f;
        }

        /// <summary>As the engine's serializer does, a serialized string starts empty and a serialized array starts with no elements.</summary>
        internal static void SerializedDefaults(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                // Other serialized fields that are null, such as a List or a serializable class,
                // stay null here, whereas Unity's serializer gives them an empty list or a new
                // instance.
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // Of the values that are not Objects, only arrays get their own copy. A List or plain
            // class instance is shared by reference between original and clone, whereas Unity's
            // Instantiate gives the clone its own copy of serialized lists and serializable
            // classes.
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}

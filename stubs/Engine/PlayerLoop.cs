// Stand-in for the Unity engine's player loop, scene list, prefab copies and scene loading.
// Not Unity: the host calls PlayerLoop.Frame() to run one frame, PlayerLoop.Prefab(go) to make an
// object a prefab asset, and PlayerLoop.Reset() to empty everything for the next run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Timer { internal MonoBehaviour owner; internal string method; internal float next, rate; }

        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Timer> invokes = new List<Timer>();
        internal static int frame;
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static List<KeyValuePair<int, KeyValuePair<string, AsyncOperation>>> loads = new List<KeyValuePair<int, KeyValuePair<string, AsyncOperation>>>();
        static List<string> levels = new List<string>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const float Epsilon = 1e-4f;

        /// <summary>Takes an object and its children out of the scene, as a prefab asset is.</summary>
        public static void Prefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.inScene = false;
                scene.Remove(t.gameObject);
            }
        }

        /// <summary>Runs one frame of 0.02 s.</summary>
        public static void Frame()
        {
            frame++;
            List<MonoBehaviour> waiting;
            while ((waiting = Running().Where(b => !b.started).ToList()).Count > 0)
                foreach (MonoBehaviour b in waiting)
                    if (Runs(b) && !b.started) { b.started = true; Send(b, "Start"); }
            Each("FixedUpdate");
            Physics.Contacts();
            // Only FixedUpdate, Update and OnGUI go out each frame, and LateUpdate is never sent,
            // unlike Unity, which calls LateUpdate after every Update.
            Each("Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (frame >= co.resumeFrame && Time.time >= co.resumeAt - Epsilon && !Step(co)) coroutines.Remove(co);
            foreach (Timer t in invokes.ToArray())
            {
                if (!invokes.Contains(t) || Time.time < t.next - Epsilon) continue;
                if (t.rate > 0) t.next += t.rate; else invokes.Remove(t);
                if (!t.owner) invokes.Remove(t);
                else if (t.owner.gameObject.activeInHierarchy) Send(t.owner, t.method);
            }
            // OnGUI is sent once per frame here, unlike Unity, which may call it several times in
            // a frame, once for each GUI event.
            Each("OnGUI");
            foreach (var d in destroys.ToArray())
                if (Time.time >= d.Value - Epsilon) { destroys.Remove(d); DestroyNow(d.Key); }
            Networking.Transport.Deliver();
            foreach (var load in loads.Where(l => l.Key < frame).ToList())
            {
                loads.Remove(load);
                LoadLevel(load.Value.Key);
                load.Value.Value.isDone = true;
            }
        }

        /// <summary>Empties the scene, time and network for the next run.</summary>
        public static void Reset()
        {
            foreach (GameObject g in scene.ToArray()) DestroyNow(g);
            scene.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear(); levels.Clear();
            Physics.contacts.Clear();
            frame = 0;
            Application.loadedLevelName = string.Empty;
            Networking.Transport.Reset();
        }

        internal static IEnumerable<GameObject> Live() { return scene.Where(g => g && g.activeInHierarchy).ToList(); }
        static List<MonoBehaviour> Running() { return Live().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(Runs).ToList(); }
        static bool Runs(MonoBehaviour b) { return b && b.enabled && b.gameObject.inScene && b.gameObject.activeInHierarchy; }
        static void Each(string message)
        {
            foreach (MonoBehaviour b in Running())
                if (Runs(b) && b.started) Send(b, message);
        }

        /// <summary>Calls one of Unity's message methods by name, whatever its access.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            string key = c.GetType().FullName + "." + message + "/" + args.Length;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        /// <summary>Awake runs once, when the behaviour is first on an active object in the scene.</summary>
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        internal static bool Step(Coroutine co)
        {
            try { if (!co.routine.MoveNext()) return false; }
            catch (Exception e) { Debug.LogError(e); return false; }
            // Only WaitForSeconds delays a coroutine here. Anything else it yields, including a
            // nested IEnumerator or another Coroutine, resumes it on the next frame, unlike Unity,
            // which waits for the nested routine to finish.
            var wait = co.routine.Current as WaitForSeconds;
            co.resumeAt = Time.time + (wait != null ? wait.seconds : 0);
            co.resumeFrame = frame + 1;
            return true;
        }

        internal static void ScheduleDestroy(Object obj, float at) { destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                g.transform.parent?.children.Remove(g.transform);
                foreach (Component c in g.components) c.destroyed = true;
                scene.Remove(g);
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        internal static void LoadAsync(string name, AsyncOperation op) { loads.Add(new KeyValuePair<int, KeyValuePair<string, AsyncOperation>>(frame, new KeyValuePair<string, AsyncOperation>(name, op))); }

        internal static void LoadLevel(string name)
        {
            Application.loadedLevelName = name;
            if (!levels.Contains(name)) levels.Add(name);
            foreach (GameObject g in scene.ToArray())
                if (g.transform.parent == null && !g.kept) DestroyNow(g);
            // The number passed is the name's position in the order levels were first loaded in
            // this run, unlike Unity, which passes the scene's build index.
            foreach (MonoBehaviour b in Running()) Send(b, "OnLevelWasLoaded", levels.IndexOf(name));
        }

        /// <summary>Unity's serializer never leaves a public or [SerializeField] string, array or list null.</summary>
        internal static void SerializedDefaults(Component c)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, string.Empty);
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        /// <summary>Instantiate: a live copy with its children and components; references into the copy point into the copy.</summary>
        internal static GameObject Copy(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = Clone(original, map);
            root.name = original.name + "(Clone)";
            root.transform.position = position ?? original.transform.position;
            root.transform.rotation = rotation ?? original.transform.rotation;
            root.transform.localScale = original.transform.lossyScale;
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform)) Remap(c, map);
            foreach (GameObject g in map.Values.OfType<GameObject>().ToList())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray()) Wake(c);
            return root;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, active = original.active };
            if (original.transform is RectTransform rect) go.AddComponent<RectTransform>().sizeDelta = rect.sizeDelta;
            go.transform.CopyLocal(original.transform);
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components)
            {
                if (!c || c is Transform) continue;
                var copy = (Component)c.ShallowCopy();
                copy.Attach(go);
                if (copy is MonoBehaviour b) b.awoken = b.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children.ToArray())
            {
                if (!child) continue;
                Transform t = Clone(child.gameObject, map).transform;
                go.transform.children.Add(t);
                t.SetParentRaw(go.transform);
            }
            return go;
        }

        /// <summary>
        /// Only references held directly in the component's fields, arrays and lists are pointed
        /// into the copy, unlike Unity's Instantiate, which also remaps references inside nested
        /// serializable classes.
        /// </summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            Func<object, object> to = v => v is Object o && map.TryGetValue(o, out Object n) ? n : v;
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    object v = f.GetValue(c);
                    if (v is Array a)
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++) copy.SetValue(to(copy.GetValue(i)), i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) copy.Add(to(e));
                        f.SetValue(c, copy);
                    }
                    else if (v is Object) f.SetValue(c, to(v));
                }
        }
    }
}

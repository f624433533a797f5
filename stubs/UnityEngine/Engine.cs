// Stand-in for the Unity player loop: lifecycle messages, coroutines, Invoke, end-of-frame destroy and scene loads.
// The host calls Engine.Step() once a frame; nothing here draws. Frames run as fast as the machine can, but while a
// WWW request is pending each lasts its real 1/30 s, so the game's network timeouts are of the clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static readonly List<Action> endOfFrame = new List<Action>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static TimeSpan lastFrame;

        /// <summary>True once Application.Quit was called.</summary>
        public static bool quitRequested;

        class Invocation { public MonoBehaviour target; public string method; public float at; public float repeat; }

        /// <summary>Clears every object and pending call: a new player.</summary>
        public static void Reset()
        {
            foreach (GameObject g in roots.ToArray()) DestroyNow(g);
            roots.Clear(); coroutines.Clear(); invocations.Clear(); toDestroy.Clear(); endOfFrame.Clear(); operations.Clear();
            WWW.pending.Clear();
            quitRequested = false;
            Time.Reset();
            Network.Reset();
            Resources.Reset();
            Input.Reset();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) foreach (Transform t in Subtree(r.transform)) list.Add(t.gameObject);
            return list;
        }
        static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (Transform c in t.children.ToArray()) foreach (Transform d in Subtree(c)) yield return d;
        }
        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return AllObjects().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();
        }

        /// <summary>The object at a path ("Root/Child") or, without a slash, the first active object of that name.</summary>
        public static GameObject Find(string name)
        {
            if (name.StartsWith("/")) name = name.Substring(1);
            if (name.Contains("/"))
            {
                string first = name.Substring(0, name.IndexOf('/'));
                foreach (GameObject r in roots.ToArray())
                {
                    if (r.name != first || !r.activeInHierarchy) continue;
                    Transform t = r.transform.Find(name.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return AllObjects().FirstOrDefault(g => g.activeInHierarchy && PathOf(g).EndsWith("/" + name));
            }
            return AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public static string PathOf(GameObject g)
        {
            string path = g.name;
            for (Transform t = g.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        /// <summary>Builds the objects of a text in the plain prefab format (Prefab.cs) into the scene and wakes them:
        /// the host's scenes. Returns the top-level objects.</summary>
        public static List<GameObject> Build(string text) { return Prefab.Build(text, true).OfType<GameObject>().ToList(); }

        /// <summary>Every root object, for the host's `show`.</summary>
        public static IList<GameObject> Roots { get { return roots.ToArray(); } }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message method if the behaviour has it; exceptions are logged, as Unity does.</summary>
        internal static bool Send(MonoBehaviour mb, string method, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), method);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake", null);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (nowActive)
                {
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabled) Send(mb, "OnEnable", null);
                }
                else
                {
                    if (mb.awoken && mb.enabled) Send(mb, "OnDisable", null);
                    coroutines.RemoveAll(r => r.owner == mb);
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject g = obj as GameObject;
            if (g != null)
            {
                // As in Unity, the whole hierarchy is still alive while its components get OnDisable and OnDestroy.
                List<GameObject> tree = Subtree(g.transform).Select(t => t.gameObject).ToList();
                foreach (GameObject x in tree) foreach (Component c in x.components.ToArray()) DestroyComponent(c, false);
                foreach (GameObject x in tree) foreach (Component c in x.components) c.destroyed = true;
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                roots.Remove(g);
                foreach (GameObject x in tree) x.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform) DestroyNow(c.gameObject);
                else { DestroyComponent(c); c.gameObject.components.Remove(c); }
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool mark = true)
        {
            if (c.destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable", null);
                mb.awoken = false;
                Send(mb, "OnDestroy", null);
            }
            coroutines.RemoveAll(r => r.owner == mb);
            invocations.RemoveAll(i => i.target == mb);
            if (mark) c.destroyed = true;
        }

        /// <summary>Deep copy of a GameObject (or a component's GameObject) and its children; references inside the copy are remapped.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            clone.transform.SetParent(parent, false);
            if (clone.activeInHierarchy) Wake(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            roots.Remove(dst);
            roots.Add(dst);
            dst.tag = src.tag; dst.layer = src.layer;
            dst.SetActiveQuiet(src.activeSelf);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = dst;
                dst.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledQuiet(b.enabled);
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                roots.Remove(cc);
                cc.transform.SetParentQuiet(dst.transform);
            }
            return dst;
        }

        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray()) Awaken(c);
            foreach (Transform child in g.transform.children.ToArray()) Wake(child.gameObject);
        }

        static readonly Type[] engineTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject), typeof(Transform), typeof(ScriptableObject) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && !engineTypes.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>As Unity's Instantiate: references into the copied hierarchy are remapped, and [Serializable] plain
        /// objects and the lists holding them are copied by value (to Unity's depth limit).</summary>
        static object CopyValue(object value, Dictionary<Object, Object> map, int depth = 0)
        {
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            if (value == null || depth > 10) return value;
            Type type = value.GetType();
            if (value is Array arr)
            {
                if (!NeedsCopy(type.GetElementType())) return value;
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (!NeedsCopy(type.GetGenericArguments()[0])) return value;
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object x in list) copy.Add(CopyValue(x, map, depth + 1));
                return copy;
            }
            if (!IsSerializablePlain(type)) return value;
            object plain = memberwiseClone.Invoke(value, null);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(plain, CopyValue(f.GetValue(value), map, depth + 1));
            return plain;
        }

        static bool NeedsCopy(Type elem) { return typeof(Object).IsAssignableFrom(elem) || IsSerializablePlain(elem) || elem == typeof(object); }

        static bool IsSerializablePlain(Type t)
        {
            return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            var co = new Coroutine { owner = owner, methodName = methodName };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner).ToArray())
            {
                if (which == null || co == which as Coroutine || co.methodName == which as string
                    || (which is IEnumerator e && co.stack.Contains(e)))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        /// <summary>Runs a coroutine until it yields something that has not finished yet.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.waitFor != null)
                {
                    if (!Finished(co.waitFor)) return;
                    co.waitFor = null;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); }
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                if (y == null) { co.waitFor = new NextFrame(Time.frameCount); return; }
                if (y is WaitForSeconds w) { co.waitFor = new Until(Time.time + w.seconds); return; }
                if (y is WaitForSecondsRealtime wr) { co.waitFor = new Until(Time.time + wr.waitTime); return; }
                // Unlike Unity, which resumes these after the frame is rendered or at the next
                // physics step, both resume in the coroutine pass of the next frame.
                if (y is WaitForEndOfFrame || y is WaitForFixedUpdate) { co.waitFor = new NextFrame(Time.frameCount); return; }
                co.waitFor = y;
                // A finished coroutine goes on at once; a web request or load resumes in a later frame, as in Unity.
                if (!(y is Coroutine) || !Finished(y)) return;
                co.waitFor = null;
            }
        }

        class NextFrame { public int frame; public NextFrame(int f) { frame = f; } }
        class Until { public float time; public Until(float t) { time = t; } }

        static bool Finished(object y)
        {
            if (y is NextFrame n) return Time.frameCount > n.frame;
            if (y is Until u) return Time.time >= u.time;
            if (y is Coroutine c) return c.done;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }

        internal static void Invoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            invocations.Add(new Invocation { target = mb, method = method, at = Time.time + delay, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { invocations.RemoveAll(i => i.target == mb && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return invocations.Any(i => i.target == mb && i.method == method); }

        /// <summary>One frame of the player loop.</summary>
        public static void Step()
        {
            WWW.pending.RemoveWhere(r => r.IsCompleted);
            TimeSpan rest = lastFrame + TimeSpan.FromSeconds(Time.FrameStep) - clock.Elapsed;
            if (WWW.pending.Count > 0 && rest > TimeSpan.Zero) System.Threading.Thread.Sleep(rest);
            lastFrame = clock.Elapsed;
            Time.Advance();
            Network.Poll();
            foreach (MonoBehaviour mb in Behaviours().ToArray())
            {
                if (mb.destroyed || mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Send(mb, "Start", null);
            }
            // This loop sends only Start, Update and LateUpdate; FixedUpdate, which Unity calls at
            // fixedDeltaTime steps, and rendering messages such as OnGUI are never sent here.
            foreach (MonoBehaviour mb in Behaviours().ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "Update", null);
            foreach (Invocation inv in invocations.Where(i => i.at <= Time.time).ToArray())
            {
                if (inv.repeat > 0) inv.at += inv.repeat; else invocations.Remove(inv);
                if (inv.target && inv.target.isActiveAndEnabled) Send(inv.target, inv.method, null);
            }
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.owner) Advance(co);
            foreach (MonoBehaviour mb in Behaviours().ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate", null);
            foreach (Action a in endOfFrame.ToArray()) { endOfFrame.Remove(a); a(); }
            foreach (AsyncOperation op in operations.ToArray()) op.Step();
            foreach (var pair in toDestroy.Where(p => p.Value <= Time.time).ToArray())
            {
                toDestroy.Remove(pair);
                DestroyNow(pair.Key);
            }
        }

        /// <summary>Unloads the scene: every root not kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject g in roots.ToArray()) if (!g.keep) DestroyNow(g);
        }

        internal static void SetActiveQuiet(this GameObject g, bool value) { g.SetActiveRaw(value); }
        internal static void SetEnabledQuiet(this Behaviour b, bool value) { b.SetEnabledRaw(value); }
        internal static void SetParentQuiet(this Transform t, Transform parent) { t.SetParentRaw(parent); }
    }
}

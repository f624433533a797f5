// Stand-in for Unity's prefab and scene files: the plain-text format that asset bundles, Resources prefabs and the
// host's scenes are written in, and the builder that makes GameObjects from it.
//
//   # a comment
//   Panel_Start: Panel_Start, UIPanel      an object, then its components (Transform is implied; none after the colon: none)
//     btnStart: UIButton, BoxCollider      a child: indented deeper than its parent
//     Panel_Start.items = 3                a field of the object's component: a list or array gets 3 entries (child
//                                           objects items0..items2 carrying the element type); another field the value
//                                           (number, true/false, enum member name or text)
//     Panel_Start.icon = Tips/Icon         a GameObject or Component field: the object at that path below this one (. itself);
//     Panel_Map.areas = allArea/0, allArea/1    a list of them: comma-separated paths
//     Panel_Map.nodes = [{"kID":0}]        a value starting with [ or {: JSON for the field's type (enums by name)
//     GameObject.active = false            the object starts inactive
//     Camera.orthographicSize = 1          a settable property of a plain type (number, bool, enum, text) likewise
//     UISlider.onChange = Panel_X.OnChange  a list of NGUI EventDelegates: methods of components on the object or a parent
//   icon_boy: Texture                      at the top level, an asset that is not a component (Texture, AudioClip,
//     Texture.m_Width = 256                 Font, Material...): a blank one of that name, with its field lines
// Each top-level line starts another asset of the file. Types are found by name (or full name) in every loaded assembly.
// Then, as a prefab would have wired it, each of the game's components (not the stand-ins') gets every null public or
// [SerializeField] field (not [HideInInspector]) of a GameObject or Component type set to the child named after the
// field, made if missing, carrying that component; a component made so is wired the same way, except for a type
// already on the way there. A null field of an engine asset type (Texture, AudioClip, Font, Material, Shader) gets a
// blank one named after the field. As Unity's deserialization does, null strings become "", null lists and arrays empty,
// and null [Serializable] class fields new objects, whose own object fields are wired under the child of their name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    static class Prefab
    {
        sealed class Node
        {
            public int indent;
            public string name;
            public string[] types = new string[0];
            public readonly List<string[]> fields = new List<string[]>();
            public readonly List<Node> children = new List<Node>();
            public GameObject built;
        }

        static readonly Regex fieldLine = new Regex(@"^([\w.]+)\.(\w+)\s*=\s*(.*)$");
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        /// <summary>The file's top-level assets, in order. Live objects are put in the scene and woken; the others
        /// are templates outside the scene, for Instantiate.</summary>
        internal static List<Object> Build(string text, bool live)
        {
            var assets = new List<Object>();
            foreach (Node n in Parse(text))
            {
                Type only = n.types.Length == 1 ? FindType(n.types[0]) : null;
                if (only != null && IsBlankAsset(only))
                {
                    Object blank = Blank(only, n.name);
                    foreach (string[] f in n.fields) SetField(FindType(f[0]) == only ? blank : null, f, null, n.name);
                    assets.Add(blank);
                    continue;
                }
                GameObject root = Make(n, null);
                Apply(n);
                bool startActive = root.activeSelf;
                foreach (GameObject g in root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray())
                    foreach (Component c in g.GetComponents<Component>())
                        Wire(c, () => c.transform, new HashSet<Type> { c.GetType() });
                root.SetActiveQuiet(startActive || !n.fields.Any(f => f[0] == "GameObject"));
                if (live)
                {
                    Engine.roots.Add(root);
                    Engine.Wake(root);
                }
                assets.Add(root);
            }
            return assets;
        }

        static List<Node> Parse(string text)
        {
            var tops = new List<Node>();
            var stack = new Stack<Node>();
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int indent = raw.Length - raw.TrimStart().Length;
                while (stack.Count > 0 && stack.Peek().indent >= indent) stack.Pop();
                Match m = fieldLine.Match(line);
                int eq = line.IndexOf('='), colon0 = line.IndexOf(':');
                if (m.Success && (colon0 < 0 || eq < colon0))
                {
                    if (stack.Count > 0) stack.Peek().fields.Add(new[] { m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value.Trim() });
                    continue;
                }
                int colon = line.IndexOf(':');
                var node = new Node { indent = indent, name = (colon < 0 ? line : line.Substring(0, colon)).Trim() };
                if (colon >= 0)
                    node.types = line.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
                if (stack.Count > 0) stack.Peek().children.Add(node); else tops.Add(node);
                stack.Push(node);
            }
            return tops;
        }

        static GameObject Make(Node n, Transform parent)
        {
            GameObject go = NewObject(n.name, parent);
            foreach (string typeName in n.types)
            {
                Type t = FindType(typeName);
                if (t == null || !t.IsSubclassOf(typeof(Component))) { Debug.LogError("Prefab: " + n.name + ": no component type " + typeName); continue; }
                if (t != typeof(Transform) && !go.GetComponents<Component>().Any(c => c.GetType() == t)) go.AddComponent(t);
            }
            n.built = go;
            foreach (Node child in n.children) Make(child, go.transform);
            return go;
        }

        /// <summary>A new object under the parent, or a root outside the scene kept inactive while it is built.</summary>
        static GameObject NewObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            else { Engine.roots.Remove(go); go.SetActiveQuiet(false); }
            return go;
        }

        static void Apply(Node n)
        {
            foreach (string[] f in n.fields)
            {
                if (f[0] == "GameObject" && f[1] == "active") { n.built.SetActiveQuiet(bool.Parse(f[2])); continue; }
                Type t = FindType(f[0]);
                SetField(t == null ? null : n.built.GetComponent(t), f, n.built.transform, n.name);
            }
            foreach (Node child in n.children) Apply(child);
        }

        /// <summary>A field line on its object: a list's length (entries made under `at`), or another field's value.</summary>
        static void SetField(object target, string[] f, Transform at, string where)
        {
            FieldInfo field = target == null ? null : AllFields(target.GetType()).FirstOrDefault(x => x.Name == f[1]);
            PropertyInfo prop = field != null || target == null ? null : target.GetType().GetProperty(f[1]);
            if (prop != null && prop.CanWrite && !IsObjectType(prop.PropertyType)) { prop.SetValue(target, Parse(f[2], prop.PropertyType)); return; }
            if (field == null) { Debug.LogError("Prefab: " + where + ": no field " + f[0] + "." + f[1]); return; }
            Type elem = ElementType(field.FieldType);
            if (f[2].StartsWith("[") || f[2].StartsWith("{"))
            {
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
                if (field.FieldType.IsSubclassOf(typeof(ScriptableObject)))
                {   // a table asset the inspector points at, written in place: filled as Resources fills one
                    object asset = ScriptableObject.CreateInstance(field.FieldType);
                    Newtonsoft.Json.JsonConvert.PopulateObject(f[2], asset, UnityFields.Settings);
                    FillDefaults(asset);
                    field.SetValue(target, asset);
                    return;
                }
                field.SetValue(target, Newtonsoft.Json.JsonConvert.DeserializeObject(f[2], field.FieldType, settings));
                return;
            }
            if (IsObjectType(field.FieldType)) { field.SetValue(target, Find(at, f[2], field.FieldType, where)); return; }
            if (elem == null) { field.SetValue(target, Parse(f[2], field.FieldType)); return; }
            int count;
            if (elem == typeof(EventDelegate))
            {
                var calls = f[2].Split(',').Select(c => Delegate(at, c.Trim(), where)).ToList();
                field.SetValue(target, MakeList(field.FieldType, elem, calls));
                return;
            }
            if (IsObjectType(elem) && !int.TryParse(f[2], out count))
            {
                var found = f[2].Split(',').Select(p => Find(at, p.Trim(), elem, where)).ToList();
                field.SetValue(target, MakeList(field.FieldType, elem, found));
                return;
            }
            count = int.Parse(f[2], CultureInfo.InvariantCulture);
            var items = new List<object>();
            for (int i = 0; i < count; i++) items.Add(Entry(elem, at, f[1] + i, new HashSet<Type> { target.GetType() }));
            field.SetValue(target, MakeList(field.FieldType, elem, items));
        }

        static object Parse(string value, Type type)
        {
            if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"")) value = value.Substring(1, value.Length - 2);
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(bool)) return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>`Type.Method`: a call of that method of the component of that type on the object or a parent.</summary>
        static object Delegate(Transform at, string call, string where)
        {
            int dot = call.LastIndexOf('.');
            Type type = FindType(call.Substring(0, dot));
            for (Transform t = at; t != null && type != null; t = t.parent)
            {
                Component c = t.GetComponent(type);
                if (c != null) return new EventDelegate((MonoBehaviour)c, call.Substring(dot + 1));
            }
            Debug.LogError("Prefab: " + where + ": no component for " + call);
            return null;
        }

        /// <summary>The object at a path below `at`, as the wanted type.</summary>
        static object Find(Transform at, string path, Type type, string where)
        {
            Transform t = path == "." ? at : at.Find(path);   // "." is the object itself
            if (t == null) { Debug.LogError("Prefab: " + where + ": no object at " + path); return null; }
            return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
        }

        static object Entry(Type elem, Transform at, string name, HashSet<Type> path)
        {
            if (IsObjectType(elem)) return Child(at, name, elem, path);
            if (IsPlainClass(elem))
            {
                object plain = Activator.CreateInstance(elem, true);
                Wire(plain, () => Child(at, name, typeof(Transform), path) as Transform, path);
                return plain;
            }
            return elem.IsValueType ? Activator.CreateInstance(elem) : (elem == typeof(string) ? "" : null);
        }

        /// <summary>The child of that name (made if missing) as the wanted type: the object, or its component.</summary>
        static object Child(Transform at, string name, Type type, HashSet<Type> path)
        {
            Transform t = at.children.FirstOrDefault(x => x.name == name);
            GameObject go = t != null ? t.gameObject : NewObject(name, at);
            if (type == typeof(GameObject)) return go;
            Component c = go.GetComponent(type);
            if (c != null) return c;
            c = go.AddComponent(type);
            Wire(c, () => c.transform, new HashSet<Type>(path) { type });
            return c;
        }

        /// <summary>What Unity's deserialization gives a loaded asset (a ScriptableObject read from JSON): no null
        /// string, list, array or [Serializable] class field, in it and in the objects of its lists.</summary>
        internal static void FillDefaults(object asset) { Wire(asset, null, new HashSet<Type> { asset.GetType() }); }

        /// <summary>Fills the null fields of a built component or plain object; with no place `at` (an asset read
        /// from JSON), fields of GameObject and Component types are left alone.</summary>
        static void Wire(object target, Func<Transform> at, HashSet<Type> path)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Prefab).Assembly || f.IsDefined(typeof(HideInInspector), false)) continue;
                object value = f.GetValue(target);
                Type ft = f.FieldType;
                if (IsObjectType(ft))
                {
                    if (at != null && !(value as Object) && !path.Contains(ft) && CanAdd(ft)) f.SetValue(target, Child(at(), f.Name, ft, path));
                }
                else if (IsBlankAsset(ft))
                {
                    if (!(value as Object)) f.SetValue(target, Blank(ft, f.Name));
                }
                else if (value != null)
                {
                    if (at == null && value is IList list && ElementType(ft) != null && IsPlainClass(ElementType(ft)))
                        foreach (object item in list) if (item != null) Wire(item, null, path);
                }
                else if (ft == typeof(string)) f.SetValue(target, "");
                else if (ElementType(ft) != null) f.SetValue(target, MakeList(ft, ElementType(ft), new List<object>()));
                else if (IsPlainClass(ft) && !path.Contains(ft))
                {
                    object plain = Activator.CreateInstance(ft, true);
                    f.SetValue(target, plain);
                    Func<Transform> place = null;
                    if (at != null) place = () => Child(at(), f.Name, typeof(Transform), path) as Transform;
                    Wire(plain, place, new HashSet<Type>(path) { ft });
                }
            }
        }

        static bool IsObjectType(Type t) { return t == typeof(GameObject) || t.IsSubclassOf(typeof(Component)); }

        /// <summary>An engine asset that is only a placeholder here: Texture, AudioClip, Font, Material, Shader, TextAsset.</summary>
        internal static bool IsBlankAsset(Type t)
        {
            return t.IsSubclassOf(typeof(Object)) && t.Assembly == typeof(Prefab).Assembly && !t.IsAbstract && !IsObjectType(t)
                && !t.IsSubclassOf(typeof(ScriptableObject)) && t != typeof(AssetBundle);
        }

        internal static Object Blank(Type t, string name)
        {
            var blank = (Object)Activator.CreateInstance(t, true);
            blank.name = name;
            return blank;
        }
        static bool CanAdd(Type t) { return t == typeof(GameObject) || !(t.IsAbstract || t == typeof(Behaviour) || t == typeof(MonoBehaviour)); }
        static bool IsPlainClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static object MakeList(Type listType, Type elem, List<object> items)
        {
            if (listType.IsArray)
            {
                Array a = Array.CreateInstance(elem, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(listType);
            foreach (object x in items) list.Add(x);
            return list;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not readonly, not [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            return AllFields(type).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized);
        }

        /// <summary>A type by full or simple name, from every loaded assembly (the game's is loaded at run time).</summary>
        internal static Type FindType(string name)
        {
            Type found;
            if (typeCache.TryGetValue(name, out found)) return found;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => typeof(Object).IsAssignableFrom(t)).ToList();
            found = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name);
            if (found != null) typeCache[name] = found;
            return found;
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}

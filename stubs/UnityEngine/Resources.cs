// Stand-in for UnityEngine.Resources and the engine's asset types (TextAsset, Font, Texture, RenderTexture,
// AudioClip, Material, Shader, Graphics). Resources.Load reads the folder of the setting UNITY_RESOURCES_PATH
// (default Assets/Resources under the working folder):
// - a ScriptableObject or plain type T: `<path>.json`, its public and [SerializeField] fields filled by Newtonsoft.Json,
//   then, as Unity's deserialization leaves them, no string, list, array or [Serializable] class field null;
// - TextAsset: `<path>.txt`, `.bytes`, `.json`, `.xml` or `.csv`;
// - GameObject or a component: `<path>.prefab` in the plain-text prefab format (Prefab.cs);
// - any other engine asset type (Font, Texture, AudioClip, Material, Shader): a blank one named after the path;
// - untyped Load(path): the type the file's extension gives (.ttf/.otf Font, .png/.jpg/.tga Texture, .wav/.mp3/.ogg
//   AudioClip, .mat Material, .shader Shader, .prefab GameObject, text files TextAsset).
// A missing file gives null. Assets stay loaded until UnloadUnusedAssets; after it, those the game still holds are
// returned again by Load, the others are read anew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, WeakReference> cache = new Dictionary<string, WeakReference>();
        static readonly List<object> held = new List<object>();

        static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv" };
        static readonly Dictionary<string, Type> byExtension = new Dictionary<string, Type>
        {
            { ".ttf", typeof(Font) }, { ".otf", typeof(Font) }, { ".png", typeof(Texture) }, { ".jpg", typeof(Texture) },
            { ".tga", typeof(Texture) }, { ".wav", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) },
            { ".mat", typeof(Material) }, { ".shader", typeof(Shader) }, { ".prefab", typeof(GameObject) },
        };

        /// <summary>The Resources folder: setting UNITY_RESOURCES_PATH, default Assets/Resources under the working folder.</summary>
        internal static string folder { get { return Path.GetFullPath(Settings.Get("UNITY_RESOURCES_PATH", "Assets/Resources")); } }

        public static T Load<T>(string path) { return (T)(object)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)) as Object; }

        public static object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            WeakReference w;
            object asset = cache.TryGetValue(key, out w) ? w.Target : null;
            if (asset != null) return asset;
            asset = Read(Path.Combine(folder, path), Path.GetFileName(path), type);
            if (asset == null) return null;
            cache[key] = new WeakReference(asset);
            held.Add(asset);
            return asset;
        }

        static object Read(string file, string name, Type type)
        {
            if (type == typeof(Object))
            {
                string ext = textExtensions.Concat(byExtension.Keys).FirstOrDefault(e => File.Exists(file + e));
                if (ext == null) return null;
                Type found;
                return Read(file, name, byExtension.TryGetValue(ext, out found) ? found : typeof(TextAsset));
            }
            if (type == typeof(TextAsset))
            {
                string ext = textExtensions.FirstOrDefault(e => File.Exists(file + e));
                return ext == null ? null : new TextAsset(File.ReadAllBytes(file + ext)) { name = name };
            }
            if (type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)))
            {
                if (!File.Exists(file + ".prefab")) return null;
                GameObject go = Prefab.Build(File.ReadAllText(file + ".prefab"), false).FirstOrDefault() as GameObject;
                return go == null || type == typeof(GameObject) ? (object)go : go.GetComponent(type);
            }
            if (Prefab.IsBlankAsset(type)) return Prefab.Blank(type, name);
            if (!File.Exists(file + ".json")) return null;
            object data = type.IsSubclassOf(typeof(ScriptableObject)) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), data, UnityFields.Settings);
            Prefab.FillDefaults(data);
            if (data is Object o) o.name = name;
            return data;
        }

        /// <summary>Lets go of the assets the game no longer holds; done at the next frame.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            held.Clear();
            return AsyncOperation.Start(new AsyncOperation());
        }

        internal static void Reset() { cache.Clear(); held.Clear(); }
    }

    /// <summary>Newtonsoft.Json contract for Unity's serialization: an object's public and [SerializeField] fields.</summary>
    sealed class UnityFields : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new UnityFields() };

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (objectType.Assembly == typeof(object).Assembly || typeof(IEnumerable).IsAssignableFrom(objectType))
                return base.GetSerializableMembers(objectType);
            return Prefab.SerializedFields(objectType).Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }

        /// <summary>As Unity's deserializer, a class with no parameterless constructor is made without running one.</summary>
        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract c = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                c.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
            return c;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return WWW.Decode(data); } }
    }

    public class Font : Object { }
    public class AudioClip : Object { }
    /// <summary>A blank texture is 1 x 1 unless its prefab-format line sets m_Width and m_Height.</summary>
    public class Texture : Object
    {
        [SerializeField] int m_Width = 1, m_Height = 1;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }
    public class RenderTexture : Texture { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        /// <summary>Nothing is drawn here, so every shader runs.</summary>
        public bool isSupported { get { return true; } }

        /// <summary>No shader exists here: each name gives one blank shader.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public static class Graphics
    {
        /// <summary>Drawing: nothing is drawn here.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

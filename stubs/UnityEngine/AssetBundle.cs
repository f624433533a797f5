// Stand-in for UnityEngine.AssetBundle: a bundle file is a text in the plain prefab format of Prefab.cs; each
// top-level object of it is an asset, named by its line. LoadAsset builds it once (a template outside the scene, for
// Instantiate) and gives it again on later calls, until Unload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly string text;
        List<Object> assets;

        AssetBundle(string text) { this.text = text; }

        /// <summary>Null when the file does not exist, as in Unity.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle(File.ReadAllText(path)) { name = Path.GetFileName(path) };
        }

        public static AssetBundle LoadFromMemory(byte[] binary) { return new AssetBundle(WWW.Decode(binary)); }

        List<Object> Assets { get { return assets ?? (assets = Prefab.Build(text, false)); } }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        /// <summary>The asset of that name, or for a component type that component of the object of that name.</summary>
        public Object LoadAsset(string name, Type type)
        {
            Object asset = Assets.FirstOrDefault(a => a.name == name);
            if (asset is GameObject go && type.IsSubclassOf(typeof(Component))) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            request.work = () => { request.asset = LoadAsset(name, type); return true; };
            return AsyncOperation.Start(request);
        }

        /// <summary>Unload(true) also destroys the assets loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && assets != null) foreach (Object a in assets) Engine.DestroyNow(a);
            assets = null;
            Engine.DestroyNow(this);
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}

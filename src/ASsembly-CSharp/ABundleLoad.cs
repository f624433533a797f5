/*
 * Loads a named prefab from an asset bundle and hands a fresh instance of it to a callback.
 * LoadABundleByName fetches the bundle through WWW from Paths.loadPath. LoadABundleByNameNP reads
 * it from the file under ProjFileManager's pdPath after waiting one frame. Both end in Create,
 * which takes the prefab out, unloads the bundle and instantiates the prefab; on any failure a
 * warning is logged and the callback is not called.
 */
using System;
using System.Collections;
using UnityEngine;

// Loads a prefab from an asset bundle file and instantiates it: "<name>.unity3d" from StreamingAssets,
// versioned "<name>__<ver>.unity3d" (NP) from the persistent Data folder that ProjFileManager fills.
public class ABundleLoad : MonoSingleton<ABundleLoad>
{
    public void LoadABundleByName(string fName, string oName, Action<GameObject> fl)
    {
        StartCoroutine(LoadFromWWW(Paths.loadPath + fName, oName, fl));
    }

    public void LoadABundleByNameNP(string fName, string oName, Action<GameObject> fl)
    {
        StartCoroutine(LoadFromFile(ProjFileManager.Instance.pdPath + "/" + fName, oName, fl));
    }

    IEnumerator LoadFromWWW(string path, string oName, Action<GameObject> fl)
    {
        WWW www = new WWW(path);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("[Error] not find assetbundle, url = " + path);
            yield break;
        }
        Create(www.assetBundle, path, oName, fl);
    }

    IEnumerator LoadFromFile(string path, string oName, Action<GameObject> fl)
    {
        yield return null;
        Create(AssetBundle.LoadFromFile(path), path, oName, fl);
    }

    void Create(AssetBundle ab, string path, string oName, Action<GameObject> fl)
    {
        if (ab == null)
        {
            Debug.LogWarning("[Error] not find assetbundle, url = " + path);
            return;
        }
        GameObject prefab = ab.LoadAsset<GameObject>(oName);
        // Unload(false) frees the bundle but keeps assets already loaded from it, so the prefab is
        // still usable by Instantiate below.
        ab.Unload(false);
        if (prefab == null)
        {
            Debug.LogWarning("[Error] no asset " + oName + " in " + path);
            return;
        }
        GameObject go = Instantiate(prefab);
        if (fl != null)
        {
            fl(go);
        }
    }
}

/*
 * Caches Unity assets of type T, read from asset bundles, under an integer group and then a
 * resource name, for a subclass U found in the scene. Every public load overload starts one
 * coroutine. It waits until no other batch is loading. Then, for each name not yet cached, it
 * opens a bundle either from a local file or through WWW, loads the asset named like the bundle,
 * stores it, and unloads the bundle. Callbacks and onStart/onEnd fire around each batch. The
 * UnLoad methods drop cache entries, then ask Unity to free unused assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceMgr<T,U> : MonoBehaviour where T : UnityEngine.Object where U : ResourceMgr<T, U>
{
	protected static U instance;
	/// <summary>
	/// Group, then name, then asset; if a name is added twice to one group, the first asset stays.
	/// </summary>
	private Dictionary<int, Dictionary<string, T>> resData=new Dictionary<int, Dictionary<string, T>>();

	public static U Instance{
		get{
			if(instance==null){
				// Found in the scene on first access; stays null if no U exists, and the search
				// repeats on each access until one does.
				instance = GameObject.FindObjectOfType<U>();
			}
			return instance;
		}
	}
	
	public Action onStart;
	public Action onEnd;
	
	string uncompressedURL;
	string compressedURL;
	bool loading = false;
	string url;

	public void SetUncompressedURL(string url){
		uncompressedURL = url;
	}
	public void SetCompressedURL(string url){
		compressedURL = url;
	}
	
	//不压缩的
	public void LoadUncompressed(string resName,int resGroup,Action callback=null){
		StartCoroutine(LoadResource(new List<string>(){resName},resGroup,true,callback));
	}
	//不压缩的 回调函数返回值
	public void LoadUncompressed(string resName,int resGroup,Action<T> callback){
		StartCoroutine(LoadResource(new List<string>(){resName},resGroup,true,null,callback));
	}
	//不压缩的
	public void LoadUncompressed(List<string> resNames,int resGroup,Action callback=null){
		StartCoroutine(LoadResource(resNames,resGroup,true,callback));
	}
	//不压缩的 回调函数返回值
	public void LoadUncompressed(List<string> resNames,int resGroup,Action<List<T>> callback){
		StartCoroutine(LoadResource(resNames,resGroup,true,null,null,callback));
	}

	//整资源包的
	public void LoadCompressed(string resName,int resGroup,Action callback){
		StartCoroutine(LoadResource(new List<string>(){resName},resGroup,false,callback));
	}
	//整资源包的 回调函数返回值
	public void LoadCompressed(string resName,int resGroup,Action<T> callback){
		StartCoroutine(LoadResource(new List<string>(){resName},resGroup,false,null,callback));
	}
	//整资源包的
	public void LoadCompressed(List<string> resNames,int resGroup,Action callback){
		StartCoroutine(LoadResource(resNames,resGroup,false,callback));
	}
	//整资源包的 回调函数返回值
	public void LoadCompressed(List<string> resNames,int resGroup,Action<List<T>> callback){
		StartCoroutine(LoadResource(resNames,resGroup,false,null,null,callback));
	}
	
	IEnumerator LoadResource(List<string> resNames,int resGroup,bool uncompressed,Action callback1,Action<T> callback2=null,Action<List<T>> callback3=null){
		// The loading flag queues batches: a later coroutine waits a frame at a time until the
		// running batch clears the flag, so onStart and onEnd pair up per batch.
		while(loading)
			yield return 1;
		loading = true;
		if(onStart!=null)
			onStart();
		ProjFileManager pMgr = ProjFileManager.Instance;
		for(int i=0,len=resNames.Count;i<len;i++){
			string resName = resNames[i];
			if(!string.IsNullOrEmpty(resName) && !Has(resName,resGroup)){
				AssetBundle ab = null;
				if(uncompressed){
					// The file record from ProjFileManager is part of the file name; for example
					// uncompressedURL "a/", resName "hero" and record "3" give
					// "a/hero__3.unity3d".
					url = string.Format("{0}{1}__{2}.unity3d",uncompressedURL,resName,pMgr.GetFileRecord(resName));
					ab = AssetBundle.LoadFromFile(url);
					if(ab==null){
						Debug.LogWarning("[Error] not find assetbundle, resName = "+resName + ", url = "+url);
						continue;
					}
				}
				else{
					url = string.Format("{0}{1}.unity3d",compressedURL,resName);
					WWW www = new WWW(url);
					yield return www;
					if(!string.IsNullOrEmpty(www.error)){
						Debug.LogWarning("[Error] not find assetbundle, resName = "+resName + ", url = "+url);
						continue;
					}
					else{
						ab = www.assetBundle;
					}
				}
				// A WWW request can finish without error yet yield no bundle, so both paths meet
				// this check.
				if(ab==null){
					yield return 1;
					Debug.LogWarning("[Error] not find assetbundle, resName = "+resName + ", url = "+url);
					continue;
				}
				// The asset inside each bundle must carry the same name as the bundle and be of
				// type T.
				AssetBundleRequest rq = ab.LoadAssetAsync(resName,typeof(T));
				yield return rq;
				if(rq.asset==null){
					yield return 1;
					Debug.LogWarning("[Error] rq not asset in, resName = "+resName + ", url = "+url);
				}
				T res = rq.asset as T;
				if(res!=null){
					if(!resData.ContainsKey(resGroup)){
						resData.Add(resGroup,new Dictionary<string, T>());
					}
					if(!resData[resGroup].ContainsKey(resName)){
						resData[resGroup].Add(resName,res);
					}
				}
				else{
					Debug.LogWarning("[Error] is not a "+typeof(T).ToString()+" asset, resName = "+resName + ", url + "+url);
				}
				// False keeps the loaded asset alive while the bundle itself is released.
				ab.Unload(false);
			}
		}
		yield return 1;
		if(callback1!=null)
			callback1();
		// Get2 hands the callback null when the first name failed to load.
		if(callback2!=null && resNames[0]!=null)
			callback2(Get2(resNames[0],resGroup));
		if(callback3!=null){
			List<T> l = new List<T>();
			for(int i=0,len=resNames.Count;i<len;i++){
				// The list keeps the order and length of resNames, with null for each name that
				// failed.
				l.Add(Get2(resNames[i],resGroup));
			}
			callback3(l);
		}
		if(onEnd!=null)
			onEnd();
		loading = false;
	}
	
	public bool Has(string resName,int resGroup){
		return resData.ContainsKey(resGroup)?resData[resGroup].ContainsKey(resName):false;
	}
	
	/// <summary>
	/// Throws when the group or name is missing; Get2 returns null instead.
	/// </summary>
	public T Get(string resName,int resGroup){
		return resData[resGroup][resName];
	}
	
	public T Get2(string resName,int resGroup){
		return Has(resName,resGroup)?resData[resGroup][resName]:null;
	}
	
	public void UnLoad(string resName,int resGroup){
		UnLoad(new List<string>(){resName},resGroup);
	}
	
	public void UnLoad(List<string> resNames,int resGroup){
		if(!resData.ContainsKey(resGroup)){
			return;
		}
		Dictionary<string,T> group = resData[resGroup];
		for(int i=0,len=resNames.Count;i<len;i++){
			string resName = resNames[i];
			if(group.ContainsKey(resName)){
				group.Remove(resName);
			}
		}
		// Removing entries only drops this cache's references; UnloadUnusedAssets then frees
		// assets nothing else still uses.
		Resources.UnloadUnusedAssets();
	}
	
	public void UnLoad(int resGroup){
		if(resData.ContainsKey(resGroup)){
			resData[resGroup].Clear();
			resData.Remove(resGroup);
			Resources.UnloadUnusedAssets();
		}
	}
	
	public void UnLoadAll(){
		foreach(var group in resData){
			group.Value.Clear();
		}
		resData.Clear();
		Resources.UnloadUnusedAssets();
	}
	
	void OnDestroy(){
		// Clearing the static lets the next Instance access search the scene again.
		instance = null;
		UnLoadAll();
	}
}

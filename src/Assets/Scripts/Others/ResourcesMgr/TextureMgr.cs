/*
 * Texture loader that sets its base paths and shows a loading mask while loads run.
 */
using UnityEngine;

public class TextureMgr : ResourceMgr<Texture,TextureMgr> {
	void Start(){
		SetUncompressedURL(ProjFileManager.Instance.pdPath+"/");
		SetCompressedURL(Paths.loadPath);
		onStart = ()=>{GameUIControl.Instance.ShowLoadMask(true);};
		onEnd = ()=>{GameUIControl.Instance.ShowLoadMask(false);};
	}
}

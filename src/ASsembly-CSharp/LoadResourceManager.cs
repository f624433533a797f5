/*
 * Wraps the ABundleLoad component on the same object and builds each bundle file name from an
 * asset name or enum value. Two schemes are used: plain "<name>.unity3d" through
 * LoadABundleByName, and versioned "<name>__<record>.unity3d" through LoadABundleByNameNP, where
 * the record comes from ProjFileManager.GetFileRecord. The singleton is set in Awake, but abLoad
 * and mapMar are fetched in Start, so loads must be requested after Start has run.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ABundleLoad))]
public class LoadResourceManager : MonoBehaviour
{

	private static LoadResourceManager _instance;

	private ABundleLoad abLoad;
	private MapManager mapMar;

	public static LoadResourceManager Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake ()
	{
		_instance = this;
	}

	void OnDestroy ()
	{
		_instance = null;
	}

	void Start ()
	{
		abLoad = GetComponent<ABundleLoad> ();
		mapMar = GetComponent<MapManager> ();
	}

	public void LoadObject (string fName, string oName, System.Action fl)
	{
		abLoad.LoadABundleByName (fName, oName, (go) => {
			fl ();
		});
	}

	public void LoadObject (string fName, string oName, System.Action<GameObject> fl)
	{
		abLoad.LoadABundleByName (fName, oName, (go) => {
			fl (go);
		});
	}

	public void LoadObjectNP (string oName, System.Action<GameObject> fl)
	{
		string rc = ProjFileManager.Instance.GetFileRecord (oName);
		// For example, oName "Panel_Main" with record "3" gives the file "Panel_Main__3.unity3d",
		// while the object name stays "Panel_Main".
		abLoad.LoadABundleByNameNP (oName + "__" + rc + ".unity3d", oName, (go) => {
			fl (go);
		});
	}

	public void LoadGameUIType (GameUIType type, System.Action<GameObject> fl)
	{
		string name = type.ToString ();
		string rc = ProjFileManager.Instance.GetFileRecord (name);
		abLoad.LoadABundleByNameNP (name + "__" + rc + ".unity3d", name, (go) => {
			fl (go);
		});
	}

	public void LoadPlayer (PlayerType type, System.Action fl)
	{
		// Player bundles use the plain scheme: "Role_" plus the enum name. The loaded object is
		// not passed to the callback.
		string name = "Role_" + type;
		abLoad.LoadABundleByName (name + ".unity3d", name, (go) => {
			fl ();
		});
	}

	public void LoadNPC (NPCType type, System.Action<GameObject> fl)
	{
		string name = "NPC_" + type;
		string rc = ProjFileManager.Instance.GetFileRecord (name);
		abLoad.LoadABundleByNameNP (name + "__" + rc + ".unity3d", name, (go) => {
			fl (go);
		});
	}

	public void LoadMutObj (string moName, System.Action<GameObject> fl)
	{
		moName = "MO_" + moName;
		abLoad.LoadABundleByName (moName + ".unity3d", moName, (go) => {
			fl (go);
		});
	}

	public void LoadFightScene (FightSceneType type, System.Action fl)
	{
		string fsName = "FightScenes";
		string rc = ProjFileManager.Instance.GetFileRecord (fsName);
		abLoad.LoadABundleByNameNP (fsName + "__" + rc + ".unity3d", fsName, (go) => {
			// The shared FightScenes bundle is loaded first; only then is the variable reused for
			// the background name, so both loads use the versioned scheme.
			fsName = "FightBG_" + type;
			rc = ProjFileManager.Instance.GetFileRecord (fsName);
			abLoad.LoadABundleByNameNP (fsName + "__" + rc + ".unity3d", fsName, (bg) => {
				FightScenes fs = go.GetComponent<FightScenes> ();
				// The background is parented under FightScenes at its local origin, and its
				// batholith texture is handed to FightScenes before the caller is notified.
				bg.transform.parent = fs.transform;
				bg.transform.localPosition = Vector3.zero;
				fs.SetBatholithTexture (bg.GetComponent<FightBG> ().batholithTex);
				fl ();
			});
		});
	}

	public void LoadMapByAName (MapAreaType type, System.Action fl)
	{
		var name = type.ToString ();
		var nameE = name + "_Event";
		// For example, area type name X loads "X.unity3d" and "X_Event.unity3d" as the display and
		// event tile maps.
		StartCoroutine (LoadMap (name + ".unity3d", name, nameE + ".unity3d", nameE, fl));
	}

	public void LoadMutAnim (MutAnimType type, System.Action<GameObject> fl)
	{
		string name = "MA_" + type;
		abLoad.LoadABundleByName (name + ".unity3d", name, (go) => {
				fl (go);
		});
	}

	private IEnumerator LoadMap (string fName, string oName, string fNameE, string oNameE, System.Action fl)
	{
		// Doors are cleared and the current map destroyed before the new map is requested.
		DoorManager.Instance.Clear ();

		mapMar.currMap.DestroyMap ();

		bool loadCM = false;
		bool loadEM = false;
		// Both loads start at once, and each callback sets its flag; the loop below resumes only
		// when both are set.
		abLoad.LoadABundleByName (fName, oName, (go) => {
			mapMar.currMap.showMap = go.GetComponent<tk2dTileMap> ();
			// The maps and their render data are kept across scene loads, since this runs in the
			// Loading scene before the target scene activates.
			Object.DontDestroyOnLoad (go);
			Object.DontDestroyOnLoad (mapMar.currMap.showMap.renderData);
			loadCM = true;
		});
		abLoad.LoadABundleByName (fNameE, oNameE, (go) => {
			mapMar.currMap.eventMap = go.GetComponent<tk2dTileMap> ();
			Object.DontDestroyOnLoad (go);
			Object.DontDestroyOnLoad (mapMar.currMap.eventMap.renderData);
			loadEM = true;
		});
			
		while (!loadCM || !loadEM) {
			yield return null;
		}

		System.GC.Collect ();
		// The callback is optional here, unlike in the other load methods.
		if (fl != null)
			fl ();
	}
}

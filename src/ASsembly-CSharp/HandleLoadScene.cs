/*
 * Runs in the Loading scene. It reads the transition code that LoadSceneManager derived from the
 * source and target scene names, clears the UI, and starts a chain of asynchronous loads chosen by
 * that code. For every transition into Play (codes 2, 3, 4, 33), the map, UI panels, area objects,
 * NPCs and player load in nested callbacks, so each step waits for the previous one. Every branch
 * ends in ToLoadScene, which loads the target scene but holds back activation until saved player
 * state is applied and the loading bar completes. The public static flags are reset only at that
 * final step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;


public class HandleLoadScene : MonoBehaviour
{
	/// <summary>
	/// 用于获取资源(Bundle)的管理器
	/// </summary>
	private LoadResourceManager loadResMar;

	/// <summary>
	/// 游戏UI管理器
	/// </summary>
	private GameUIControl uiControl;

	/// <summary>
	/// 场景变化值
	/// </summary>
	private int SChange;

	/// <summary>
	/// 是否是从已存档点加载
	/// </summary>
	public static bool bLoadSave = false;

	/// <summary>
	/// 是否正在加载
	/// </summary>
	public static bool bLoading;

	private static System.Action<bool> bch;

	void Start ()
	{
		// Set before any load starts and cleared only at the end of WaitLoadSceneFinish, so it
		// stays true for the whole transition.
		bLoading = true;
		loadResMar = LoadResourceManager.Instance;
		// LoadSceneManager maps scene pairs to this code: for example, CreateRole to Play gives 2,
		// Start to Play gives 4, and LanSys to Play gives 33.
		SChange = LoadSceneManager.Instance.currSChange;
		uiControl = GameUIControl.Instance;
		uiControl.DeleteAll ();
		// Panels stay hidden until WaitLoadSceneFinish calls ShowPanels(true) just before
		// activation.
		uiControl.ShowPanels (false);
		uiControl.PlayLoading (0.1f);
		BeginLoad ();
	}

	private void BeginLoad ()
	{
		if (SChange == 3 || SChange == 2 || SChange == 4 || SChange == 33) {
			GameData cData = DataManager.I.currData;
			loadResMar.LoadMapByAName (cData.mapType, () => {
				uiControl.PlayLoading (0.2f);
				uiControl.LoadUINoMaskNP (GameUIType.Panel_Money, (go) => {});
				uiControl.LoadUINoMaskNP (GameUIType.Panel_Main, (go) => {});
				// The tutorial panel loads only for code 2, the entry from CreateRole.
				if (SChange == 2)
					uiControl.LoadUINoMaskNP (GameUIType.pnl_opreation_tutorial, (go) => {});
				uiControl.LoadUINoMaskNP (GameUIType.Panel_DoorPlateTips, (go) => {
					go.GetComponent<Panel_DoorPlateShow> ().root.SetActive (false);
				});
				uiControl.LoadUINoMaskNP (GameUIType.Panel_GetAwards, (go) => {
					GetAwardsManager.Instance.pg = go.GetComponent<Panel_GetAwards> ();
				});
				uiControl.LoadUINoMaskNP (GameUIType.pnl_confirmation, (go) => {});
				// Only this panel's callback continues the chain; the panels requested above it
				// are not waited on.
				uiControl.LoadUINoMaskNP (GameUIType.pnl_dialog, (go) => {
					uiControl.PlayLoading (0.4f);
					uiControl.LoadUINoMaskNP (GameUIType.Panel_Control, (go1) => {
						uiControl.PlayLoading (0.6f);
						TransferManager.Instance.SetArea (cData.mapType, cData.areaType);

						// The save flag is copied into the managers before their loads, because
						// bLoadSave is reset once the scene activates.
						MapManager.Instance.mutLoadSave = bLoadSave;
						// The callback is empty, so NPC loading below starts without waiting for
						// these objects.
						MapManager.Instance.LoadAreaMutObj (cData.mapType, cData.areaType, () => {
						});

						RoleManager.Instance.npcLoadSave = bLoadSave;
						RoleManager.Instance.LoadAreaNPC (cData.mapType, cData.areaType, () => {
							PlayerControl cPC = PlayerControl.Instance;
							if (cPC != null) {
								// Any player left from the previous scene is destroyed before
								// LoadPlayer creates the new one.
								Destroy (cPC.gameObject);
							}

							loadResMar.LoadPlayer (cData.mType, () => {
								uiControl.PlayLoading (0.9f);
								// The henchman is restored only when loading a save that holds
								// henchman data; in that case the scene load waits for
								// GetNpcInArea's callback.
								if (bLoadSave && cData.henchmanData != null) {
									HenchmanLoadData cHLD = cData.henchmanData;
									RoleManager.Instance.GetNpcInArea (cHLD.key, cHLD.mapArea, cHLD.gameArea, (npc) => {
										PlayerControl.Instance.SetHenchman (npc);
										ToLoadScene ();
									});
								} else {
									ToLoadScene ();
								}
							});
						});
					});
				});
			});
		} else if (SChange == 0) {
			//Start Scene
			System.Action<Texture> bch = (tex) => {
				uiControl.LoadUI (GameUIType.Panel_Start, (g1) => {
					uiControl.PlayLoading (0.8f);
					ToLoadScene ();
				});
			};
			ResourceMgr<Texture,TextureMgr>.Instance.LoadCompressed (Panel_Start.bgName, 222, bch);
		} else if (SChange == 1) {
			//Create Scene
			uiControl.LoadUI (GameUIType.Panel_NoviceGuide, (go2) => {
				uiControl.PlayLoading (0.8f);
				ToLoadScene ();
			});
		} else if (SChange == 22) {
			//Play To LanSys
			MapAreaType cMat = TransferManager.Instance.currMapArea;
			GameAreaType cGat = TransferManager.Instance.currGameArea;
			// Code 22 (Play to LanSys) uses TransferManager's current area to tear down NPCs, area
			// objects, the map and the player before loading the LAN panels.
			RoleManager.Instance.DestroyAreaNPC (cMat, cGat);
			MapManager.Instance.DestroyAreaMutObj (cMat, cGat);
			MapManager.Instance.currMap.DestroyMap();
			Destroy (PlayerControl.Instance.gameObject);
			uiControl.DeleteAll ();
			uiControl.LoadUINoMaskNP (GameUIType.pnl_confirmation, (ui) => {
				uiControl.LoadUINP (GameUIType.Panel_Lan, (ui2) => {
					uiControl.PlayLoading (0.5f);
					ToLoadScene ();
				});
			});
		} else {
			uiControl.PlayLoading (0.5f);
			ToLoadScene ();
		}
	}

	/// <summary>
	/// 加载下一场景
	/// </summary>
	private void ToLoadScene ()
	{
		StartCoroutine (WaitLoadSceneFinish (SceneManager.LoadSceneAsync (LoadSceneManager.Instance.toScene)));
	}

	/// <summary>
	/// 执行场景加载等待
	/// </summary>
	private IEnumerator WaitLoadSceneFinish (AsyncOperation aso)
	{
		// With activation held, Unity's async progress stops at 0.9, so this loop waits for that
		// value rather than for 1.
		aso.allowSceneActivation = false;
		while (aso.progress < 0.9f) {
			yield return null;
		}
		GameData cData = DataManager.I.currData;
		PlayerControl playerCtrl = PlayerControl.Instance;

		// Code 2 applies only the saved position and area restriction; codes 3, 4 and 33 restore
		// full player state, but only when loading a save.
		if (SChange == 2) {
			playerCtrl.SetRolePoint (cData.x, cData.y);
			MapManager.Instance.areaRestrict = cData.areaRestrict;
		} else if (SChange == 4 || SChange == 3 || SChange == 33) {
			if (bLoadSave) {
				TransferManager.Instance.CheckPlayerPermission ();
				playerCtrl.SetRolePoint (cData.x, cData.y);
				playerCtrl.SetDirection (cData.direction);
				playerCtrl.ChangeMoveLayer (cData.inLayer);
				playerCtrl.ChangeStateAndIdle (cData.playState);
				playerCtrl.bRun = cData.isInRun;
				playerCtrl.bSwim = cData.isInWater;
				HandleToPlay ();
				MapManager.Instance.areaRestrict = cData.areaRestrict;
				cData.CheckLightMask ((int)TransferManager.Instance.currGameArea);
				HandleOther ();
			}
		} else if (SChange == 1) {
			// Code 1 (Start to CreateRole) resets data, and HandleToPlay then does nothing because
			// the target is not "Play".
			DataManager.I.SetDefaultData ();
			HandleToPlay ();
		}

		uiControl.PlayLoading (1f);
		// Waits for the loading bar animation to reach the 1 set above.
		while (uiControl.IsLdPlaying) {
			yield return null;
		}
		// The henchman was attached in BeginLoad, so its saved point and direction can be applied
		// only here.
		if (playerCtrl != null && playerCtrl.henchman != null) {
			HenchmanLoadData cHi = cData.henchmanData;
			playerCtrl.henchman.SetRolePoint (cHi.x, cHi.y);
			playerCtrl.henchman.SetDirection (cHi.dir);
		}

		RoleManager.Instance.CheckRolesEvent ();

		System.GC.Collect ();
		yield return new WaitForSeconds (0.1f);
		uiControl.ShowPanels (true);
		uiControl.ShowLoading (false);
		// Activation comes last, after panels are shown, and both static flags are then cleared
		// for the next transition.
		aso.allowSceneActivation = true;
		bLoadSave = false;
		bLoading = false;
	}

	/// <summary>
	/// 额外处理
	/// </summary>
	void HandleOther ()
	{
		GameData cData = DataManager.I.currData;
		if (cData.listRTC.Count > 0) {
			for (int i = 0; i < cData.listRTC.Count; i++) {
				// Each saved entry in listRTC is passed to the RoleBfx component on MapManager.
				MapManager.Instance.GetComponent<RoleBfx> ().RoleFX (cData.listRTC [i]);
			}
		}

		//重置FruitLand数据
		if (TransferManager.Instance.currGameArea == GameAreaType.WI_F1_A2) {
			// The callback hides the tip whether or not networkError is set.
			System.Action<bool> cb = (networkError) => {
				GameUIControl.Instance.ShowTips (false, string.Empty);
			};
			GameUIControl.Instance.ShowTips (true, Localization.Get ("k246"));
			FruitLandMgr.OnUpdateObjOnly (false, cb);
		} else {
			FruitLandMgr.Instance.Release ();
		}
	}

	/// <summary>
	/// 场景切换，处理time/space数据
	/// </summary>
	private void HandleToPlay ()
	{
		if (LoadSceneManager.Instance.toScene == "Play") {
			TimeSpaceMgr.Instance.TryTriggerLoadEvent ();
		}
	}
}

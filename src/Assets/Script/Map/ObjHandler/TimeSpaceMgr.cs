/*
 * Runs a layered challenge area. The current layer, clear state and revive count live in
 * DataManager.I.currData.tsLayerData. Up to three TSSceneObj children are placed at positions from
 * dataMgr, and the player is moved between entrance, layers and exit with FastTravel followed by a
 * save. Layers that are multiples of 5 hold a chest and the others hold battles. Init must run
 * first because every method reads dataMgr. The prefab field is set only when the asset bundle
 * finishes loading in TryTriggerLoadEvent, EnterLayer or EnterGodRoom, and scene objects cannot be
 * created before that. Children are named by their position's ToString so transform.Find can
 * locate them again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TimeSpaceMgr : MonoBehaviour
{
    public const string PrefabName = "tssceneobj";
    public const string BoxName = "Collect";
    /// <summary>
    /// Revive count restored on exit, on finishing the top layer and on the first visit.
    /// </summary>
    public const int MaxReviveTimes = 3;
    /// <summary>
    /// Value written to lockState when a battle is won or a chest is opened.
    /// </summary>
    public const int Clean = 1;
    /// <summary>
    /// Moving up while on this layer ends the run instead of adding a layer.
    /// </summary>
    public const int MaxLayer = 30;
    /// <summary>
    /// Diamonds charged per revive; a revive is offered only if GetDiamond is at least this.
    /// </summary>
    public const int DiamondPay = 20;
    public const int event_dialog_10128 = 40284;

    /// <summary>
    /// Set by Init and cleared in OnDestroy.
    /// </summary>
    public static TimeSpaceMgr Instance { get; private set; }

    private TimeSpaceDataMgr dataMgr;
    private GameObject prefab;

    public void Init()
    {
        Instance = this;
        // dataMgr loads only once, so a repeated Init just refreshes Instance.
        if (dataMgr == null)
        {
            dataMgr = Resources.Load<TimeSpaceDataMgr>("TimeSpaceDataMgr");
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    private TimeSpaceBattleData GetTSBattleData(int layer)
    {
        // Chest layers and layers of zero or less return null.
        if (IsBattleLayer(layer))
        {
            return dataMgr.GetBattle(layer);
        }
        return null;
    }

    private bool GetTSAwardData(int layer, out List<int> ids, out List<int> amounts)
    {
        // Both lists start empty so callers get non-null lists on every false return.
        ids = new List<int>();
        amounts = new List<int>();
        // Every non-battle layer is looked up as an award layer, including zero and negative
        // values.
        if (!IsBattleLayer(layer))
        {
            var data = dataMgr.GetAward(layer);
            if (data != null)
            {
                return data.GetAwardInfo(out ids, out amounts);
            }
        }
        return false;
    }

    private bool IsBattleLayer(int layer)
    {
        // For example, 1–4 and 6–9 are battles and 5, 10 … 30 are chests; 0 is neither a battle
        // nor inside the area.
        return layer > 0 && layer % 5 != 0;
    }

    private void UpdateSceneObjs()
    {
        // Keeps the layer panel's display in step with inLayer before the objects are rebuilt.
        if (UISingleton<UITimeSpaceLayer>.Instance != null)
        {
            UISingleton<UITimeSpaceLayer>.Instance.UpdatePanel(DataManager.I.currData.tsLayerData.inLayer);
        }

        if (DataManager.I.currData.tsLayerData.IsCleaned())
        {
            // A cleared layer shows no objects, so the three slots are removed.
            for (int i = 0; i < 3; i++)
            {
                Transform t = transform.Find(dataMgr.GetPos(i).ToString());
                if (t != null)
                {
                    Destroy(t.gameObject);
                }
            }
        }
        else
        {
            var data = GetTSBattleData(DataManager.I.currData.tsLayerData.inLayer);
            if (data != null)
            {
                // Called before the loop reads aiIDAfter, which needs an entry for each of the
                // three slots.
                data.FirstRandomAI();
            }

            for (int i = 0; i < 3; i++)
            {
                Transform t = transform.Find(dataMgr.GetPos(i).ToString());
                string img = string.Empty;
                if (IsBattleLayer(DataManager.I.currData.tsLayerData.inLayer))
                {
                    int aiID = GetTSBattleData(DataManager.I.currData.tsLayerData.inLayer).aiIDAfter[i];
                    int id = PokemonMgr.Instance.GetPokemonAISettings(aiID).pokemonId;
                    img = PokemonMgr.Instance.GetPokemonDataInDB(id).image;
                }
                else
                {
                    img = BoxName;
                }
                // An existing child is reused; a new one is created from prefab only when the slot
                // is empty.
                if (t == null)
                {
                    GameObject go = NGUITools.AddChild(gameObject, prefab);
                    go.name = dataMgr.GetPos(i).ToString();
                    t = go.transform;
                }
                t.position = MapManager.Instance.currMap.showMap.GetTilePosition((int)dataMgr.GetPos(i).x, (int)dataMgr.GetPos(i).y, 9);
                t.GetComponent<TSSceneObj>().UpdatePanel(img);
            }
        }
    }

    private void FadeInOutAndUpdateSceneObjs()
    {
        GameUIControl.Instance.NotAllowControl();
        // UpdateSceneObjs goes to FastTravel as its second callback and the save as its third.
        // Control returns only after the save calls saveEnd.
        MapManager.Instance.FastTravel(dataMgr.GetExit(), UpdateSceneObjs, () => {
            Action saveEnd = () => {
                GameUIControl.Instance.ShowTips(false, string.Empty);
                GameUIControl.Instance.AllowControl();
            };
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
            DataManager.I.TrySaveGameData(saveEnd);
        });
    }

    private void FadeInOutAndUpdateSceneObjs2()
    {
        GameUIControl.Instance.NotAllowControl();
        // Same travel-and-save sequence as FadeInOutAndUpdateSceneObjs, but to the fight club with
        // no object refresh.
        MapManager.Instance.FastTravel(dataMgr.GetFightClub(), null, () => {
            Action saveEnd = () => {
                GameUIControl.Instance.ShowTips(false, string.Empty);
                GameUIControl.Instance.AllowControl();
            };
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
            DataManager.I.TrySaveGameData(saveEnd);
        });
    }

    private void FadeInOutAndUpdateSceneObjs3()
    {
        GameUIControl.Instance.NotAllowControl();
        MapManager.Instance.FastTravel(dataMgr.GetFightClub2(), null, () => {
            Action saveEnd = () => {
                GameUIControl.Instance.ShowTips(false, string.Empty);
                GameUIControl.Instance.AllowControl();
            };
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
            DataManager.I.TrySaveGameData(saveEnd);
        });
    }

    public bool IsInTS()
    {
        // Layer 0 means the player is outside the layers.
        return DataManager.I.currData.tsLayerData.inLayer > 0;
    }

    public bool TryTriggerLoadEvent()
    {
        // Acts only in this area. It returns true as soon as loading starts, before any of the
        // callbacks run.
        if (TransferManager.Instance.currGameArea == GameAreaType.MA_T1_H8_L1)
        {
            // On the first visit the data is created with layer 1 unlocked and full revives.
            if (DataManager.I.currData.tsLayerData == null)
            {
                DataManager.I.currData.tsLayerData = new TSLayerData();
                DataManager.I.currData.tsLayerData.maxLayer = 1;
                DataManager.I.currData.tsLayerData.reviveTimes = MaxReviveTimes;
            }

            // Final step of the chain. The loaded prefab is parented under this object, so Release
            // later destroys it along with the scene objects.
            Action<GameObject> loadPrefabEnd = (GameObject obj) =>
            {
                obj.transform.parent = transform;
                prefab = obj;
                UnifiedChange.ResetShader(prefab.transform);
                GameUIControl.Instance.AllowControl();
                // Outside the layers only slot 1 is shown, with the image of monster 10128.
                if (DataManager.I.currData.tsLayerData.inLayer <= 0)
                {
                    if (UISingleton<UITimeSpaceLayer>.Instance != null)
                    {
                        UISingleton<UITimeSpaceLayer>.Instance.SetActive(false);
                    }

                    string name = dataMgr.GetPos(1).ToString();
                    GameObject go = NGUITools.AddChild(gameObject, prefab);
                    go.name = name;
                    Transform t = go.transform;
                    t.position = MapManager.Instance.currMap.showMap.GetTilePosition((int)dataMgr.GetPos(1).x, (int)dataMgr.GetPos(1).y, 9);
                    string img = PokemonMgr.Instance.GetPokemonDataInDB(10128).image;
                    t.GetComponent<TSSceneObj>().UpdatePanel(img);
                }
                else
                {
                    UpdateSceneObjs();
                }
            };
            // Runs once the layer panel exists. Input stays blocked until loadPrefabEnd restores
            // it.
            Action loadLayerUIEnd = () =>
            {
                GameUIControl.Instance.NotAllowControl();
                MonoSingleton<ABundleLoad>.Instance.LoadABundleByName("tssceneobj.unity3d", PrefabName, loadPrefabEnd);
            };
            Func<bool> loadEndCondition = () =>
            {
                return UISingleton<UITimeSpaceLayer>.Instance != null;
            };
            Action<GameObject> loadEnd = (GameObject go) =>
            {
                LogicHelper.WaitUntil(loadEndCondition, loadLayerUIEnd);
            };
            // Chain order: load the layer panel, wait for its singleton, load the bundle, then
            // place the objects.
            GameUIControl.Instance.LoadUINP(GameUIType.pnl_timespace_layer, loadEnd);
            return true;
        }
        return false;
    }

    public bool TryTriggerClickEvent(int x, RoleDir dir)
    {
        // Only facing up counts. Outside the layers only slot 1's column opens the challenge UI.
        if (dir == RoleDir.up)
        {
            if (DataManager.I.currData.tsLayerData.inLayer <= 0)
            {
                if (x == (int)dataMgr.GetPos(1).x)
                {
                    MapManager.LoadCelestialMonsterChallangeUI("TimeSpace");
                    return true;
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    // The match is by column only; y is not checked.
                    if (x == (int)dataMgr.GetPos(i).x)
                    {
                        if (!DataManager.I.currData.tsLayerData.IsCleaned())
                        {
                            bool battle = IsBattleLayer(DataManager.I.currData.tsLayerData.inLayer);
                            GameUIControl.Instance.NotAllowControl();
                            string content = battle ? Localization.Get("k5190") : Localization.Get("k5191");
                            Action yesCallback = () =>
                            {
                                GameUIControl.Instance.AllowControl();
                                // The lambda captures the loop variable i. Returning right after
                                // Show stops the loop, so i keeps this slot's index.
                                TryBattleOrGetAwards(i);
                            };
                            UISingleton<UIConfirmationBox>.Instance.Show(content, yesCallback, GameUIControl.Instance.AllowControl);
                            return true;
                        }
                        // A cleared layer ignores the click and falls through to return false.
                        break;
                    }
                }
            }
        }
        return false;
    }

    public TimeSpaceCD GetCD(int layer, int inCount)
    {
        return dataMgr.GetCD(layer, inCount);
    }

    public void OpenUIMenu()
    {
        GameUIControl.Instance.NotAllowControl();
        GameUIControl.Instance.LoadUINP(GameUIType.pnl_timespace);
    }

    public bool TryTriggerMoveEvent(int eId, int x, int y, RoleDir dir)
    {
        // Only event 71 is handled. y equal to 210 triggers neither the exit nor the next-layer
        // branch.
        if (eId == 71)
        {
            switch (TransferManager.Instance.currGameArea)
            {
                // In the lobby area, walking up opens the layer menu.
                case GameAreaType.MA_T1:
                    if (dir == RoleDir.up)
                    {
                        OpenUIMenu();
                        return true;
                    }
                    break;

                case GameAreaType.MA_T1_H8_L1:
                    switch (dir)
                    {
                        case RoleDir.down:
                            // Walking down asks for confirmation before Exit; a refusal only
                            // restores input.
                            if (y < 210)
                            {
                                GameUIControl.Instance.NotAllowControl();
                                Action yesCallback = () =>
                                {
                                    GameUIControl.Instance.AllowControl();
                                    Exit();
                                };
                                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5192"), yesCallback, GameUIControl.Instance.AllowControl);
                                return true;
                            }
                            break;

                        case RoleDir.up:
                            if (y > 210)
                            {
                                EnterNextLayer();
                                return true;
                            }
                            break;
                    }
                    break;
            }
        }
        return false;
    }

    private void TryBattleOrGetAwards(int index)
    {
        // For a battle, the objects and their textures are cleared before the fight and rebuilt
        // only through UpdateSceneObjs.
        if (IsBattleLayer(DataManager.I.currData.tsLayerData.inLayer))
        {
            var data = GetTSBattleData(DataManager.I.currData.tsLayerData.inLayer);
            if (UISingleton<UITimeSpaceLayer>.Instance != null)
            {
                UISingleton<UITimeSpaceLayer>.Instance.SetActive(false);
            }
            for (int i = 0; i < 3; i++)
            {
                Transform t = transform.Find(dataMgr.GetPos(i).ToString());
                if (t != null)
                {
                    Destroy(t.gameObject);
                }
            }
            if (ResourceMgr<Texture, TextureMgr>.Instance != null)
            {
                ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TSSceneObj.GroupId);
            }
            data.StartBattle(index, (BattleResult result) => {
                if (UISingleton<UITimeSpaceLayer>.Instance != null)
                {
                    UISingleton<UITimeSpaceLayer>.Instance.SetActive(true);
                }

                // A win marks the layer clean, so later clicks fall through and the player can
                // move up.
                if (result.leftWinner)
                {
                    DataManager.I.currData.tsLayerData.lockState = Clean;
                }
                else
                {
                    // A loss offers a revive only if revives remain and the player has at least
                    // DiamondPay diamonds; otherwise the run ends.
                    if (DataManager.I.currData.tsLayerData.reviveTimes > 0 &&
                        DataManager.I.currData.GetDiamond() >= DiamondPay)
                    {
                        // Objects are rebuilt before the prompt because they were destroyed for
                        // the battle. The layer stays uncleared, so they can be clicked again.
                        UpdateSceneObjs();
                        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5193"), () => {
                            // Accepting pays and uses one revive; declining calls Exit.
                            DataManager.I.currData.ChangeDiamond(-DiamondPay);
                            -- DataManager.I.currData.tsLayerData.reviveTimes;
                            DataManager.I.currData.ResetAllHpAndPP();
                        }, Exit);
                    }
                    else
                    {
                        Exit();
                    }
                }
            });
        }
        else
        {
            // Chest path. The slot is assumed to exist because the click that led here matched it.
            var t = transform.Find(dataMgr.GetPos(index).ToString());
            t.GetComponent<TSSceneObj>().ClickBoxObj(() => {
                List<int> ids, amounts;
                // Awards are applied only when award data exists. The layer is marked clean either
                // way.
                if (GetTSAwardData(DataManager.I.currData.tsLayerData.inLayer, out ids, out amounts))
                {
                    MonoSingleton<MissionManager>.Instance.ApplyAwards(ids, amounts);
                }
                DataManager.I.currData.tsLayerData.lockState = Clean;
                for (int i = 0; i < 3; i++)
                {
                    Transform tt = transform.Find(dataMgr.GetPos(i).ToString());
                    if (tt != null)
                    {
                        Destroy(tt.gameObject);
                    }
                }
                if (ResourceMgr<Texture, TextureMgr>.Instance != null)
                {
                    ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TSSceneObj.GroupId);
                }
            });
        }
    }

    private void Release()
    {
        // Used as the mid-travel callback of Exit. It repeats the layer reset and then clears the
        // area.
        DataManager.I.currData.tsLayerData.inLayer = 0;
        DataManager.I.currData.tsLayerData.lockState = 0;
        // Runs backwards over every child, including the loaded prefab, which must then be
        // reloaded before objects can be created again.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Transform t = transform.GetChild(i);
            if (t != null)
            {
                Destroy(t.gameObject);
            }
        }
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TSSceneObj.GroupId);
        }
    }

    private void Exit()
    {
        Action saveEnd_1 = () => {
            GameUIControl.Instance.ShowTips(false, string.Empty);
            GameUIControl.Instance.AllowControl();
        };
        Action saveEnd = () => {
            GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
            DataManager.I.TrySaveGameData(saveEnd_1);
        };
        // The run state is reset before traveling, so a failed travel still leaves the player
        // outside the layers.
        DataManager.I.currData.ResetAllHpAndPP();
        DataManager.I.currData.tsLayerData.reviveTimes = MaxReviveTimes;
        DataManager.I.currData.tsLayerData.inLayer = 0;
        DataManager.I.currData.tsLayerData.lockState = 0;
        if (UISingleton<UITimeSpaceLayer>.Instance != null)
        {
            // The layer panel is deleted here rather than hidden, so TryTriggerLoadEvent loads it
            // again on the next visit.
            GameUIControl.Instance.DeletePanel(UISingleton<UITimeSpaceLayer>.Instance.gameObject);
        }
        GameUIControl.Instance.NotAllowControl();
        // Release runs during the travel; saveEnd then shows a tip, saves, and restores control
        // after the save.
        MapManager.Instance.FastTravel(dataMgr.GetEntrance(), Release, saveEnd);
    }

    private void EnterNextLayer()
    {
        // Finishing the top layer returns the player outside the layers with full revives. The
        // single slot-1 object is placed again, and after the save OnEvent_10128 runs.
        if (DataManager.I.currData.tsLayerData.inLayer == MaxLayer)
        {
            for (int i = 0; i < 3; i++)
            {
                Transform t = transform.Find(dataMgr.GetPos(i).ToString());
                if (t != null)
                {
                    Destroy(t.gameObject);
                }
            }
            if (ResourceMgr<Texture, TextureMgr>.Instance != null)
            {
                ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TSSceneObj.GroupId);
            }
            if (UISingleton<UITimeSpaceLayer>.Instance != null)
            {
                UISingleton<UITimeSpaceLayer>.Instance.SetActive(false);
            }
            DataManager.I.currData.tsLayerData.inLayer = 0;
            DataManager.I.currData.tsLayerData.lockState = 0;
            DataManager.I.currData.tsLayerData.reviveTimes = MaxReviveTimes;
            Action fastTravelAfterSave = () =>
            {
                string name = dataMgr.GetPos(1).ToString();
                Transform t = transform.Find(name);
                if (t == null)
                {
                    GameObject go = NGUITools.AddChild(gameObject, prefab);
                    go.name = name;
                    t = go.transform;
                }
                t.position = MapManager.Instance.currMap.showMap.GetTilePosition((int)dataMgr.GetPos(1).x, (int)dataMgr.GetPos(1).y, 9);
                string img = PokemonMgr.Instance.GetPokemonDataInDB(10128).image;
                t.GetComponent<TSSceneObj>().UpdatePanel(img);
            };
            Action saveEnd_1 = () => {
                GameUIControl.Instance.ShowTips(false, string.Empty);
                GameUIControl.Instance.AllowControl();
                OnEvent_10128();
            };
            Action saveEnd = () => {
                GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
                DataManager.I.TrySaveGameData(saveEnd_1);
            };
            // fastTravelAfterSave places the object and relies on prefab still being loaded, since
            // this path does not call Release.
            MapManager.Instance.FastTravel(dataMgr.GetExit(), fastTravelAfterSave, saveEnd);
        }
        else if (DataManager.I.currData.tsLayerData.inLayer > 0)
        {
            // An uncleared layer only shows a message and does not block input.
            if (!DataManager.I.currData.tsLayerData.IsCleaned())
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5195"));
            }
            else
            {
                ++ DataManager.I.currData.tsLayerData.inLayer;
                // Checked after the increment, so only moves onto layers 2 to 5 send the floor
                // count: going 1→2 sends, 5→6 does not.
                if (DataManager.I.currData.tsLayerData.inLayer <= 5)
                {
                    MonoSingleton<MissionManager>.Instance.SendParam(new STFloors()
                    {
                        hashId = (int)MissionActionHashID.CountFloor, 
                        currentfloor = DataManager.I.currData.tsLayerData.inLayer
                    });
                }
                // maxLayer records the highest layer reached, which limits EnterLayer.
                if (DataManager.I.currData.tsLayerData.maxLayer < DataManager.I.currData.tsLayerData.inLayer)
                {
                    DataManager.I.currData.tsLayerData.maxLayer = DataManager.I.currData.tsLayerData.inLayer;
                }
                DataManager.I.currData.tsLayerData.lockState = 0;
                for (int i = 0; i < 3; i++)
                {
                    Transform t = transform.Find(dataMgr.GetPos(i).ToString());
                    if (t != null)
                    {
                        Destroy(t.gameObject);
                    }
                }
                if (ResourceMgr<Texture, TextureMgr>.Instance != null)
                {
                    ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TSSceneObj.GroupId);
                }
                // Old objects are cleared and textures unloaded before the travel rebuilds the new
                // layer through UpdateSceneObjs.
                FadeInOutAndUpdateSceneObjs();
            }
        }
        // Runs on every path, including the message-only and outside-layer cases.
        MonoSingleton<AchievementTool>.Instance.CatchTimeSpace();
    }

    public bool EnterLayer(int layer)
    {
        // Accepts 1 to maxLayer and only from the lobby area. With maxLayer 7, EnterLayer(8) and
        // EnterLayer(0) return false and change nothing.
        if (layer <= 0 || layer > DataManager.I.currData.tsLayerData.maxLayer || TransferManager.Instance.currGameArea != GameAreaType.MA_T1)
        {
            return false;
        }
        // Layer state is set before loading starts, so UpdateSceneObjs later reads the new layer.
        DataManager.I.currData.tsLayerData.inLayer = layer;
        DataManager.I.currData.tsLayerData.lockState = 0;
        Action<GameObject> loadPrefabEnd = (GameObject obj) =>
        {
            Debug.Log(obj.name);
            obj.transform.parent = transform;
            prefab = obj;
            UnifiedChange.ResetShader(prefab.transform);
            GameUIControl.Instance.LoadUINP(GameUIType.pnl_timespace_layer, (GameObject ui)=>{
                LogicHelper.WaitUntil(()=>{
                    return UISingleton<UITimeSpaceLayer>.Instance != null;
                }, ()=>{
                    GameUIControl.Instance.AllowControl();
                    // Control is restored before the travel starts; FadeInOutAndUpdateSceneObjs
                    // blocks it again until the save ends.
                    FadeInOutAndUpdateSceneObjs();
                });
            });
        };
        MonoSingleton<ABundleLoad>.Instance.LoadABundleByName("tssceneobj.unity3d", PrefabName, loadPrefabEnd);
        return true;
    }

    public bool EnterFightClub()
    {
        FadeInOutAndUpdateSceneObjs2();
        // AllowControl runs right after the travel starts, not after the save callback.
        GameUIControl.Instance.AllowControl();
        return true;
    }

    public bool EnterFightClub2()
    {
        FadeInOutAndUpdateSceneObjs3();
        GameUIControl.Instance.AllowControl();
        return true;
    }

    public bool EnterGodRoom()
    {
        // Only from the lobby area. tsLayerData is not changed, so inLayer keeps its value.
        if (TransferManager.Instance.currGameArea != GameAreaType.MA_T1)
        {
            return false;
        }

        Action<GameObject> loadPrefabEnd = (GameObject obj) =>
        {
            obj.transform.parent = transform;
            prefab = obj;
            UnifiedChange.ResetShader(prefab.transform);

            Action fastTravelAfterSave = () =>
            {
                string name = dataMgr.GetPos(1).ToString();
                Transform t = transform.Find(name);
                if (t == null)
                {
                    GameObject go = NGUITools.AddChild(gameObject, prefab);
                    go.name = name;
                    t = go.transform;
                }
                t.position = MapManager.Instance.currMap.showMap.GetTilePosition((int)dataMgr.GetPos(1).x, (int)dataMgr.GetPos(1).y, 9);
                string img = PokemonMgr.Instance.GetPokemonDataInDB(10128).image;
                t.GetComponent<TSSceneObj>().UpdatePanel(img);
            };
            Action saveEnd_1 = () => {
                GameUIControl.Instance.ShowTips(false, string.Empty);
                GameUIControl.Instance.AllowControl();
            };
            Action saveEnd = () => {
                GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
                DataManager.I.TrySaveGameData(saveEnd_1);
            };
            // As at the top layer, the travel places the slot-1 object and saves, but
            // OnEvent_10128 is not run here.
            MapManager.Instance.FastTravel(dataMgr.GetExit(), fastTravelAfterSave, saveEnd);
        };

        MonoSingleton<ABundleLoad>.Instance.LoadABundleByName("tssceneobj.unity3d", PrefabName, loadPrefabEnd);
        return true;
    }

    private void OnEvent_10128()
    {
        // One-time scene. The flag is set only at its very end, so an interrupted run plays again.
        if (DataManager.I.currData.event_10128)
        {
            return;
        }
        GameUIControl.Instance.NotAllowControl();

        Action<NPCBase> loginEnd = (NPCBase npc) =>
        {
            Action moveEnd_2 = () =>
            {
                npc.SetDirection(RoleDir.right);
                npc.loadData.dir = RoleDir.right;
                npc.loadData.loadState = LoadState.LoadAndActive;
                DataManager.I.currData.event_10128 = true;
                GameUIControl.Instance.AllowControl();
            };
            Action dialogEnd = () =>
            {
                MoveCtrlNode moveData2 = new MoveCtrlNode();
                moveData2.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
                npc.StartMove(moveData2, moveEnd_2);
            };
            Action ctrlEnd = () =>
            {
                PlayerControl.Instance.SetDirection(RoleDir.left);
                MonoSingleton<UIDialogMenu>.Instance.Open(event_dialog_10128, dialogEnd);
            };

            // The NPC's load data and settings are bound before it is placed and moved, so the
            // move uses this area's data.
            npc.loadData = DataManager.I.currData.GetNPCLoadData("k13029", GameAreaType.MA_T1_H8_L1);
            NPCCData data = RoleManager.Instance.GetNPCDataInArea("k13029", MapAreaType.TM_Machinery, GameAreaType.MA_T1_H8_L1);
            RoleManager.Instance.SetToRCNPC(data, npc);
            npc.SetRolePoint(101, 213);
            npc.SetDirection(RoleDir.down);

            MoveCtrlNode moveData = new MoveCtrlNode();
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, 6, 0.1f));
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
            // Sequence: the NPC walks down 6 and right 1, the player turns left for the dialog,
            // then the NPC steps left 1 and faces right.
            npc.StartMove(moveData, ctrlEnd);
        };

        RoleManager.Instance.GetNpcInArea("k13029", MapAreaType.TM_Machinery, GameAreaType.MA_T1_H8_L1, loginEnd);
    }
}

/*
 * Runs the overworld side of the map as a scene-level singleton. It answers tile queries on the
 * current map's event tilemap, such as passability, bridges, jumps, swimming, encounters, doors
 * and gates, and reacts when the player interacts with tiles. It also owns the interactive map
 * objects of the current game area: one coroutine loads them from prefabs and another tears them
 * down, and two flags make the two wait for each other. Area changes (transfer points, pass
 * checks, fast travel and the return to the nearest born point) chain fades, object and NPC
 * reloads and player placement through nested callbacks, disabling input at the start and
 * restoring it at the end. Most decisions key off integer event ids that GetNodeEvent reads from
 * numbered tile layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed. Code running from Start onward gets this instance.
    /// </summary>
    public static MapManager Instance
    {
        get;
        private set;
    }
    /// <summary>
    /// True only while ForceToBornPoint's transition chain runs. It is set just before the fade-in
    /// starts and cleared at the end of the fade-out callback, and it stays false when no born
    /// point is found.
    /// </summary>
    public static bool goingToBornPoint
    {
        get;
        private set;
    }
    /// <summary>
    /// Prefabs for the three effect getters further down. Each getter instantiates a new copy on
    /// every call, so every call yields a separate object.
    /// </summary>
    public GrassEFControl grassEffectPre;
    public ExcalmatoryMark excalmatoryMarkPre;
    public TreasureChestEF treasureChestEFPre;
    /// <summary>
    /// Prefab that GetTaskSign instantiates; its tk2dSprite sprite is swapped according to the sign
    /// type.
    /// </summary>
    public Transform taskSign;

    /// <summary>
    /// Fixed data for every map object, grouped by map area and then by game area. It is filled in
    /// Start through a ref call and searched by the lookup helpers, so it is null until Start has
    /// run.
    /// </summary>
    private List<MutableObjData> mutObjDatas;
    /// <summary>
    /// Supplies the reward for treasure objects whose itemID is zero or less.
    /// </summary>
    public TreasureReward treasureReward;
    /// <summary>
    /// Every live object control, registered by AddMutObj or by the loader. Collision, ask, trigger
    /// and pressure queries walk it in order, so when two controls claim the same tile the first
    /// one wins.
    /// </summary>
    private List<MutableObjControl> mutObjList;
    private AreaTransition areaTran;
    private RoleManager roleMar;
    private TransferManager tranMar;
    private GameUIControl uiControl;
    /// <summary>
    /// Parent for loaded templates and instances. Start marks it DontDestroyOnLoad, so its children
    /// survive scene loads.
    /// </summary>
    private Transform moContainer;
    /// <summary>
    /// bLoadingMObj marks a running HandleMutObjLoad, and bDeleteMObj marks a pending or running
    /// destroy. Together they keep loading and destroying from overlapping; the two coroutines
    /// below show the handshake.
    /// </summary>
    private bool bLoadingMObj;
    private bool bDeleteMObj;
    /// <summary>
    /// Called by CheckTaskEventData for ids 125 to 149 with TransferManager's task event data. Its
    /// result becomes that method's result, and with no callback set the method returns false.
    /// </summary>
    public Func<List<int>, bool> taskEventDataCB;
    /// <summary>
    /// Holds the event tilemap that every node query reads. GetNodeEvent and GetMapNodeWorldPos
    /// fall back to fixed results while its eventMap is null.
    /// </summary>
    public MapCtrlNode currMap
    {
        get;
        private set;
    }
    /// <summary>
    /// Awake does not create this object. UseRestrict and ResetRestrictArea write into whatever
    /// object is assigned here, so it has to be set before they run.
    /// </summary>
    public AreaRestrict areaRestrict
    {
        get;
        set;
    }
    private List<MapAnimCS> mapAnims
    {
        get;
        set;
    }
    /// <summary>
    /// Map animations indexed [x, y] on a 256 by 256 grid. Reading or writing a coordinate at or
    /// above 256 throws.
    /// </summary>
    private MapAnimCS[,] mapAnimMap;
    /// <summary>
    /// One-shot flag handed to each control's Init during the next load. Every load path resets it
    /// to false when it ends, including the path where the area has no object data.
    /// </summary>
    public bool mutLoadSave
    {
        get;
        set;
    }
    /// <summary>
    /// Passed to IsCurrentWeek in CheckAreaBattle; it defaults to -1.
    /// </summary>
    public int date = -1;
    /// <summary>
    /// The single hook that runs between the area swap and the fade-out in both transfer kinds; see
    /// ChangeAreaFCB.
    /// </summary>
    private ChangeAreaFCB changeAreacb;
    /// <summary>
    /// One-shot permission granted by AskWaterToSwim or WalkToSwim and consumed by SwitchMoveCheck
    /// on id 26.
    /// </summary>
    private bool bAllowSwim;
    /// <summary>
    /// Set by CheckAreaBattle when the week check passes and the first odds roll succeeds. This
    /// class only ever sets it to true.
    /// </summary>
    public bool rare;
    /// <summary>
    /// Records the last IsCurrentWeek result that CheckAreaBattle obtained.
    /// </summary>
    private bool isTrueWeek;

    #region [UnityCallback]

    /// <summary>
    /// The collections are created here, so AddMutObj, AddAnimMap and the object dictionary are
    /// usable as soon as Awake has run, before this component's Start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        // currMap starts without an eventMap, so until one is assigned GetNodeEvent returns -1 for
        // every tile.
        currMap = new MapCtrlNode();
        mutObjList = new List<MutableObjControl>();
        mapAnims = new List<MapAnimCS>();
        mapAnimMap = new MapAnimCS[256, 256];
        rcCurrMutObjs = new Dictionary<MutableObjBase, MutableObjControl>();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Caches the other managers' singletons, so those managers must exist by the time this Start
    /// runs. Later methods use the cached fields without checking for null.
    /// </summary>
    private void Start()
    {
        ProjFileManager.Instance.fixedDataMar.GetMutObjData(ref mutObjDatas);
        areaTran = AreaTransition.Instance;
        roleMar = RoleManager.Instance;
        tranMar = TransferManager.Instance;
        uiControl = GameUIControl.Instance;
        moContainer = new GameObject("AllMutObj").transform;
        DontDestroyOnLoad(moContainer);
    }

    #endregion


    /// <summary>
    /// Replaces any previous hook; only one is kept.
    /// </summary>
    public void SetAreaChangeCB(ChangeAreaFCB cb)
    {
        changeAreacb = cb;
    }

    /// <summary>
    /// The animation starts hidden. CheckMapAnimShow activates it once the view window covers its
    /// tile.
    /// </summary>
    public void AddAnimMap(MapAnimCS m, int x, int y)
    {
        mapAnimMap[x, y] = m;
        m.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears only the grid slot. A copy already in the visible list stays there until the next
    /// CheckMapAnimShow.
    /// </summary>
    public void RemoveAnimMap(int x, int y)
    {
        if (mapAnimMap != null)
        {
            mapAnimMap[x, y] = null;
        }
    }

    /// <summary>
    /// Stops and hides every animation shown last time, then shows and plays every animation whose
    /// tile falls in a width by height window around (tX, tY). Example with the defaults at (10,
    /// 8): offX is 9 and offY is 5, so x runs from 1 to 19 and y from 3 to 13. Only negative
    /// coordinates are skipped, so the window must stay under 256 on both axes.
    /// </summary>
    public void CheckMapAnimShow(int tX, int tY, int width = 19, int height = 11)
    {
        int offX = width / 2;
        int offY = height / 2;
        MapAnimCS map;
        int c = mapAnims.Count;
        for (int i = 0; i < c; i++)
        {
            map = mapAnims[i];
            if (map == null)
            {
                continue;
            }
            map.gameObject.SetActive(false);
            map.Stop();
        }
        mapAnims.Clear();
        int tX1 = tX - offX;
        int tY1 = tY - offY;
        int tX2 = tX1 + width;
        int tY2 = tY1 + height;
        for (int x = tX1; x < tX2; x++)
        {
            if (x < 0)
            {
                continue;
            }
            for (int y = tY1; y < tY2; y++)
            {
                if (y < 0)
                {
                    continue;
                }
                map = mapAnimMap[x, y];
                if (map == null)
                {
                    continue;
                }
                mapAnims.Add(map);
                map.gameObject.SetActive(true);
                map.Play();
            }
        }
    }

    //地图禁锢
    public void UseRestrict(bool bUse)
    {
        areaRestrict.bRestrict = bUse;
    }

    public void ResetRestrictArea(List<GameAreaType> areas)
    {
        areaRestrict.allowAreas = areas;
    }

    /// <summary>
    /// Returns true for every area, whatever areaRestrict holds.
    /// </summary>
    public bool AllowChangeArea(GameAreaType gArea)
    {
        return true;
    }

    /// <summary>
    /// Disables input and moves the player step tiles opposite to their current facing. After the
    /// move it shows a message box, and input comes back only when that box's callback runs.
    /// </summary>
    private void ControlLevel(int step)
    {
        PlayerControl playCtrl = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        MoveCtrlNode mcn = new MoveCtrlNode();
        mcn.moveDatas.Add(new MoveCtrlData(RoleBase.DirectionReverse(playCtrl.roleDir), step, 0.1f));
        playCtrl.StartMove(mcn, delegate
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k112000"), delegate
            {
                GameUIControl.Instance.AllowControl();
            });
        });
    }

    #region [MutualObject]

    /// <summary>
    /// Finds the first object control whose CheckAsk accepts (x, y) and acts on that object's type.
    /// It returns false only when no control matches; any match returns true, even for a type with
    /// no branch here. Treasure, smash and task objects are disabled and then cleared from the
    /// dictionary through DestroyMutObj.
    /// </summary>
    public bool AskMutualObject(int x, int y)
    {
        MutableObjControl mc = null;
        foreach (MutableObjControl moc in mutObjList)
        {
            if (moc.CheckAsk(x, y))
            {
                mc = moc;
                break;
            }
        }
        if (mc == null)
        {
            return false;
        }
        MutableObjBase mo = mc.fixedData;
        // Input stays off from here until the reward box is confirmed or, when there is no reward,
        // until the effect finishes.
        if (mo.mType == MutObjType.Treasure)
        {
            uiControl.NotAllowControl();
 
            mc.mSprite.SetSprite("Collect_open1");
            ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.OpenTreasure);
            
            TreasureChestEF tef = GetTreasureChestEF();
            tef.Play(mc.transform.position, delegate
            {
                Reward reward = null;
                // A positive itemID names a mission award. If no such award exists, a message is
                // shown and reward stays null, so the else branch below still removes the chest.
                if (mo.itemID > 0)
                {
                    MissionAward award = MonoSingleton<MissionManager>.Instance.GetAward(mo.itemID);
                    if (award != null)
                    {
                        reward = new Reward();
                        reward.rewardName = Localization.Get(award.titleKey);
                        reward.rewardId = mo.itemID;
                        reward.amount = mo.amount;
                    }
                    else
                    {
                        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5157"));
                    }
                }
                else
                {
                    reward = treasureReward.GetReward();
                }
                if (reward != null)
                {
                    string rewName;
                    // The id range picks the message format. Example: rewardId 4010 lies in 4008
                    // to 4014, so the k111009 format receives the reward name and amount; an id
                    // such as 4005 matches no range and uses k111000.
                    if (reward.rewardId >= 4001 && reward.rewardId <= 4003)
                    {
                        rewName = string.Format(Localization.Get("k111007"), Localization.Get(reward.rewardName), reward.amount);
                    }
                    else if (reward.rewardId >= 4008 && reward.rewardId <= 4014)
                    {
                        rewName = string.Format(Localization.Get("k111009"), Localization.Get(reward.rewardName), reward.amount);
                    }
                    else if (reward.rewardId >= 4022 && reward.rewardId <= 4031)
                    {
                        rewName = string.Format(Localization.Get("k111008"), Localization.Get(reward.rewardName), reward.amount);
                    }
                    else
                    {
                        rewName = string.Format(Localization.Get("k111000"), Localization.Get(reward.rewardName), reward.amount);
                    }
                    UISingleton<UIConfirmationBox>.Instance.Show(rewName, delegate
                    {
                        // Awards are applied only after the box is confirmed, in the same callback
                        // that removes the chest and restores input.
                        MonoSingleton<MissionManager>.Instance.ApplyAwards(reward.rewardId, reward.amount);
                        mc.Disable();
                        DestroyMutObj(mo);
                        MonoSingleton<AchievementTool>.Instance.GetBox();
                        uiControl.AllowControl();
                    });
                }
                else
                {
                    mc.Disable();
                    DestroyMutObj(mo);
                    MonoSingleton<AchievementTool>.Instance.GetBox();
                    uiControl.AllowControl();
                }
            });
        }
        else if (mo.mType == MutObjType.Task)
        {
            int itemId = mo.itemID;
            // The pick is reported to MissionManager before CollectItem runs. The object is
            // removed whether or not the collect call succeeds.
            MonoSingleton<MissionManager>.Instance.SendParam(new PickItem
            {
                hashId = mo.taskID,
                item_hashId = itemId
            });
            if (MonoSingleton<MissionManager>.Instance.CollectItem(itemId))
            {
                // The message and award icon are held back until no battle is running and no
                // confirmation box is open. The icon is set only when ItemMgr knows the item.
                LogicHelper.WaitUntil(delegate
                {
                    return !MonoSingleton<BattleMgr>.Instance.battling && !UISingleton<UIConfirmationBox>.Instance.opening;
                },
                delegate
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k130003"));
                    Item item = MonoSingleton<ItemMgr>.Instance.GetItem(itemId);
                    if (item != null)
                    {
                        MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(1, item.database.icon, item.GetName());
                    }
                });
            }
            mc.Disable();
            DestroyMutObj(mo);
        }
        else if (mo.mType == MutObjType.Smash)
        {
            uiControl.NotAllowControl();
            // Requires item 3046 in the save data. Without it, a message is shown and only input
            // is restored. Declining the prompt also restores input.
            if (DataManager.I.currData.HasItem(3046))
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k111001"), delegate
                {
                    GameUIControl.Instance.PlayMutAnim(MutAnimType.Smash, delegate
                    {
                        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.SpecialGravel);
                        mc.PlayAnim(delegate
                        {
                            mc.Disable();
                            DestroyMutObj(mo);
                            uiControl.AllowControl();
                        });
                    });
                },
                delegate
                {
                    uiControl.AllowControl();
                });
            }
            else
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k111010"), delegate
                {
                    uiControl.AllowControl();
                });
            }
        }
        else if (mo.mType == MutObjType.EventNode)
        {
            mc.AskEvent();
        }
        
        return true;
    }

    /// <summary>
    /// Moves the stone one tile away from the player, checking the vertical cases before the
    /// horizontal ones. Example: a stone at (4, 6) with the player at (4, 5) has mc.tY greater than
    /// player.tY, so (4, 7) is checked and the stone moves by (0, 1). bPushing stays true until the
    /// stone's move callback runs. If no target tile passes, nothing moves.
    /// </summary>
    private void HandlePushStone(MutableObjControl mc)
    {
        PlayerControl player = PlayerControl.Instance;
        if (mc.tY > player.tY && CheckStonePass(mc.tX, mc.tY + 1))
        {
            player.bPushing = true;
            mc.Move(0, 1, delegate
            {
                player.bPushing = false;
            });
        }
        else if (mc.tY < player.tY && CheckStonePass(mc.tX, mc.tY - 1))
        {
            player.bPushing = true;
            mc.Move(0, -1, delegate
            {
                player.bPushing = false;
            });
        }
        else if (mc.tX < player.tX && CheckStonePass(mc.tX - 1, mc.tY))
        {
            player.bPushing = true;
            mc.Move(-1, 0, delegate
            {
                player.bPushing = false;
            });
        }
        else if (mc.tX > player.tX && CheckStonePass(mc.tX + 1, mc.tY))
        {
            player.bPushing = true;
            mc.Move(1, 0, delegate
            {
                player.bPushing = false;
            });
        }
    }

    /// <summary>
    /// A tile takes a stone only if layer 11 has no event there, no role or object stands on it,
    /// and layer 7 does not hold 26, the id on which SwitchMoveCheck and WalkToSwim switch to
    /// swimming. A missing event map gives -1 on layer 11, which also blocks.
    /// </summary>
    private bool CheckStonePass(int x, int y)
    {
        int evtID = GetNodeEvent(x, y, 11);
        if (evtID != 0)
        {
            return false;
        }
        if (roleMar.CheckRoleCollision(x, y))
        {
            return false;
        }
        // Passing bPush as false keeps this collision check from starting another push.
        if (CheckMutObjCollision(x, y, false))
        {
            return false;
        }
        if (evtID == 24)
        {
            return false;
        }
        evtID = GetNodeEvent(x, y, 7);
        if (evtID == 26)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Flattens the objects of every map area and game area into a new list, so adding to or
    /// removing from the result leaves mutObjDatas unchanged.
    /// </summary>
    public List<MutableObjBase> GetAllMutualObject()
    {
        List<MutableObjBase> mobjList = new List<MutableObjBase>();
        foreach (MutableObjData data in mutObjDatas)
        {
            foreach (MutableObjArea area in data.areaDatas)
            {
                mobjList.AddRange(area.mutObjList);
            }
        }
        return mobjList;
    }

    /// <summary>
    /// Collects every game-area entry from all map areas into a new list.
    /// </summary>
    public List<MutableObjArea> GetAllMutObjArea()
    {
        List<MutableObjArea> allArea = new List<MutableObjArea>();
        foreach (MutableObjData ma in mutObjDatas)
        {
            allArea.AddRange(ma.areaDatas);
        }
        return allArea;
    }

    /// <summary>
    /// Marks each task object with this taskID in the given areas as LoadAndActive in the save
    /// data. If the player is in that game area, it then destroys and reloads the area's objects so
    /// the change appears at once. When no load is running, the destroy coroutine finishes inside
    /// its StartCoroutine call, so the reload starts from an empty set.
    /// </summary>
    public void ActiveTaskMutObj(MapAreaType mapArea, GameAreaType gameArea, int taskID)
    {
        GameData gd = DataManager.I.currData;
        foreach (MutableObjData ma in mutObjDatas)
        {
            foreach (MutableObjArea area in ma.areaDatas)
            {
                if (area.mapArea == mapArea && area.gameArea == gameArea)
                {
                    foreach (MutableObjBase mb in area.mutObjList)
                    {
                        if (mb.mType == MutObjType.Task)
                        {
                            if (mb.taskID == taskID)
                            {
                                ItemLoadData ild = gd.GetItemLoadData(mb.idInArea, mapArea, gameArea);
                                ild.loadState = LoadState.LoadAndActive;
                            }
                        }
                    }
                }
            }
        }
        if (tranMar.currGameArea == gameArea)
        {
            DestroyAreaMutObj();
            LoadAreaMutObj(mapArea, gameArea, null);
        }
    }
    #endregion


    #region [ZoneMovableMutualObj]

    /// <summary>
    /// Returns true when any object control occupies (x, y). With bPush set and a Push object on
    /// the tile, a push starts first, but the result is still true, so the mover does not enter the
    /// tile on this step.
    /// </summary>
    public bool CheckMutObjCollision(int x, int y, bool bPush)
    {
        foreach (MutableObjControl moc in mutObjList)
        {
            if (moc.CheckCollision(x, y))
            {
                if(bPush){
                    if (moc.fixedData.mType == MutObjType.Push) {
                        HandlePushStone(moc);
                    }
                }
                return true;
            }
        }
        return false;
    }
    #endregion


    #region [MovableMutualObj]
    /// <summary>
    /// Asks each live control to write its own state.
    /// </summary>
    public void SaveMutObj()
    {
        foreach (MutableObjControl moc in mutObjList)
        {
            moc.SaveData();
        }
    }

    /// <summary>
    /// Broadcasts two global events on every step, the first carrying the tile coordinates. It then
    /// fires each EventNode object whose CheckTrigger accepts the tile; objects of other types are
    /// ignored here.
    /// </summary>
    public void CheckMutObjTrigger(int x, int y)
    {
        EventManager.TriggerEvent("MOE_EVERY_STEP", (GameObject)null, new object[]
		{
			x,
			y
		});
        EventManager.TriggerEvent("MOE_PLAYER_STEP", (GameObject)null, new object[0]);

        foreach (MutableObjControl moc in mutObjList)
        {
            if (moc.fixedData.mType != MutObjType.EventNode)
            {
                continue;
            }
            if (moc.CheckTrigger(x, y))
            {
                moc.TriggerEvent();
            }
        }
    }

    /// <summary>
    /// Disables each control that reports IsDisappear; those controls stay in mutObjList.
    /// </summary>
    public void AbolishTriggerObj()
    {
        foreach (MutableObjControl moc in mutObjList)
        {
            if (moc.IsDisappear())
            {
                moc.Disable();
            }
        }
    }

    /// <summary>
    /// True when the player or any other object stands on obj's trigger tile. obj itself is
    /// skipped, so it never counts as pressing itself.
    /// </summary>
    public bool CheckPressure(MutableObjControl obj)
    {
        PlayerControl player = PlayerControl.Instance;
        if (obj.CheckTrigger(player.tX, player.tY))
        {
            return true;
        }

        foreach (MutableObjControl moc in mutObjList)
        {
            if (obj != moc && obj.CheckTrigger(moc.tX, moc.tY))
            {
                return true; ;
            }
        }
        return false;
    }
    #endregion


    #region [MutualObjUtils]
    /// <summary>
    /// Returns the first control colliding with (x, y), or null when none does.
    /// </summary>
    public MutableObjControl GetMutObjCtrlInPoint(int x, int y)
    {
        foreach (MutableObjControl c in mutObjList)
        {
            if (c.CheckCollision(x, y))
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first data entry for the map area, or null.
    /// </summary>
    private MutableObjData GetMutObjAreaData(MapAreaType mArea)
    {
        foreach (MutableObjData data in mutObjDatas)
        {
            if (data.mapArea == mArea)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when either the map area or the game area has no entry. Callers treat null as
    /// nothing to load or destroy.
    /// </summary>
    private MutableObjArea GetMutObjArea(MapAreaType mArea, GameAreaType gArea)
    {
        MutableObjData data = GetMutObjAreaData(mArea);
        if (data == null)
        {
            return null;
        }
        foreach (MutableObjArea area in data.areaDatas)
        {
            if (area.gameArea == gArea)
            {
                return area;
            }
        }
        return null;
    }
    #endregion


    #region [AreaMutualObj]

    /// <summary>
    /// Ignores duplicates. Registering also makes the object persist across scene loads.
    /// </summary>
    public void AddMutObj(MutableObjControl moc)
    {
        if (!mutObjList.Contains(moc))
        {
            mutObjList.Add(moc);
            DontDestroyOnLoad(moc.gameObject);
        }
    }

    public void RemoveMutObj(MutableObjControl moc)
    {
        mutObjList.Remove(moc);
    }

    /// <summary>
    /// Uses the area TransferManager currently reports, so it has to run before SetArea changes
    /// that area.
    /// </summary>
    public void DestroyAreaMutObj()
    {
        DestroyAreaMutObj(tranMar.currMapArea, tranMar.currGameArea);
    }

    /// <summary>
    /// Does nothing when the area has no object data, and in that case rcCurrMutObjs keeps its
    /// controls.
    /// </summary>
    public void DestroyAreaMutObj(MapAreaType mArea, GameAreaType gArea)
    {
        MutableObjArea area = GetMutObjArea(mArea, gArea);
        if (area == null)
        {
            return;
        }
        StartCoroutine(DestroyAreaMutObjIn(area, mArea, gArea));
    }

    /// <summary>
    /// Raises bDeleteMObj so that a running load stops after its current object. It waits until
    /// bLoadingMObj is clear, then destroys every instance recorded in rcCurrMutObjs, empties the
    /// dictionary and unloads unused assets.
    /// </summary>
    public IEnumerator DestroyAreaMutObjIn(MutableObjArea area, MapAreaType mArea, GameAreaType gArea)
    {
        bDeleteMObj = true;
        while (bLoadingMObj)
        {
            yield return null;
        }
        foreach (MutableObjControl moc in rcCurrMutObjs.Values)
        {
            // Null entries come from DestroyMutObj, which clears a slot after destroying its
            // object.
            if( moc != null )
                Destroy(moc.gameObject);
        }
        rcCurrMutObjs.Clear();
        Resources.UnloadUnusedAssets();
        bDeleteMObj = false;
    }

    /// <summary>
    /// mo must already be a key in rcCurrMutObjs, because the dictionary indexer throws otherwise.
    /// The key stays with a null value, which the bulk destroy then skips.
    /// </summary>
    public void DestroyMutObj(MutableObjBase mo) //复合道具卸载
    {
        if (rcCurrMutObjs[mo] != null)
        {
            Destroy(rcCurrMutObjs[mo].gameObject);
            rcCurrMutObjs[mo] = null;
        }
    }

    /// <summary>
    /// Starts the load coroutine when the area has object data. Otherwise it clears mutLoadSave and
    /// calls fl at once, so fl runs in both cases.
    /// </summary>
    public void LoadAreaMutObj(MapAreaType mArea, GameAreaType gArea, System.Action fl)
    {
        MutableObjArea area = GetMutObjArea(mArea, gArea);
        if (area != null)
        {
            StartCoroutine(HandleMutObjLoad(area, fl));
        }
        else
        {
            mutLoadSave = false;
            if (fl != null)
            {
                fl();
            }
        }
    }

    private Dictionary<MutableObjBase, MutableObjControl> rcCurrMutObjs;
    /// <summary>
    /// Waits until no destroy or load is running, then walks the area's objects. It skips objects
    /// whose save entry is missing or set to DoNotLoad, loads one template per asset name (falling
    /// back to the type name), instantiates it, adds a control and registers the control in both
    /// rcCurrMutObjs and mutObjList. The templates are destroyed at the end, and fl runs after
    /// that.
    /// </summary>
    private IEnumerator HandleMutObjLoad(MutableObjArea area, System.Action fl)
    {
        //擦除复合物
        while (bDeleteMObj || bLoadingMObj)
        {
            yield return null;
        }
        bLoadingMObj = true;
        //载入预设道具集
        Dictionary<string, GameObject> pres = new Dictionary<string, GameObject>();
        foreach (MutableObjBase mo in area.mutObjList)
        {
            ItemLoadData ld = DataManager.I.currData.GetItemLoadData(mo.idInArea, area.mapArea, area.gameArea);
            if (ld == null || ld.loadState == LoadState.DoNotLoad)
            {
                continue;
            }
            GameObject p = null;
            string moname;
            if (string.IsNullOrEmpty(mo.assetType))
            {
                moname = mo.mType.ToString();
            }
            else
            {
                moname = mo.assetType;
            }
            bool load = false;
            if (!pres.ContainsKey(moname))
            {
                load = true;
                LoadResourceManager.Instance.LoadMutObj(moname, delegate (GameObject go)
                {
                    p = go;
                    if (p != null)
                    {
                        p.transform.parent = moContainer;
                        pres.Add(moname, p);
                    }
                    load = false;
                });
            }
            else
            {
                p = pres[moname];
            }
            // The loader may call back on a later frame, so this waits one frame at a time until
            // it has.
            while (load)
            {
                yield return null;
            }
            if (p != null)
            {
                MutableObjControl moc = Instantiate(p).AddComponent<MutableObjControl>();
                moc.transform.parent = moContainer;
                // An existing key is overwritten, so only the newest instance of an object is
                // tracked for destruction.
                if (rcCurrMutObjs.ContainsKey(mo))
                {
                    rcCurrMutObjs[mo] = moc;
                }
                else
                {
                    rcCurrMutObjs.Add(mo, moc);
                }
                moc.fixedData = mo;
                moc.loadData = ld;
                // Every Init in this load sees the same mutLoadSave value, because the flag is
                // cleared only after the loop.
                moc.Init(mutLoadSave);
                mutObjList.Add(moc);
            }
            else
            {
                Debug.LogWarning("物体" + moname + "加载失败！");
            }
            // A destroy requested mid-load stops the loop after the current object. Clearing the
            // flag here, and bLoadingMObj further down, lets DestroyAreaMutObjIn continue.
            if (bDeleteMObj)
            {
                bDeleteMObj = false;
                break;
            }
        }

        // The templates only serve as sources for instantiation, so they are destroyed; the
        // instances stay under moContainer.
        foreach (GameObject p in pres.Values)
        {
            if (p != null)
            {
                Destroy(p);
            }
        }
        bLoadingMObj = false;
        mutLoadSave = false;
        if (fl != null)
        {
            fl();
        }
    }
    #endregion
    
    #region [mapIcons]
    public GrassEFControl GetGrassEffect()
    {
        return Instantiate<GrassEFControl>(grassEffectPre); ;
    }

    public ExcalmatoryMark GetExcalmatoryMark()
    {
        return Instantiate<ExcalmatoryMark>(excalmatoryMarkPre);
    }

    public TreasureChestEF GetTreasureChestEF()
    {
        return Instantiate<TreasureChestEF>(treasureChestEFPre);
    }


    /// <summary>
    /// Returns null for nullSign. Otherwise it instantiates taskSign and sets a sprite by pair:
    /// both Accept kinds share one sprite, both Continue kinds share another, and both Finish kinds
    /// share a third. Any other type keeps the prefab's sprite.
    /// </summary>
    public Transform GetTaskSign(TaskSignType type)
    {
        if (type == TaskSignType.nullSign)
        {
            return null;
        }
        tk2dSprite sign = Instantiate<Transform>(taskSign).GetComponent<tk2dSprite>();
        switch (type)
        {
            case TaskSignType.AcceptM:
            case TaskSignType.AcceptS:
                sign.SetSprite("tanhao0");
                break;
            case TaskSignType.ContinueM:
            case TaskSignType.ContinueS:
                sign.SetSprite("wenhao0");
                break;
            case TaskSignType.FinishM:
            case TaskSignType.FinishS:
                sign.SetSprite("wenhao1");
                break;
        }
        return sign.transform;
    }
    #endregion


    #region [RoleMapMask]
    /// <summary>
    /// Reads the event id of tile (x, y) on the given layer. It returns -1 when no event map is
    /// loaded, 0 when the tile is empty or its info has no positive intVal, and the positive intVal
    /// otherwise. Callers treat 0 as no event.
    /// </summary>
    public int GetNodeEvent(int x, int y, int layer)
    {
        if (currMap.eventMap == null)
        {
            return -1;
        }
        int tileId = currMap.eventMap.GetTileIdAtPosition(currMap.eventMap.GetTilePosition(x, y), layer);
        if (tileId < 0)
        {
            return 0;
        }
        tk2dRuntime.TileMap.TileInfo ti = currMap.eventMap.GetTileInfoForTileId(tileId);
        if (ti == null || ti.intVal <= 0)
        {
            return 0;
        }
        return ti.intVal;
    }

    /// <summary>
    /// The layer queried depends on the player's move layer: on 9 it reads layer 11, on 11 it reads
    /// layer 12, and any other move layer lets every tile pass. An id of -1 blocks, 0 passes, and
    /// any other id passes unless it is 3.
    /// </summary>
    public bool CheckNodePass(int x, int y)
    {
        int eventID;
        PlayerControl player = PlayerControl.Instance;
        if (player.inLayer == 9)
        {
            eventID = GetNodeEvent(x, y, 11);
        }
        else if (player.inLayer == 11)
        {
            eventID = GetNodeEvent(x, y, 12);
        }
        else
        {
            return true;
        }
        if (eventID < 0)
        {
            return false;
        }
        if (eventID == 0)
        {
            return true;
        }
        return CheckNodePass(eventID);
    }

    /// <summary>
    /// Only id 3 blocks. AllowFishingAction checks layer 11 for the same id.
    /// </summary>
    public bool CheckNodePass(int eventID)
    {
        return eventID != 3;
    }

    /// <summary>
    /// Same layer and id that CheckFight maps to fcType 1 and PlayFCEffect answers with
    /// GetGrassEffect.
    /// </summary>
    public bool CheckInGrass(int x, int y)
    {
        return GetNodeEvent(x, y, 11) == 201;
    }

    /// <summary>
    /// Only id 201 spawns an effect, and every such call creates a new effect instance.
    /// </summary>
    public void PlayFCEffect(int eventID, RoleBase role)
    {
        if (eventID == 201)
        {
            GetGrassEffect().PlayEF(role);
        }

    }

    /// <summary>
    /// Maps ids 201, 202 and 203 to fcType 1, 2 and 3 and returns true. Any other id sets fcType to
    /// 0 and returns false.
    /// </summary>
    public bool CheckFight(int eventID, ref int fcType)
    {
        if (eventID == 201)
        {
            fcType = 1;
            return true;
        }
        if (eventID == 202)
        {
            fcType = 2;
            return true;
        }
        if (eventID == 203)
        {
            fcType = 3;
            return true;
        }
        fcType = 0;
        return false;
    }

    /// <summary>
    /// Rolls for an encounter only when the id maps to a fight type, no fight search is waiting,
    /// the step is neither task-driven nor auto-driven, noEncountCount is zero or below, and no
    /// battle is running. fcType 3 uses the sand scene; the other two use the default scene.
    /// </summary>
    public void HandleToFight(int cfID, bool bTask, bool bAuto, GameData data)
    {
        int fcType = 0;
        bool bFight = CheckFight(cfID, ref fcType);
        if (!FightSearch.waiting && bFight)
        {
            if (!bTask && !bAuto)
            {
                if (data.noEncountCount <= 0)
                {
                    if (!MonoSingleton<BattleMgr>.Instance.battling)
                    {
                        FightSceneType st = fcType == 3 ? FightSceneType.sand : FightSceneType.Default;
                        CheckAreaBattle(fcType, st);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns Vector3.zero when no event map is loaded.
    /// </summary>
    public Vector3 GetMapNodeWorldPos(int x, int y, int layer)
    {
        if (currMap.eventMap == null)
        {
            return Vector3.zero;
        }
        return currMap.eventMap.GetTilePosition(x, y, layer);
    }

    /// <summary>
    /// Skips unknown areas, the area AreaItemManager reports as already shown, and names equal to
    /// the one last stored in DoorPlateManager.currAreaStr. Otherwise it stores the name and pushes
    /// it to the door plate and, when present, to the information panel.
    /// </summary>
    public void ShowAreaName(GameAreaType currentType)
    {
        if (!MonoSingleton<AreaItemManager>.Instance.IsExistArea(currentType))
            return;
        if (currentType == MonoSingleton<AreaItemManager>.Instance.AlreadyShow)
            return;
        string newDesc = MonoSingleton<AreaItemManager>.Instance.GetAreaName(currentType);
        if (newDesc != DoorPlateManager.currAreaStr)
        {
            DoorPlateManager.currAreaStr = newDesc;
        }
        else return;
        
        MonoSingleton<DoorPlateManager>.Instance.Setlab(newDesc);
        if(Panel_Information.Instance != null)
            Panel_Information.Instance.SetAreaName(newDesc);

    }

    public void OpenCopyBossPanel(int eventId)
    {
    }
    /// <summary>
    /// Acts only on ids 150 to 170 inclusive, looking up the plate for the current game area.
    /// </summary>
    public void DoorplateInForWard(int eventID)
    {
        if (eventID < 150 || eventID > 170)
        {
            return;
        }
        DoorplateDialogShow(tranMar.currGameArea, eventID);
    }

    private void DoorplateDialogShow(GameAreaType type, int eventId)
    {
        DoorPlateItem item = MonoSingleton<DoorPlateManager>.Instance.GetDoorPlateByAreaAndEventId(type, eventId);
        if (item != null)
        {
            // Setting the same non-empty label twice in a row is skipped.
            if (MonoSingleton<DoorPlateManager>.Instance.ShowLab != string.Empty && MonoSingleton<DoorPlateManager>.Instance.ShowLab == item.GetName())
            {
                return;
            }
            MonoSingleton<DoorPlateManager>.Instance.Setlab(item.GetName());
        }
    }

    /// <summary>
    /// Acts only on id 30 and branches on the current map area. Each branch does nothing once that
    /// area's pass state is set; otherwise it disables input before opening its panel.
    /// </summary>
    public void OpenLevel(int eventID)
    {
        if (eventID != 30)
        {
            return;
        }
        GameData data = DataManager.I.currData;
        PlayerControl player = PlayerControl.Instance;
        MoveCtrlNode node = new MoveCtrlNode();

        MapAreaType b = tranMar.currMapArea;
        switch (b)
        {
            case MapAreaType.TM_Water:
                {
                    if (data.GetPassState(MapAreaType.TM_Water))
                        break;
                    uiControl.NotAllowControl();
                    // The marker is placed on the player's tile at layer 9, with z forced to -74.
                    Vector3 wp = currMap.eventMap.GetTilePosition(player.tX, player.tY, 9);
                    wp.z = -74f;
                    GameObject checkPoint = UnityEngine.Object.Instantiate<GameObject>(MonoSingleton<GetAwardsManager>.Instance.CheckPoint, wp, Quaternion.identity);
                    GameUIControl.Instance.LoadUINP(GameUIType.Panel_RemovStar, delegate (GameObject gu)
                    {
                        UIRemoveGame r = gu.GetComponent<UIRemoveGame>();
                        // On exit the player steps one tile back if the area is still not passed,
                        // or one tile forward if it is. The marker is removed and input restored
                        // after that move.
                        r.cbExit = delegate () {
                            if (!data.GetPassState(MapAreaType.TM_Water))
                            {
                                node.moveDatas.Add(new MoveCtrlData(RoleBase.DirectionReverse(player.roleDir), 1, 0.1f));
                            }
                            else
                            {
                                node.moveDatas.Add(new MoveCtrlData(player.roleDir, 1, 0.1f));
                            }
                            player.StartMove(node, delegate
                            {
                                Destroy(checkPoint);
                                uiControl.AllowControl();
                            });
                        };
                    });
                }
                break;
            case MapAreaType.TM_Wind:
                {
                    if (data.GetPassState(MapAreaType.TM_Wind))
                        break;
                    // lastfloor is read back from the value just stored and raised to 1 when it is
                    // zero or below. Example: if GetFloor returns 0, the stored floor is 0 and
                    // lastfloor is 1, so if the panel's callback still sees 0 the values differ
                    // and the transfer branch runs.
                    int floor = UsePointManager.Instance.GetFloor(tranMar.currGameArea);
                    data.currentFloor_windCity = floor;
                    int lastfloor = data.currentFloor_windCity;
                    if (lastfloor <= 0) 
                    {
                        lastfloor = 1;
                    }
                    TransferManager tMgr = TransferManager.Instance;
                    uiControl.NotAllowControl();
                    uiControl.LoadUINP(GameUIType.Panel_WindCity, delegate (GameObject go) 
                    {
                        Panel_WindCityPlay windCity = go.GetComponent<Panel_WindCityPlay>();
                        windCity.Show(delegate
                        {
                            // A changed floor moves the player to that floor's use point behind a
                            // fade, swapping objects and NPCs. An unchanged floor steps the player
                            // one tile down and restores input.
                            int curr = data.currentFloor_windCity;
                            if (lastfloor != curr)
                            {
                                // bTransfer blocks the transfer checks until the fade-out at the
                                // end clears it.
                                player.bTransfer = true;
                                AreaTransition at = AreaTransition.Instance;
                                UsePoint point = UsePointManager.Instance.GetPoint(curr); 
                                at.ShowPanel(true);
                                at.Play(TranTexType.Accsee, true, delegate
                                {
                                    player.SetRolePoint(point.x, point.y);
                                    player.SetDirection(RoleDir.up);
                                    DestroyAreaMutObj(point.map, point.area);
                                    roleMar.DestroyAreaNPC(point.map, point.area);
                                    if (player.henchman != null)
                                    {
                                        player.henchman.ApproachRole(player);
                                    }
                                    LoadAreaMutObj(point.map, point.area, delegate
                                    {
                                    });
                                    roleMar.LoadAreaNPC(point.map, point.area, delegate
                                    {
                                        // The fade-out waits only for NPC loading; object loading
                                        // is not awaited.
                                        at.Play(TranTexType.Accsee, false, delegate
                                        {
                                            player.bTransfer = false;
                                            areaTran.ShowPanel(false);
                                            tMgr.SetArea(point.map, point.area);
                                            uiControl.AllowControl();
                                        });
                                    });
                                });
                            }
                            else
                            {
                                node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
                                player.StartMove(node, delegate
                                {
                                    uiControl.AllowControl();
                                });
                            }
                        });
                    });
                }
                break;
            case MapAreaType.TM_Fire:
            {
                if (data.GetPassState(MapAreaType.TM_Fire))
                    break;
                uiControl.NotAllowControl();
                uiControl.LoadUINP(GameUIType.Panel_BrainGame, delegate (GameObject go1)
                {

                });
                }
                break;
        }
    }
    /// <summary>
    /// Handles only ids 125 to 149; any other id returns false without calling the callback.
    /// </summary>
    public bool CheckTaskEventData(int eventID)
    {
        if ((eventID < 125) || (eventID >= 150))
        {
            return false;
        }
        if (taskEventDataCB != null)
        {
            return taskEventDataCB(tranMar.GetTaskEventData(eventID));
        }
        return false;
    }
    #endregion


    /// <summary>
    /// Ids 100 to 124 mark pass nodes with two sides, data1 and data2, each tied to a facing
    /// direction and a game area. Facing one side's direction while outside that side's area moves
    /// NPCs and objects from the other side's area to this one, calls SetArea and still returns
    /// true. Ids outside the range, unknown nodes and facings that match neither side also return
    /// true.
    /// </summary>
    public bool PassCheck(int eventID)
    {
        if ((eventID < 100) || (eventID >= 125))
        {
            return true;
        }
        PlayerControl player = PlayerControl.Instance;
        PassCheckNode pcn = tranMar.GetPCNodeByID(eventID);
        if (pcn != null)
        {
            if (pcn.data1.handleDir == player.roleDir)
            {
                if (tranMar.currGameArea == pcn.data1.gameArea)
                {
                    return true;
                }
                else if (AllowChangeArea(pcn.data1.gameArea))
                {
                    // The loads start here but are not awaited; the area is set immediately after.
                    roleMar.DestroyAreaNPC(pcn.mapArea, pcn.data2.gameArea);
                    roleMar.LoadAreaNPC(pcn.mapArea, pcn.data1.gameArea, delegate
                    {
                    });
                    DestroyAreaMutObj(pcn.mapArea, pcn.data2.gameArea);
                    LoadAreaMutObj(pcn.mapArea, pcn.data1.gameArea, delegate
                    { });
                    tranMar.SetArea(pcn.mapArea, pcn.data1.gameArea);
                }
                else
                {
                    ControlLevel(1);
                    return false;
                }
            }
            else if (pcn.data2.handleDir == player.roleDir)
            {
                if (tranMar.currGameArea == pcn.data2.gameArea)
                {
                    return true;
                }
                else if (AllowChangeArea(pcn.data2.gameArea))
                {
                    roleMar.DestroyAreaNPC(pcn.mapArea, pcn.data1.gameArea);
                    roleMar.LoadAreaNPC(pcn.mapArea, pcn.data2.gameArea, delegate
                    {
                    });
                    DestroyAreaMutObj(pcn.mapArea, pcn.data1.gameArea);
                    LoadAreaMutObj(pcn.mapArea, pcn.data2.gameArea, delegate
                    { });
                    tranMar.SetArea(pcn.mapArea, pcn.data2.gameArea);
                }
                else
                {
                    ControlLevel(1);
                    return false;
                }
            }
        }
        return true;
    }

    #region [BridgeTiles]
    /// <summary>
    /// Gates movement on bridge ids 13 to 18 by facing. On layer 11, ids 13 to 15 block up and
    /// down, and ids 16 to 18 block left and right. Off layer 11, id 14 blocks left, 15 right, 17
    /// up and 18 down, while 13 and 16 block nothing. Example: id 17 while facing up off the bridge
    /// returns false. Any other id returns true.
    /// </summary>
    public bool MoveAbleInBridge(int eventID)
    {
        bool bBridge = PlayerControl.Instance.inLayer == 11;
        RoleDir pDir = PlayerControl.Instance.roleDir;
        switch (eventID)
        {
            case 13:
                if (bBridge)
                {
                    if (pDir == RoleDir.up || pDir == RoleDir.down)
                    {
                        return false;
                    }
                }
                break;
            case 14:
                if (bBridge)
                {
                    if (pDir == RoleDir.up || pDir == RoleDir.down)
                    {
                        return false;
                    }
                }
                else
                {
                    if (pDir == RoleDir.left)
                    {
                        return false;
                    }
                }
                break;
            case 15:
                if (bBridge)
                {
                    if (pDir == RoleDir.up || pDir == RoleDir.down)
                    {
                        return false;
                    }
                }
                else
                {
                    if (pDir == RoleDir.right)
                    {
                        return false;
                    }
                }
                break;
            case 16:
                if (bBridge)
                {
                    if (pDir == RoleDir.left || pDir == RoleDir.right)
                    {
                        return false;
                    }
                }
                break;
            case 17:
                if (bBridge)
                {
                    if (pDir == RoleDir.left || pDir == RoleDir.right)
                    {
                        return false;
                    }
                }
                else
                {
                    if (pDir == RoleDir.up)
                    {
                        return false;
                    }
                }
                break;
            case 18:
                if (bBridge)
                {
                    if (pDir == RoleDir.left || pDir == RoleDir.right)
                    {
                        return false;
                    }
                }
                else
                {
                    if (pDir == RoleDir.down)
                    {
                        return false;
                    }
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Each of ids 20 to 23 names one facing (right, left, down and up, in that order) that moves
    /// the player to layer 11; arriving with any other facing sets layer 9. Example: id 22 while
    /// facing down switches to 11, and while facing left switches to 9. Other ids change nothing.
    /// </summary>
    public void SetUpBridgeTilesLayer(int eventID)
    {
        if (eventID >= 20 && eventID <= 23)
        {
            PlayerControl player = PlayerControl.Instance;
            if (eventID == 20)
            {
                if (player.roleDir == RoleDir.right)
                {
                    player.ChangeMoveLayer(11);
                }
                else
                {
                    player.ChangeMoveLayer(9);
                }
            }
            else if (eventID == 21)
            {
                if (player.roleDir == RoleDir.left)
                {
                    player.ChangeMoveLayer(11);
                }
                else
                {
                    player.ChangeMoveLayer(9);
                }
            }
            else if (eventID == 22)
            {
                if (player.roleDir == RoleDir.down)
                {
                    player.ChangeMoveLayer(11);
                }
                else
                {
                    player.ChangeMoveLayer(9);
                }
            }
            else if (eventID == 23)
            {
                if (player.roleDir == RoleDir.up)
                {
                    player.ChangeMoveLayer(11);
                }
                else
                {
                    player.ChangeMoveLayer(9);
                }
            }
        }
    }
    #endregion


    #region [TimeSpaceGate]
    public bool TryTriggerTimeSpaceGateEvent(int x, int y)
    {
        // Only id 72 on layer 8 hands off to TimeSpaceMgr, passing x and the player's facing.
        if(GetNodeEvent(x,y,8) == 72)//TimeSpaceGate EventCode = 72
        {
            return TimeSpaceMgr.Instance.TryTriggerClickEvent(x, PlayerControl.Instance.roleDir);
        }
        return false;
    }

    public bool TryOpenTSUIMenu(int x, int y)
    {
        // Only id 81 on layer 8 opens the menu, and the result says whether it did.
        if (GetNodeEvent(x, y, 8) == 81)//TimeSpaceMenu EventCode = 81
        {
            TimeSpaceMgr.Instance.OpenUIMenu();
            return true;
        }
        return false;
    }

    //治疗仪交互
    public void OpenZhiliaoyiqi(int x, int y)
    {
        // While the tutorial is open, the click is forwarded to it and the tile is not checked.
        if (MonoSingleton<AddHPTutorial>.Instance != null && MonoSingleton<AddHPTutorial>.Instance.isOpen)
        {
            MonoSingleton<AddHPTutorial>.Instance.ClickOne();
            return;
        }
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 65)
        {
            Zhiliaoyiqi();
        }
    }

    /// <summary>
    /// Runs after the object is spawned: it resets the object's shaders, plays a sound, waits one
    /// second and destroys the object. It then shows a message whose callback restores input.
    /// </summary>
    IEnumerator RemoveZhiliaoyiqi(GameObject obj)
    {
        UnifiedChange.ResetShader(obj.transform);
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.CenterBolld);
        yield return new WaitForSeconds(1f);
        GameObject.Destroy(obj);
        System.Action func2 = delegate ()
        {
            GameUIControl.Instance.AllowControl();
        };
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8012"), func2);
    }

    /// <summary>
    /// Input stays off from the prompt until the prompt is declined or the coroutine's closing
    /// message is confirmed. Accepting loads the object from its bundle, restores all HP and PP in
    /// the save data and starts the removal coroutine.
    /// </summary>
    private void Zhiliaoyiqi()
    {
        GameUIControl.Instance.NotAllowControl();
        System.Action func = delegate ()
        {
            LoadResourceManager.Instance.LoadObject(GameUIType.zhiliaoyiqi.ToString() + ".unity3d", GameUIType.zhiliaoyiqi.ToString(), delegate (GameObject gu)
            {
                gu.transform.localPosition = Vector3.zero;
                gu.transform.localScale = Vector3.one;
                DataManager.I.currData.ResetAllHpAndPP();
                StartCoroutine(RemoveZhiliaoyiqi(gu));
            });
        };
        System.Action func2 = delegate ()
        {
            GameUIControl.Instance.AllowControl();
        };
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8296"), func, func2);
    }
    #endregion


    #region [NodeTransfer]
    /// <summary>
    /// Door-style transfer inside the loaded map, for id 6 only, on layer 9, outside battles and
    /// outside other transfers. Points with reachActive fire on calls with leaveActivate false; the
    /// others fire on calls with leaveActivate true, and only when the player faces mLeaveDir.
    /// Returns true once a transfer has started or ControlLevel has run, and false otherwise.
    /// </summary>
    public bool CheckNodeTransfer(int eventID, bool leaveActivate)
    {
        if (eventID != 6)
        {
            return false;
        }
        if (MonoSingleton<BattleMgr>.Instance.battling)
        {
            return false;
        }
        PlayerControl player = PlayerControl.Instance;
        if (player.bTransfer)
        {
            return false;
        }
        if (player.inLayer != 9)
        {
            return false;
        }
        TransferPoint tp = tranMar.GetTPByPoint(player.tX, player.tY);
        if (tp == null)
        {
            return false;
        }
        if (tp.reachActive && leaveActivate)
        {
            return false;
        }
        if (!tp.reachActive && !leaveActivate)
        {
            return false;
        }
        if (tp.reachActive || tp.mLeaveDir == player.roleDir)
        {
            if (!AllowChangeArea(tp.correlationPoint.gameArea))
            {
                ControlLevel(0);
                return true;
            }
            // bTransfer is set before any callback, so later calls return false until TransferEnd
            // clears it.
            player.bTransfer = true;
            int tfX = 0;
            int tfY = 0;
            DoorControl door = null;
            // Order of events: the door ahead plays its opening, and TransferStart fades in and
            // moves the player to the linked point. Objects and NPCs are swapped if the game area
            // differs. HandleDoor then opens any door behind the new position and runs the area
            // hook. HandleDoorEnd fades out and plays the door closing, and TransferEnd hides the
            // mask, clears bTransfer and checks layer 10 for a task event.
            System.Action TransferEnd = delegate
            {
                uiControl.ShowLoadMask(false);
                player.bTransfer = false;
                CheckTaskEventData(GetNodeEvent(player.tX, player.tY, 10));
            };
            System.Action TransferStart = delegate
            {
                ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.SwitchScene);
                uiControl.ShowLoadMask(true);
                areaTran.Play(TranTexType.Accsee, true, delegate
                {
                    TransferPoint corp = tp.correlationPoint;
                    tranMar.SetArea(corp);
                    // A linked point flagged isQuickReturnPos becomes the save's quick return
                    // position, built from that point's first map position.
                    if (corp.isQuickReturnPos)
                    {
                        FastTravelPoint rp = CreateFastTravelPoint(corp);
                        DataManager.I.currData.quickRetuenPos = rp;
                    }
                    MapPoint mp = corp.GetEnterPos();
                    player.SetRolePoint(mp.x, mp.y);
                    player.SetDirection(corp.mEnterDir);

                    System.Action HandleDoorEnd = delegate
                    {
                        areaTran.Play(TranTexType.Accsee, false, delegate
                        {
                            areaTran.ShowPanel(false);
                            if (door != null)
                            {
                                door.Play(false, false, delegate
                                {
                                    TransferEnd(); ;
                                });
                            }
                            else
                            {
                                TransferEnd();
                            }
                        });
                    };
                    System.Action HandleDoor = delegate
                    {
                        if (door != null)
                            door.CloseDoor();

                        int bkX = 0;
                        int bkY = 0;
                        player.GetBackPoint(out bkX, out bkY);
                        door = DoorManager.Instance.GetDoorCtrlInPoint(bkX, bkY);
                        if (door != null)
                        {
                            door.OpenDoor();
                        }
                        if (changeAreacb != null)
                        {
                            changeAreacb(tp.gameArea, corp.gameArea, HandleDoorEnd);
                        }
                        else
                        {
                            HandleDoorEnd();
                        }
                    };
                    // NPC loading gates HandleDoor, while object loading runs alongside and is not
                    // awaited.
                    if (corp.gameArea != tp.gameArea)
                    {
                        DestroyAreaMutObj(tp.mapArea, tp.gameArea);
                        roleMar.DestroyAreaNPC(tp.mapArea, tp.gameArea);
                        if (player.henchman != null)
                        {
                            player.henchman.ApproachRole(player);
                        }
                        LoadAreaMutObj(corp.mapArea, corp.gameArea, delegate
                        {
                        });
                        roleMar.LoadAreaNPC(corp.mapArea, corp.gameArea, delegate
                        {
                            HandleDoor();
                        });
                    }
                    else
                    {
                        HandleDoor();
                    }
                });
            };
            player.GetForwardPoint(out tfX, out tfY);
            door = DoorManager.Instance.GetDoorCtrlInPoint(tfX, tfY);
            AreaTransition areaT = AreaTransition.Instance;
            areaT.ShowPanel(true);
            if (door != null)
            {
                door.Play(true, true, delegate
                {
                    TransferStart();
                });
            }
            else
            {
                TransferStart();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Transfer that loads another map, for id 19 only, with the same gating as CheckNodeTransfer.
    /// After the fade-in it saves game data, clears the current area's objects and NPCs, calls
    /// SetArea, loads the destination map and the new area's objects and NPCs, and places the
    /// player. It advances the loading bar to 0.33, 0.66 and 1, runs the area hook and finishes in
    /// FinishLoadPlay.
    /// </summary>
    public bool CheckNodeTransferX(int eventID, bool leaveActivate)
    {
        if (eventID != 19)
        {
            return false;
        }
        if (MonoSingleton<BattleMgr>.Instance.battling)
        {
            return false;
        }
        PlayerControl player = PlayerControl.Instance;
        if (player.bTransfer)
        {
            return false;
        }
        if (player.inLayer != 9)
        {
            return false;
        }
        TransferPointX tp = tranMar.GetTPByPointX(player.tX, player.tY);
        if (tp == null)
        {
            return false;
        }
        if (tp.reachActive && leaveActivate)
        {
            return false;
        }
        if (!tp.reachActive && !leaveActivate)
        {
            return false;
        }
        if (tp.reachActive || tp.mLeaveDir == player.roleDir)
        {
            if (!AllowChangeArea(tp.correlationPointX.gameArea))
            {
                ControlLevel(0);
                return true;
            }
            player.bTransfer = true;
            uiControl.NotAllowControl();
            // Input is disabled before the fade and restored in FinishLoadPlay, before that
            // method's fade-out.
            areaTran.ShowPanel(true);
            ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.SwitchScene);
            uiControl.ShowLoadMask(true);
            areaTran.Play(TranTexType.Accsee, true, delegate
            {
                uiControl.ShowLoading(true);
                areaTran.ShowPanel(false);
                DataManager.I.TrySaveGameData(delegate
                {
                    // These calls use the area TransferManager holds before the SetArea below, so
                    // they have to run first.
                    DestroyAreaMutObj();
                    roleMar.DestroyCurrAreaNPC();
                    TransferPointX corp = tp.correlationPointX;
                    tranMar.SetArea(corp);
                    if (corp.isQuickReturnPos)
                    {
                        FastTravelPoint rp = CreateFastTravelPoint(corp);
                        DataManager.I.currData.quickRetuenPos = rp;
                    }
                    uiControl.PlayLoading(0.33f);
                    LoadResourceManager.Instance.LoadMapByAName(corp.mapArea, delegate
                    {
                        uiControl.PlayLoading(0.66f);
                        LoadAreaMutObj(corp.mapArea, corp.gameArea, delegate
                        {
                        });
                        roleMar.LoadAreaNPC(corp.mapArea, corp.gameArea, delegate
                        {
                            MapPoint mp = corp.GetEnterPos();
                            player.SetRolePoint(mp.x, mp.y);
                            player.SetDirection(corp.mEnterDir);
                            uiControl.PlayLoading(1f);
                            if (changeAreacb != null)
                            {
                                changeAreacb(tp.gameArea, corp.gameArea, delegate
                                {
                                    StartCoroutine(FinishLoadPlay());
                                });
                            }
                            else
                            {
                                StartCoroutine(FinishLoadPlay());
                            }
                        });
                    });
                });
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits until the loading bar stops playing, plus 0.1 seconds, then hides the loading screen,
    /// restores input and fades out. bTransfer is cleared and layer 10 checked only after the fade.
    /// </summary>
    IEnumerator FinishLoadPlay()
    {
        while (uiControl.IsLdPlaying)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        PlayerControl player = PlayerControl.Instance;
        areaTran.ShowPanel(true);
        uiControl.ShowLoading(false);
        uiControl.AllowControl();
        areaTran.Play(TranTexType.Accsee, false, delegate
        {
            uiControl.ShowLoadMask(false);
            player.bTransfer = false;
            areaTran.ShowPanel(false);
            CheckTaskEventData(GetNodeEvent(player.tX, player.tY, 10));
        });
    }
    #endregion


    #region [FastTravel]
    /// <summary>
    /// Builds a return point in the transfer point's own area from the first entry of mapPosList,
    /// facing down, so mapPosList must not be empty.
    /// </summary>
    FastTravelPoint CreateFastTravelPoint(TransferPoint tp)
    {
        FastTravelPoint ftp = new FastTravelPoint();
        ftp.mapArea = tp.mapArea;
        ftp.gameArea = tp.gameArea;
        ftp.roleDir = RoleDir.down;
        MapPoint mp = tp.mapPosList[0];
        ftp.x = mp.x;
        ftp.y = mp.y;
        return ftp;
    }

    /// <summary>
    /// Hides the menu, disables input, fades in and runs handle. It loads the target map only if it
    /// differs from the current one, then FastTravelFinish places the player.
    /// </summary>
    public void FastTravel(FastTravelPoint ftp, System.Action handle, System.Action fl = null)
    {
        Panel_Main.Instance.HideMenuQuick(false);
        uiControl.NotAllowControl();
        areaTran.ShowPanel(true);
        areaTran.Play(TranTexType.Fly, true, delegate
        {
            if (handle != null)
            {
                handle();
            }
            if (ftp.mapArea == tranMar.currMapArea)
            {
                FastTravelFinish(ftp, fl);
            }
            else
            {
                LoadResourceManager.Instance.LoadMapByAName(ftp.mapArea, delegate
                {
                    FastTravelFinish(ftp, fl);
                });
            }
        });
    }

    /// <summary>
    /// Puts the player at the travel point on layer 9, idle and not swimming, and resets the run
    /// button. A point in the current game area only updates the area. A point in another area
    /// swaps objects and NPCs, and the fade-out waits for the NPC load. fl runs after the fade-out
    /// and the input restore.
    /// </summary>
    void FastTravelFinish(FastTravelPoint ftp, System.Action fl)
    {
        PlayerControl player = PlayerControl.Instance;
        player.ChangeMoveLayer(9);
        player.SetRolePoint(ftp.x, ftp.y);
        player.SetDirection(ftp.roleDir);
        player.ChangePlayState(PlayState.idle);
        player.bSwim = false;
        Panel_Control.Instance.ResetRunBtn(false);

        System.Action hdfl = delegate
        {
            areaTran.Play(TranTexType.Fly, false, delegate
            {
                areaTran.ShowPanel(false);
                uiControl.AllowControl();
                if (fl != null)
                {
                    fl();
                }
            });
        };
        if (ftp.gameArea == tranMar.currGameArea)
        {
            tranMar.SetArea(ftp.mapArea, ftp.gameArea);
            hdfl();
        }
        else
        {
            DestroyAreaMutObj();
            RoleManager.Instance.DestroyCurrAreaNPC();
            tranMar.SetArea(ftp.mapArea, ftp.gameArea);
            LoadAreaMutObj(ftp.mapArea, ftp.gameArea, delegate
            {
            });
            RoleManager.Instance.LoadAreaNPC(ftp.mapArea, ftp.gameArea, delegate
            {
                hdfl();
            });
        }
    }
    #endregion
    
    #region [OtherFieldNodeEvent]
    /// <summary>
    /// Result codes: 2 when the player is not on layer 9 or the id is outside 51 to 54; 1 when the
    /// facing matches the id and the coordinate has been moved one tile on; 0 when the facing does
    /// not match. Example: id 51 while facing up at (5, 7) sets y to 8 and returns 1, while facing
    /// left returns 0 and leaves (5, 7) unchanged.
    /// </summary>
    public int CheckJumpInPoint(RoleDir roleDir, int eventID, ref int x, ref int y)
    {
        if (PlayerControl.Instance.inLayer != 9)
        {
            return 2;
        }
        if (eventID < 51 || eventID > 54)
        {
            return 2;
        }
        switch (eventID)
        {
            case 51:
                if (roleDir == RoleDir.up)
                {
                    y = y + 1;
                    return 1;
                }
                return 0;
            case 52:
                if (roleDir == RoleDir.down)
                {
                    y = y - 1;
                    return 1;
                }
                return 0;
            case 53:
                if (roleDir == RoleDir.left)
                {
                    x = x - 1;
                    return 1;
                }
                return 0;
            case 54:
                if (roleDir == RoleDir.right)
                {
                    x = x + 1;
                    return 1;
                }
                return 0;

        }
        return 2;
    }

    /// <summary>
    /// Reads layer 8 at the given tile and shifts the coordinates by one tile for ids 59 to 62: y
    /// up, y down, x down and x up, in that order. Other ids leave the coordinates unchanged.
    /// </summary>
    public void CheckOffset(ref int x, ref int y)
    {
        int eID = GetNodeEvent(x, y, 8);
        switch (eID)
        {
            case 59:
                y = y + 1;
                break;
            case 60:
                y = y - 1;
                break;
            case 61:
                x = x - 1;
                break;
            case 62:
                x = x + 1;
                break;
        }
    }
    #endregion
    

    /// <summary>
    /// Uses the same codes as CheckJumpInPoint: 2 means not handled, 1 means allowed with a swim
    /// change, and 0 means blocked. Id 25 ends swimming and returns 1 only while swimming,
    /// otherwise 2. Id 26 returns 2 while swimming, returns 1 when bAllowSwim is set (consuming it
    /// and setting bSwim), and returns 0 otherwise.
    /// </summary>
    public int SwitchMoveCheck(int eventID)
    {
        if (PlayerControl.Instance.inLayer != 9)
        {
            return 2;
        }
        if (eventID < 25 || eventID > 26)
        {
            return 2;
        }
        PlayerControl player = PlayerControl.Instance;
        if (eventID == 25)
        {
            if (player.bSwim)
            {
                player.bSwim = false;
                player.ChangePlayState(PlayState.idle);
                return 1;
            }
            return 2;
        }
        else if (eventID == 26)
        {
            if (player.bSwim)
            {
                return 2;
            }
            if (bAllowSwim)
            {
                bAllowSwim = false;
                player.bSwim = true;
                return 1;
            }
            return 0;
        }
        return 2;
    }

    //钓鱼区判断
    public bool AllowFishingAction()
    {
        // True only when the player is not swimming, the player's tile holds 25 on layer 7 or 3 on
        // layer 11, and the faced tile holds 26 on layer 7. Facing up increases y and facing down
        // decreases it, as in CheckJumpInPoint. A nullDir facing returns false.
        PlayerControl player = PlayerControl.Instance;
        if (!player.bSwim)
        {

            int fX = player.tX;
            int fY = player.tY;
            bool isNodeSiteNonet = false;
            if (GetNodeEvent(fX ,fY , 7) == 25) {
                isNodeSiteNonet = true;
            }
            if (!isNodeSiteNonet && GetNodeEvent(fX, fY, 11) == 3)
            {
                isNodeSiteNonet = true;
            }
            if (isNodeSiteNonet)
            { 
                switch (player.roleDir)
                {
                    case RoleDir.nullDir:
                        return false;
                    case RoleDir.left:
                        fX--;
                        break;
                    case RoleDir.right:
                        fX++;
                        break;
                    case RoleDir.up:
                        fY++;
                        break;
                    case RoleDir.down:
                        fY--;
                        break;
                }
                return GetNodeEvent(fX, fY, 7) == 26;
            }
        }
        return false;
    }


    /// <summary>
    /// Prompts only when the tile holds 26 on layer 7 and the player is not swimming. With item
    /// 3048, a confirmed prompt plays the animation, grants bAllowSwim and steps the player one
    /// tile forward, so SwitchMoveCheck consumes the permission on that step; the swim state is set
    /// when the move ends. Without the item, a message is shown instead.
    /// </summary>
    public void AskWaterToSwim(int x, int y)
    {
        int fcType2 = GetNodeEvent(x, y, 7);
        if (fcType2 == 26)
        {
            PlayerControl player = PlayerControl.Instance;
            if (!player.bSwim)
            {
                if (DataManager.I.currData.HasItem(3048))
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k111003"), delegate
                    {
                        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.SpecialDiving);
                        uiControl.PlayMutAnim(MutAnimType.Surf, delegate
                        {
                            bAllowSwim = true;
                            MoveCtrlNode node = new MoveCtrlNode();
                            node.moveDatas.Add(new MoveCtrlData(player.roleDir, 1, 0.1f));
                            uiControl.NotAllowControl();
                            player.StartMove(node, delegate
                            {
                                player.ChangePlayState(PlayState.swim);
                                uiControl.AllowControl();
                            });
                        });
                    },
                    delegate
                    {
                    });
                    return;
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k111013"), delegate
                    {
                    });
                }
            }
        }
    }

    /// <summary>
    /// Applies to id 26 on layer 9 while not swimming. With item 3048 it grants bAllowSwim and sets
    /// a one-time moveFinish that switches to the swim state, returning false so the move goes
    /// ahead. Without the item it shows a message and returns true. Every other case returns false.
    /// </summary>
    public bool WalkToSwim(int eventID)
    {
        if (PlayerControl.Instance.inLayer != 9)
        {
            return false;
        }
        if (eventID == 26)
        {
            PlayerControl player = PlayerControl.Instance;
            if (!player.bSwim)
            {
                if (DataManager.I.currData.HasItem(3048))
                {
                    bAllowSwim = true;
                    player.moveFinish = delegate
                    {
                        player.ChangePlayState(PlayState.swim);
                        player.moveFinish = null;
                    };
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k111013"), delegate
                    {
                    });
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Chains callbacks: fade in, destroy the current area's NPCs and objects, load the target map
    /// only if it differs, call SetArea, load NPCs and then objects, and place the player at the
    /// nearest born point facing down on layer 9. It then fades out, runs callback, restores HP and
    /// PP, restores input and clears goingToBornPoint. With no born point it logs a warning and
    /// only restores input, without running callback.
    /// </summary>
    public void ForceToBornPoint(System.Action callback = null)
    {
        BornPoint p = MonoSingleton<BornPointMgr>.Instance.GetNearest();
        GameUIControl.Instance.NotAllowControl();
        if (p != null)
        {
            goingToBornPoint = true;
            AreaTransition at = AreaTransition.Instance;
            TransferManager tMgr = TransferManager.Instance;
            RoleManager rMgr = RoleManager.Instance;
            MapAreaType curMap = tMgr.currMapArea;
            GameAreaType curArea = tMgr.currGameArea;
            MapAreaType toMap = p.map;
            GameAreaType toArea = p.area;
            PlayerControl player = PlayerControl.Instance;
            System.Action fadeOutEnd = delegate
            {
                if (callback != null)
                {
                    callback();
                }
                DataManager.I.currData.ResetAllHpAndPP();
                GameUIControl.Instance.AllowControl();
                if (Panel_Main.Instance != null)
                {
                    Panel_Main.Instance.TryFolding(true);
                }
                at.ShowPanel(false);
                if (Panel_Control.Instance != null)
                {
                    Panel_Control.Instance.ResetRunBtn(false);
                }
                player.bSwim = false;
                goingToBornPoint = false;
            };
            System.Action setPlayerPos = delegate
            {
                player.SetDirection(RoleDir.down);
                player.ChangeMoveLayer(9);
                player.SetRolePoint(p.x, p.y);
                player.ChangePlayState(PlayState.idle);
                if (player.henchman != null)
                {
                    player.henchman.ApproachRole(player);
                }
                at.Play(TranTexType.Accsee, false, fadeOutEnd);
            };
            System.Action loadNPCEnd = delegate
            {
                LoadAreaMutObj(toMap, toArea, setPlayerPos);
            };
            System.Action loadMapEnd = delegate
            {
                tMgr.SetArea(toMap, toArea);
                rMgr.LoadAreaNPC(toMap, toArea, loadNPCEnd);
            };
            System.Action fadeInEnd = delegate
            {
                rMgr.DestroyAreaNPC(curMap, curArea);
                DestroyAreaMutObj(curMap, curArea);
                // The same map skips the map load and goes straight to SetArea.
                if(curMap == toMap)
                {
                    loadMapEnd();
                }
                else
                {
                    LoadResourceManager.Instance.LoadMapByAName(toMap, loadMapEnd);
                }
            };
            at.ShowPanel(true);
            at.Play(TranTexType.Accsee, true, fadeInEnd);
        }
        else
        {
            Debug.LogWarning("[Error] find nearest born point failed...");
            GameUIControl.Instance.AllowControl();
        }
    }

    /// <summary>
    /// Compares GetOddsInArea(gArea, true) with a draw scaled to 0 to 100. On success, rare is set
    /// when the current week matches; on failure, the odds are replaced by GetOddsInArea(gArea,
    /// false). A second draw between 0 and 1 must then be at or below the odds, and the odds must
    /// be positive. Example: first odds of 5 against a draw of 0.5 (50) fail, so the second odds,
    /// say 0.3, are compared with a fresh draw. A battle starts only if AI settings exist for the
    /// chosen id.
    /// </summary>
    public void CheckAreaBattle(int fcType, FightSceneType st)
    {
        GameAreaType gArea = TransferManager.Instance.currGameArea;
        PokemonMgr mgr = PokemonMgr.Instance;
        float o;
        bool m = isTrueWeek = mgr.IsCurrentWeek(gArea, date);
        o = mgr.GetOddsInArea(gArea, true);
        if ((o >= UnityEngine.Random.value * 100f))
        {
            if (m)
                rare = true;
        }
        else
        {
            o = mgr.GetOddsInArea(gArea, false);
        }
        float p = UnityEngine.Random.value;
        if (o > 0 && p <= o)
        {
            int id = 0;
            id = mgr.GetPokemonAIInArea(gArea, rare, fcType);
            PokemonAISettings pAI = mgr.GetPokemonAISettings(id);
            if (pAI != null)
            {
                BattleMgr battleMgr = MonoSingleton<BattleMgr>.Instance;
                battleMgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
                
                battleMgr.AddPlayer(BattlePlayer.GenerateAIPlayer(new List<int> { id }, rare, false));
                battleMgr.StartBattle(BattleMode.FieldMonster, st);
            }
        }
    }

    /// <summary>
    /// Id 63 on layer 8 only shows a message.
    /// </summary>
    public void LanSysOpen(int x, int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 63)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k500015"));            
            return;
        }
    }

    /// <summary>
    /// Ids 50 to 52 on layer 8 each open one panel. OpenGame disables input and shows the money
    /// panel once the panel has loaded.
    /// </summary>
    public void GameCenterPlay(int x, int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 50)
        {
            OpenGame(GameUIType.Panel_SlotMachine);
        }
        else if(eid == 51)
        {
            OpenGame(GameUIType.Panel_FiveColorBead);
        }
        else if (eid == 52)
        {
            OpenGame(GameUIType.Panel_DigTheChest);
        }
    }

    private void OpenGame(GameUIType type)
    {
        GameUIControl.Instance.NotAllowControl();
        GameUIControl.Instance.LoadUINP(type, delegate (GameObject gu)
            {
                UISingleton<Panel_Money>.Instance.Show(true);

            });
    }

    /// <summary>
    /// Opens the store only when the static openFunctionUI hook is set.
    /// </summary>
    public void OpenPokeStore(int x, int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 64 && UIDialogMenu.openFunctionUI != null)
        {
            UIDialogMenu.openFunctionUI(FunctionUIs.PokeStore);
        }
    }

    /// <summary>
    /// Reads layer 8 and opens the challenge panel with a type string chosen by id. Ids 66, 67, 69
    /// and 71 require a save flag, ids 73 and 74 require IsHavePkms on a fixed id list, and ids 68
    /// and 70 open without any check. A failed check shows a message, or opens a dialog for id 71.
    /// Unlisted ids do nothing.
    /// </summary>
    public void CelestialMonsterChallange(int x, int y)
    {
        int eventId = GetNodeEvent(x, y, 8);
        GameData data = DataManager.I.currData;
        switch (eventId)
        {
            case 66:
                if (data.isChallangeWindCelestialMonster)
                {
                    LoadCelestialMonsterChallangeUI("Fire");
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6076"));
                }
                break;
            case 67:
                if (data.isChallangeWoodCelestialMonster)
                {
                    LoadCelestialMonsterChallangeUI("Water");
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6077"));
                }
                break;
            case 68:
                LoadCelestialMonsterChallangeUI("Wood");
                break;
            case 69:
                if (data.isChallangeWaterCelestialMonster)
                {
                    LoadCelestialMonsterChallangeUI("Wind");
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k6078"));
                }
                break;
            case 70:
                LoadCelestialMonsterChallangeUI("Machine");
                break;
            case 71://雷神挑战
                if (data.canChallangeThunderCelestialMonster)
                {
                    LoadCelestialMonsterChallangeUI("Thunder");
                }
                else
                {
                    MonoSingleton<UIDialogMenu>.Instance.Open(40345);
                }
                break;
            case 73:
                int[] pkms = new int[] { 10070,10071,10072,10073,10089 ,10108 };
                if (data.IsHavePkms(pkms))
                {
                    LoadCelestialMonsterChallangeUI("Soil");
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k21403"));
                }
                break;
            case 74: //摔跤比赛
                int[] pkms1 = new int[] { 10070, 10071, 10072, 10073, 10089, 10108 , 10127 };
                if (data.IsHavePkms(pkms1))
                {
                    LoadCelestialMonsterChallangeUI("Wrestle");
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k21636"));
                }
                break;
        }
    }

    /// <summary>
    /// Static, so it can be called without an instance. After the panel loads, it waits until
    /// Panel_CelestialMonstersChallange.Instance exists before initializing the panel with type.
    /// </summary>
    public static void LoadCelestialMonsterChallangeUI(string type)
    {
        System.Func<bool> findUI = delegate ()
        {
            return Panel_CelestialMonstersChallange.Instance != null;
        };
        System.Action findUIEnd = delegate ()
        {
            Panel_CelestialMonstersChallange.Instance.InitChallangePanel(type);
        };
        System.Action<GameObject> loadCbFun = delegate (GameObject go)
        {
            LogicHelper.WaitUntil(findUI, findUIEnd);
        };
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_CelestialMonstersChallange, loadCbFun);
    }

    /// <summary>
    /// Input is disabled in the load callback, after the panel exists.
    /// </summary>
    public void OpenCompositionPokemonPanel(int x, int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 208)
        {
            GameUIControl.Instance.LoadUINP(GameUIType.Panel_pokemonCompositing, delegate (GameObject go)
            {
                GameUIControl.Instance.NotAllowControl();
            });
        }
    }

    /// <summary>
    /// For id 210 it hides the mask under the seventh entry of verList, sets two flags and opens
    /// the backpack, then shows the money panel once the backpack has loaded.
    /// </summary>
    public void OpenItemComposition(int x, int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 210)
        {
            Panel_Main.Instance.verList[6].transform.Find("mask").gameObject.SetActive(false);
            DataManager.I.currData.isCanClickTiaoheBtn = true;
            Panel_Backpack.OpenBPrec = true;
            GameUIControl.Instance.LoadUINP(GameUIType.Panel_Backpack, delegate (GameObject go)
            {
                UISingleton<Panel_Money>.Instance.Show(true);

            });
        }
        
    }
    /// <summary>
    /// Only id 82 on layer 8 reaches FruitLandMgr.
    /// </summary>
    public void ClickFruitTreeOrLand(int x , int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid != 82)
        {
            return;
        }
            FruitLandMgr.TryClickFruitLand();
        
    } 
    /// <summary>
    /// Opens the panel only when at least one pokemon qualifies; otherwise it shows a message.
    /// </summary>
    public void OpenSuperEvolutionPanel(int x, int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 209)
        {
            if (CountSuperEvolution() > 0)
            {
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_SuperEvolution, delegate (GameObject go)
                {
                    GameUIControl.Instance.NotAllowControl();
                });
            }
            else
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k900034"));
            }
        }
    }
    public int CountSuperEvolution()
    {
        return SuperEvolutionDataManager.GetSuperEvolvablePkms().Count;
    }
    /// <summary>
    /// Id 80 on layer 8 opens the start panel and calls Show with fixed flags.
    /// </summary>
    public void OpenPokemonChoasBattle(int x, int y)
    {
        int eid = GetNodeEvent(x, y, 8);
        if (eid == 80)
        {
            GameUIControl.Instance.LoadUINP(GameUIType.Panel_PokemonChoasBattleStart, delegate (GameObject go)
            {
                go.GetComponent<Panel_PokemonChoasBattleStart>().Show(true, false, false);
            });
        }
    }
    #region [newGame]
    /// <summary>
    /// Static: writes a fixed starting position, facing, layer 9 and idle state into gd without
    /// touching the live player or the scene.
    /// </summary>
    public static void LetPlayerGoHome(GameData gd)
    {
        gd.mapType = MapAreaType.TM_Wood;
        gd.areaType = GameAreaType.WO_T1;
        gd.x = 30;
        gd.y = 14;
        gd.direction = RoleDir.down;
        gd.inLayer = 9;
        gd.playState = PlayState.idle;
    }
    #endregion

    /// <summary>
    /// Hook run during transfers with the previous and the new game area. cb continues the
    /// transition (fade-out, mask removal, clearing bTransfer), so a transfer finishes only if the
    /// hook calls cb.
    /// </summary>
    public delegate void ChangeAreaFCB(GameAreaType rcArea, GameAreaType currArea, System.Action cb);
}

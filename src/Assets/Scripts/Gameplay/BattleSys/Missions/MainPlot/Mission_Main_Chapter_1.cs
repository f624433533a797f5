/*
 * Scripted steps of a run of main-story missions, one Mission subclass per step, each started
 * through HandleParam. Most steps lock player input, take the NPC from a BattleMissionParam, clear
 * its task sign, turn it toward the player and open the pickup dialog. Control then moves through
 * chained callbacks: each dialog, walk, door, battle or transfer calls the next ProcedureNN
 * instead of returning. The last procedure usually edits NPCLoadData entries in
 * DataManager.I.currData to place, show, hide or arm NPCs, often giving one of them the id from
 * GetNextMainMissionId, then calls SetState(3) and AllowControl. Other steps read a MissionPass or
 * PickItem parameter instead, and Mission_M_52_2 also holds a static update pass over saved
 * mission data.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// After the pickup dialog, this step rewrites load data for two NPCs and walks the player into a
/// map transfer. It waits for the transfer to finish, walks further, and then opens the dialog of
/// the NPC found by key k10057.
/// </summary>
public class Mission_M_49_1 : Mission
{
    private NPCBase kevin;
    private PlayerControl player;
    /// <summary>
    /// mp must be a BattleMissionParam, because the as-cast gives null for any other type and
    /// reading npc then throws. Input stays locked from here until the move callback in Procedure03
    /// calls AllowControl.
    /// </summary>
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        kevin = (mp as BattleMissionParam).npc;
        kevin.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        kevin.TowardToRole(player);
        // Procedure02 runs only as the callback passed to Open, so nothing after this point
        // happens until that callback fires.
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // These edits change the entries held in DataManager.I.currData, not live NPC objects.
        // k10057 gets the next main mission id, battle-and-send state and a ContinueM sign, while
        // k10059 is only placed in MA_T1_H1_L1 and activated.
        var ld = DataManager.I.currData.GetTaskNPCLoadData("k10057");
        ld.areaType = GameAreaType.MA_T1_H1_L1;
        ld.loadState = LoadState.LoadAndActive;
        ld.missionId = GetNextMainMissionId();
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.taskSignType = TaskSignType.ContinueM;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10059");
        ld.areaType = GameAreaType.MA_T1_H1_L1;
        ld.loadState = LoadState.LoadAndActive;

        // kevin is set to DoNotBattle and the state is set to 3 before the scripted walk starts,
        // not after it ends.
        kevin.loadData.battleState = NPCBattleState.DoNotBattle;
        SetState(3);
        MoveCtrlNode node = new MoveCtrlNode();
        // The path goes 7 tiles right, then 2 up, and each entry takes 0.1f as its third argument.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 7, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
        player.StartMove(node, () =>
        {
            // After the walk, node 6 is checked for a transfer. Procedure03 is handed to WaitUntil
            // with a condition on player.bTransfer, so it is held back while that flag stays true.
            MapManager.Instance.CheckNodeTransfer(6, true);
            LogicHelper.WaitUntil(() => { return !player.bTransfer; }, Procedure03);
        });
    }
    void Procedure03()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 6, 0.1f));
        player.StartMove(node, () =>
        {
            GameUIControl.Instance.AllowControl();
            // Input comes back before the dialog opens. The NPC is looked up by key only now,
            // after the transfer and the 6-tile walk, rather than being stored earlier.
            NPCBase taobo = RoleManager.Instance.GetNPCByNameKey("k10057");
            MonoSingleton<UIDialogMenu>.Instance.Open(taobo);
        });
    }
}
/// <summary>
/// This step is short: after the pickup dialog, the NPC stops offering battle, the state becomes 3
/// and input is returned, and no other load data changes.
/// </summary>
public class Mission_M_49_2 : Mission
{
    private NPCBase taobo;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        taobo = (mp as BattleMissionParam).npc;
        taobo.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        taobo.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        taobo.loadData.battleState = NPCBattleState.DoNotBattle;
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// The step reacts to a battle result, so mp must be a MissionPass, since the direct cast throws on
/// any other type. Only the pass branch moves the story on. On failure, only the failure dialog
/// shows and input returns, and SetState is not called.
/// </summary>
public class Mission_M_49_3 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        MissionPass obj = (MissionPass)mp;
        if (obj.pass)
        {
            MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, () =>
            {
                // The NPC is found by key inside the dialog callback. It gets the next main
                // mission id through its loadData, and its FinishM sign goes on through
                // AddTaskSign.
                NPCBase kevin = RoleManager.Instance.GetNPCByNameKey("k10057");
                kevin.loadData.missionId = GetNextMainMissionId();
                kevin.loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
                kevin.AddTaskSign(TaskSignType.FinishM);
                SetState(3);
                GameUIControl.Instance.AllowControl();
            });
        }
        else
        {
            MonoSingleton<UIDialogMenu>.Instance.Open(failureDialogId, () =>
            {
                GameUIControl.Instance.AllowControl();
            });
        }
    }
}
/// <summary>
/// This step opens like Mission_M_49_2, but afterwards it hands the next main mission to the live
/// NPC with key k10059 instead of only closing the step.
/// </summary>
public class Mission_M_49_4 : Mission
{
    private NPCBase taobo;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        taobo = (mp as BattleMissionParam).npc;
        taobo.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        taobo.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        taobo.loadData.battleState = NPCBattleState.DoNotBattle;
        // The mission id and battle state go into the found NPC's loadData, and its FinishM sign
        // is added on the object itself.
        NPCBase npc = RoleManager.Instance.GetNPCByNameKey("k10059");
        npc.loadData.missionId = GetNextMainMissionId();
        npc.loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npc.AddTaskSign(TaskSignType.FinishM);
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// After the pickup dialog, the NPC turns up and leaves through the door in front of it if one
/// exists. Its data and two other NPCs are then moved to area MA_T1_H1_L2.
/// </summary>
public class Mission_M_50_1 : Mission
{
    private NPCBase kim;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        kim = (mp as BattleMissionParam).npc;
        kim.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        kim.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // kim turns up before GetForwardPoint, so x and y give the tile in that new facing. Both
        // branches hide kim and call Procedure03 exactly once.
        kim.SetDirection(RoleDir.up);
        int x, y;
        kim.GetForwardPoint(out x, out y);
        DoorControl door = DoorManager.Instance.GetDoorCtrlInPoint(x, y);
        if (door != null)
        {
            // With a door, Play(true, ...) runs first and kim is hidden in its callback.
            // Play(false, ...) runs next, and Procedure03 follows from that second callback, so
            // the data changes wait for both door plays.
            door.Play(true, false, () =>
            {
                kim.gameObject.SetActive(false);
                door.Play(false, false, () =>
                {
                    Procedure03();
                });
            });
        }
        else
        {
            kim.gameObject.SetActive(false);
            Procedure03();
        }
    }
    void Procedure03()
    {
        // kim's object is already inactive at this point, so only its load data changes: the next
        // main mission id and area MA_T1_H1_L2. k10007 and k10006 are placed and activated in that
        // same area.
        kim.loadData.missionId = GetNextMainMissionId();
        kim.loadData.areaType = GameAreaType.MA_T1_H1_L2;
        
        var ld = DataManager.I.currData.GetTaskNPCLoadData("k10007");
        ld.areaType = GameAreaType.MA_T1_H1_L2;
        ld.loadState = LoadState.LoadAndActive;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10006");
        ld.areaType = GameAreaType.MA_T1_H1_L2;
        ld.loadState = LoadState.LoadAndActive;
        
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// The three NPCs are found by key in the current area, and mp is not read at all.
/// </summary>
public class Mission_M_50_2 : Mission
{
    private NPCBase kim;
    private NPCBase darkelu;
    private NPCBase martha;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        // The three searches are nested, and each starts in the completion callback of the one
        // before. Procedure00 is reached only through the third completion callback, so no
        // procedure runs before all three searches have finished.
        FindNPCInCurrArea((npc) =>
        {
            kim = npc;
        },
        "k10059", () =>
        {
            FindNPCInCurrArea((npc) =>
            {
                darkelu = npc;
            }, "k10007", () =>
            {
                FindNPCInCurrArea((npc) =>
                {
                    martha = npc;
                }, "k10006", () =>
                {
                    Procedure00();
                });
            });
        });
    }

    void Procedure00()
    {
        // This plays the mark from GetExcalmatoryMark on the player, and Procedure01 runs from its
        // callback.
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure01);
    }

    void Procedure01()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 4, 0.1f));
        // The left distance is player.tX - kim.tX - 1. For player.tX 12 and kim.tX 8 the player
        // takes 3 steps, one short of the 4-column gap, and a gap of 1 gives 0 steps.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - kim.tX - 1, 0.1f));
        player.StartMove(node, Procedure02);
    }
    void Procedure02()
    {
        player.SetDirection(RoleDir.up);
        // The player faces up before the dialog, and the dialog callback starts the story battle.
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03);
    }
    void Procedure03()
    {
        // Procedure04 is the callback handed to StartStroyBattle, so the rest of the script
        // continues from there.
        StartStroyBattle(Procedure04);
    }
    void Procedure04()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 6, 0.1f));
        // martha and darkelu start walking at the same time. Only darkelu's completion leads on to
        // Procedure05, while martha's completion only hides martha, so Procedure05 does not wait
        // for martha's walk.
        martha.StartMove(node, Procedure04X);

        node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 6, 0.1f));
        darkelu.StartMove(node, Procedure05);
    }
    void Procedure04X()
    {
        martha.gameObject.SetActive(false);
    }
    void Procedure05()
    {
        darkelu.gameObject.SetActive(false);
        // Both walkers are set to DoNotLoad in their load data. kim keeps its object and gets the
        // next main mission with an AcceptM sign.
        martha.loadData.loadState = LoadState.DoNotLoad;
        darkelu.loadData.loadState = LoadState.DoNotLoad;

        kim.loadData.missionId = GetNextMainMissionId();
        kim.AddTaskSign(TaskSignType.AcceptM);
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_51_1 : Mission
{
    private NPCBase kim;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        kim = (mp as BattleMissionParam).npc;
        kim.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        kim.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        kim.loadData.battleState = NPCBattleState.DoNotBattle;
        // kim only stops offering battle. k10060 is placed in MA_T1_H5_L1, activated, and given
        // the next main mission with a FinishM sign.
        var ld = DataManager.I.currData.GetTaskNPCLoadData("k10060");
        ld.areaType = GameAreaType.MA_T1_H5_L1;
        ld.loadState = LoadState.LoadAndActive;
        ld.missionId = GetNextMainMissionId();
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.taskSignType = TaskSignType.FinishM;
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_51_2 : Mission
{
    private NPCBase manlin;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        manlin = (mp as BattleMissionParam).npc;
        manlin.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        manlin.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // k10059's entry is set to DoNotLoad, while manlin keeps the next main mission id. After
        // SetState(3) and AllowControl, manlin's own dialog opens.
        var ld = DataManager.I.currData.GetTaskNPCLoadData("k10059");
        ld.loadState = LoadState.DoNotLoad;
        manlin.loadData.missionId = GetNextMainMissionId();
        SetState(3);
        GameUIControl.Instance.AllowControl();
        MonoSingleton<UIDialogMenu>.Instance.Open(manlin);
    }
}
public class Mission_M_52_1 : Mission
{
    private NPCBase manlin;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        // Unlike most steps here, manlin's task sign is not removed before the dialog.
        manlin = (mp as BattleMissionParam).npc;
        Procedure01();
    }
    void Procedure01()
    {
        manlin.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // k10059 is placed in MA_T1_H2_L1 with the next main mission and a FinishM sign, and
        // manlin stops offering battle.
        var ld = DataManager.I.currData.GetTaskNPCLoadData("k10059");
        ld.areaType = GameAreaType.MA_T1_H2_L1;
        ld.loadState = LoadState.LoadAndActive;
        ld.missionId = GetNextMainMissionId();
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.taskSignType = TaskSignType.FinishM;

        manlin.loadData.battleState = NPCBattleState.DoNotBattle;
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_52_2 : Mission
{
    private NPCBase kim;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        kim = (mp as BattleMissionParam).npc;
        kim.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        kim.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // kim's loadData is captured before the battle so the second callback still has it.
        // Unity's overloaded == makes a destroyed NPC compare equal to null, and in that case
        // FinishM is written straight into the captured data instead of going through AddTaskSign.
        NPCLoadData kimLd = kim.loadData;
        StartStroyBattle(Procedure03, () =>
        {
            if(kim != null)
            {
                kim.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                kimLd.taskSignType = TaskSignType.FinishM;
            }
        });
    }
    void Procedure03()
    {
        // k10004 is placed in MA_T1 with the next main mission and an AcceptM sign. kim is then
        // set to DoNotBattle and DoNotLoad.
        var ld = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        ld.areaType = GameAreaType.MA_T1;
        ld.loadState = LoadState.LoadAndActive;
        ld.missionId = GetNextMainMissionId();
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.taskSignType = TaskSignType.AcceptM;

        kim.loadData.battleState = NPCBattleState.DoNotBattle;
        kim.loadData.loadState = LoadState.DoNotLoad;

        // SetState(3) and AllowControl come before the remaining load-data edits, which run in the
        // same call with no waiting between them.
        SetState(3);
        GameUIControl.Instance.AllowControl();

        // 播放剧情需要用的NPC
        ld = DataManager.I.currData.GetTaskNPCLoadData("k10057");
        ld.areaType = GameAreaType.MA_T1_H1_L1;
        ld.loadState = LoadState.LoadAndActive;
        ld.battleState = NPCBattleState.DoNotBattle;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10060");
        ld.areaType = GameAreaType.MA_T1_H5_L1;
        ld.loadState = LoadState.LoadAndActive;
        ld.battleState = NPCBattleState.DoNotBattle;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10056");
        ld.areaType = GameAreaType.MA_T1;
        ld.loadState = LoadState.LoadAndActive;
        ld.battleState = NPCBattleState.DoNotBattle;


        ld = DataManager.I.currData.GetTaskNPCLoadData("k10059");
        ld.areaType = GameAreaType.MA_T1_H2_L1;
        ld.loadState = LoadState.LoadAndActive;
        ld.battleState = NPCBattleState.DoNotBattle;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10061");
        ld.areaType = GameAreaType.MA_T1;
        ld.loadState = LoadState.LoadAndActive;
        // k10061 gets the fixed mission id 30097 here rather than one from GetNextMainMissionId.
        // k10062 below is only placed and activated.
        ld.missionId = 30097;
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10062");
        ld.areaType = GameAreaType.MA_T1;
        ld.loadState = LoadState.LoadAndActive;

        // 取消触发物
        MapManager.Instance.AbolishTriggerObj();
    }

    /// <summary>
    /// This is a static update on the current data and needs no instance. It finds the mission
    /// whose hashId is 2122. If that mission's state is 3 or more, it clears the k10080 entry in
    /// WO_F2_A1 to mission id -1, nullSign, DoNotBattle and DoNotLoad.
    /// </summary>
    public static void Upgrade_2_4_6()
    {
        List<MissionData> missions = DataManager.I.currData.missions;
        // The count is read once into iMax. The break ends the loop at the first matching hashId
        // whatever its state, and nothing changes when no mission matches.
        for (int i = 0, iMax = missions.Count; i < iMax; i++)
        {
            MissionData mData = missions[i];
            if (mData.hashId == 2122)
            {
                if (mData.state >= 3)
                {
                    NPCLoadData ld = DataManager.I.currData.GetNPCLoadData("k10080", GameAreaType.WO_F2_A1);
                    // GetNPCLoadData can return null here, and in that case the entry is left
                    // alone.
                    if (ld != null)
                    {
                        ld.missionId = -1;
                        ld.taskSignType = TaskSignType.nullSign;
                        ld.battleState = NPCBattleState.DoNotBattle;
                        ld.loadState = LoadState.DoNotLoad;
                    }
                }
                break;
            }
        }
    }
}
public class Mission_M_53_1 : Mission
{
    /// <summary>
    /// The rival is the NPC passed in mp, and every procedure below reads or moves it.
    /// </summary>
    private NPCBase rival;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        rival = (mp as BattleMissionParam).npc;
        rival.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        rival.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // StartStroyBattle gets two callbacks and false as its third argument. The second callback
        // locks input again, calls ResetAllHpAndPP, and opens the success dialog, whose callback
        // also leads to Procedure03.
        StartStroyBattle(Procedure03, () =>
        {
            GameUIControl.Instance.NotAllowControl();
            DataManager.I.currData.ResetAllHpAndPP();
            MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, Procedure03);
        }, false);
    }
    void Procedure03()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // Both paths move the rival a net 3 left and 1 down, and only the order differs. When
        // player.tY < rival.tY it goes left 2, down 1, left 1; otherwise it goes down 1, then left
        // 3.
        if(player.tY < rival.tY)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, 0.1f));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        }
        else
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 3, 0.1f));
        }
        rival.StartMove(node, Procedure04);
    }
    void Procedure04()
    {
        // The bicycle and run buttons are reset and the player is set to idle before the scripted
        // walk begins.
        Panel_Control.Instance.ResetBicycleBtn(false);
        Panel_Control.Instance.ResetRunBtn(false);
        player.ChangePlayState(PlayState.idle);
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 6, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 9, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 3, 0.1f));
        // The rival's walk is started without a callback. Only the player's walk, started right
        // after it, leads on to Procedure05.
        rival.StartMove(node);

        node = new MoveCtrlNode();
        // The first two segments use positions read at this moment. player.tY 20 with rival.tY 15
        // gives 5 down, and player.tX 12 with rival.tX 8 gives 3 left. The fixed tail of left 6,
        // down 8, left 3 matches the rival's path except for one fewer down step.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, player.tY - rival.tY, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - rival.tX - 1, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 6, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 8, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 3, 0.1f));
        player.StartMove(node, Procedure05);
    }
    void Procedure05()
    {
        // Both face left, the rival gets the next main mission id, and its dialog opens after
        // input returns.
        rival.SetDirection(RoleDir.left);
        player.SetDirection(RoleDir.left);
        rival.loadData.missionId = GetNextMainMissionId();
        SetState(3);
        GameUIControl.Instance.AllowControl();
        MonoSingleton<UIDialogMenu>.Instance.Open(rival);
    }
}
public class Mission_M_53_2 : Mission
{
    private NPCBase rival;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        rival = (mp as BattleMissionParam).npc;
        Procedure01();
    }
    void Procedure01()
    {
        rival.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // The rival's current tile and a right-facing direction are stored with
        // usePositionSettings set, along with the next main mission and an AcceptM sign. The task
        // sign is not removed in HandleParam here.
        NPCLoadData ld = rival.loadData;
        ld.x = rival.tX;
        ld.y = rival.tY;
        ld.dir = RoleDir.right;
        ld.usePositionSettings = true;
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.missionId = GetNextMainMissionId();
        rival.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_54_1 : Mission
{
    private NPCBase rival;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        rival = (mp as BattleMissionParam).npc;
        rival.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        rival.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // Only the rival's mission id moves forward, and its battle state stays as it was. Its
        // dialog opens after SetState(3) and AllowControl.
        rival.loadData.missionId = GetNextMainMissionId();
        SetState(3);
        GameUIControl.Instance.AllowControl();
        MonoSingleton<UIDialogMenu>.Instance.Open(rival);
    }
}
public class Mission_M_54_2 : Mission
{
    private NPCBase rival;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        rival = (mp as BattleMissionParam).npc;
        Procedure01();
    }
    void Procedure01()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        MoveCtrlNode playerNode = new MoveCtrlNode();
        MoveCtrlNode npcNode = new MoveCtrlNode();
        // When player.tY > rival.tY, the rival's first short path is left 1, up 1, left 1;
        // otherwise it is up 2. Each branch also builds the two longer paths used in the callback
        // below.
        if(player.tY > rival.tY)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 4, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 8, 0.1f));
            // A zero-length entry closes the path with only a direction: right here, and left at
            // the end of npcNode.
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 0, 0.1f));

            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 4, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 6, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0, 0.1f));
        }
        else
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 5, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 6, 0.1f));
            playerNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 0, 0.1f));

            // In this branch the player's first two segments are offsets to the rival's position
            // as read now, before the rival's first move. rival.tX 10 with player.tX 9 gives 1
            // right, and rival.tY 14 with player.tY 12 gives 2 up.
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, rival.tX - player.tX, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, rival.tY - player.tY, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 4, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 5, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 3, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 3, 0.1f));
            npcNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0, 0.1f));
        }
        // playerNode is run by the rival and npcNode by the player. Both start only after the
        // rival's first short path ends, and Procedure02 follows the player's walk, not the
        // rival's.
        rival.StartMove(node, () =>
        {
            Panel_Control.Instance.ResetBicycleBtn(false);
            Panel_Control.Instance.ResetRunBtn(false);
            player.ChangePlayState(PlayState.idle);
            // Running is also cleared through bRun, on top of the button resets and the idle
            // state.
            player.bRun = false;
            rival.StartMove(playerNode);
            player.StartMove(npcNode, Procedure02);
        });
    }
    void Procedure02()
    {
        rival.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03);
    }
    void Procedure03()
    {
        // The rival's tile and a right-facing direction are stored with usePositionSettings set
        // and DoNotBattle.
        NPCLoadData ld = rival.loadData;
        ld.x = rival.tX;
        ld.y = rival.tY;
        ld.dir = RoleDir.right;
        ld.usePositionSettings = true;
        ld.battleState = NPCBattleState.DoNotBattle;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10062");
        // Only this lookup is null-checked. When k10062's entry exists, it gets area, map,
        // position 140,123, a down facing, and the next main mission with FinishM, and a live
        // k10062 NPC, if found, gets the sign as well. When the entry is missing, only the warning
        // is logged and neither SetState nor AllowControl runs.
        if (ld != null)
        {
            ld.battleState = NPCBattleState.BattleAndSendMissionParam;
            ld.missionId = GetNextMainMissionId();
            ld.taskSignType = TaskSignType.FinishM;

            ld.areaType = GameAreaType.MA_T1;
            ld.mapType = MapAreaType.TM_Machinery;

            ld.x = 140;
            ld.y = 123;

            ld.dir = RoleDir.down;
            ld.usePositionSettings = true;

            NPCBase potter = RoleManager.Instance.GetNPCByNameKey("k10062");
            if(potter != null)
            {
                potter.SetTaskSign(TaskSignType.FinishM);
            }
            SetState(3);
            GameUIControl.Instance.AllowControl();
            return;
        }
        Debug.LogWarning("[Error] Not find task npc load data, key = k10062");
    }
}

public class Mission_M_65_1 : Mission
{
    private NPCBase halenDoctor;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        halenDoctor = (mp as BattleMissionParam).npc;
        halenDoctor.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        halenDoctor.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        halenDoctor.loadData.battleState = NPCBattleState.DoNotBattle;
        // k10043 is placed in WI_T2, activated, and given the next main mission with a FinishM
        // sign, while the NPC passed in mp stops offering battle.
        var ld = DataManager.I.currData.GetTaskNPCLoadData("k10043");
        ld.areaType = GameAreaType.WI_T2;
        ld.loadState = LoadState.LoadAndActive;
        ld.missionId = GetNextMainMissionId();
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.taskSignType = TaskSignType.FinishM;
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

public class Mission_M_66_1 : Mission
{
    private NPCBase mark;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        mark = (mp as BattleMissionParam).npc;
        mark.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        mark.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        mark.loadData.battleState = NPCBattleState.DoNotBattle;
        // k10074 carries the next main mission. k10007 is placed in the same area with
        // LoadAndInactive, and k10075 with LoadAndActive, both set to DoNotBattle.
        NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData("k10074");
        ld.areaType = GameAreaType.SO_F1_A1;
        ld.loadState = LoadState.LoadAndActive;
        ld.missionId = GetNextMainMissionId();
        ld.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld.taskSignType = TaskSignType.FinishM;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10007");
        ld.areaType = GameAreaType.SO_F1_A1;
        ld.loadState = LoadState.LoadAndInactive;
        ld.battleState = NPCBattleState.DoNotBattle;

        ld = DataManager.I.currData.GetTaskNPCLoadData("k10075");
        ld.areaType = GameAreaType.SO_F1_A1;
        ld.loadState = LoadState.LoadAndActive;
        ld.battleState = NPCBattleState.DoNotBattle;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}


public class Mission_M_67_1 : Mission
{
    private NPCBase alimu;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        alimu = (mp as BattleMissionParam).npc;
        alimu.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        alimu.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        alimu.loadData.battleState = NPCBattleState.DoNotBattle;
        // Here the next main mission id goes to ActiveTaskMutObj for map TM_Soil and area SO_F1_A1
        // rather than to an NPC.
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, GetNextMainMissionId());

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/// <summary>
/// The step handles a picked-up item. A PickItem parameter with a known item sets an award entry
/// and calls AddStep, and any other parameter type skips that part.
/// </summary>
public class Mission_M_68_1 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        PickItem pickItem = mp as PickItem;
        if(pickItem != null)
        {
            Item item = MonoSingleton<ItemMgr>.Instance.GetItem(pickItem.item_hashId);
            if (item != null)
            {
                // SetAwardsItem receives 1 along with the item's icon and name. If GetItem returns
                // null, only a warning is logged and AddStep is not called.
                MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(1, item.database.icon, item.GetName());
                AddStep();
            }
            else
            {
                Debug.LogWarning("参数有误");
            }
        }

        // This check sits outside the PickItem block and reads state after any AddStep call, so a
        // change made by AddStep is seen in the same call. When state is 3 or more, a confirmation
        // box with the localized text k130019 appears, and Procedure01 returns input and calls
        // SetState(3).
        if (state >= 3)
        {
            GameUIControl.Instance.NotAllowControl();
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k130019"), Procedure01);
        }
    }
    void Procedure01()
    {
        GameUIControl.Instance.AllowControl();
        SetState(3);
    }
}

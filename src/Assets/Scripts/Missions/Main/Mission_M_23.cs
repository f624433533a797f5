/*
 * Runs a chain of main-story mission steps, each a Mission subclass entered through HandleParam
 * with the NPC that sent the mission. Every step locks player input, then moves forward only
 * through callbacks: a dialog, a scripted walk or a story battle hands control to the next
 * Procedure method. The last procedure rewrites NPCLoadData records, mostly in
 * DataManager.I.currData, to hide, move, arm or sign the NPCs for the next step. It then calls
 * SetState(3) and gives input back. The NPC fields set at entry are the only state shared between
 * one class's procedures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the NPC that sent the mission, disarms it, and places the record for key k10021 in
/// nextAreaID with the next main mission and a FinishM sign.
/// </summary>
public class Mission_M_23_1 : Mission
{
    NPCBase monika;
    PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType in Procedure02. A C# enum cast accepts any int, so a value with no
    /// matching member is not rejected here.
    /// </summary>
    int nextAreaID = 201;
    /// <summary>
    /// The cast throws InvalidCastException if mp is not a BattleMissionParam. Input is locked here
    /// and stays locked until Procedure02 calls AllowControl.
    /// </summary>
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        monika = ((BattleMissionParam)mp).npc;
        Procedure01();

        // Runs once Procedure01 returns, after the dialog has only been asked to open. Procedure02
        // is reached only through the dialog's callback.
        monika.RemoveTaskSign();
    }
    
    private void Procedure01()
    {    
        monika.TowardToRole(player);

        // pickUpDialogId comes from the Mission base. Procedure02 is the dialog's callback, so
        // none of the data edits happen before it calls back.
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData monikaLoadData = monika.loadData;
        // The NPC whose part is done is set to DoNotBattle, the state this file gives such NPCs.
        monikaLoadData.battleState = NPCBattleState.DoNotBattle;

        GameData gameData = DataManager.I.currData;
        // Edits the load record in DataManager.I.currData by name key, not a live NPCBase as the
        // RoleManager lookups elsewhere in this file do.
        NPCLoadData m1Data = gameData.GetTaskNPCLoadData("k10021");
        m1Data.loadState = LoadState.LoadAndActive;
        m1Data.areaType = (GameAreaType)nextAreaID;
        m1Data.missionId = GetNextMainMissionId();
        m1Data.battleState = NPCBattleState.BattleAndSendMissionParam;
        m1Data.taskSignType = TaskSignType.FinishM;
        
        // State is set only after every record edit. Mission_M_24_2 treats state >= 3 as the point
        // to finish, and control is handed back last.
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/// <summary>
/// Keeps the same NPC armed: after the dialog it carries the next main mission id and an AcceptM
/// sign.
/// </summary>
public class Mission_M_23_2 : Mission
{
    NPCBase miranda;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        miranda = ((BattleMissionParam)mp).npc;
        Procedure01();

        miranda.RemoveTaskSign();
    }
    
    private void Procedure01()
    {    
        miranda.TowardToRole(player);

        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData npcLoadData = miranda.loadData;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        // Puts a sign back on the live NPC whose sign HandleParam removed, now as AcceptM.
        miranda.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/// <summary>
/// After the dialog, walks the NPC off and hides it. Its record moves to nextAreaID, and three
/// other records are armed there.
/// </summary>
public class Mission_M_24_1 : Mission
{
    NPCBase miranda;
    PlayerControl player;
    int nextAreaID = 217;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        miranda = ((BattleMissionParam)mp).npc;
        Procedure01();
        
        miranda.RemoveTaskSign();
    }
    
    private void Procedure01()
    {    
        miranda.TowardToRole(player);

        // Dialog first, then Procedure01X walks the NPC away. Procedure02 runs only when that walk
        // ends.
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure01X);
    }
    
    void Procedure01X()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // Both routes end at the same offset. Right 3 and left 2 give +1 column, and down 3 plus
        // down 1 give 4 rows. Left 1 and right 2 also give +1 column with the same 4 rows down.
        // The branch changes only the route, based on which side of the NPC the player stands.
        if (player.tX < miranda.tX)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 3));     
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 3));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1));
        }
        else
        {   
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1));     
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 3));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1));
        }
        miranda.StartMove(node, Procedure02);
    }

    private void Procedure02()
    {
        // SetActive(false) hides the NPC without destroying it before its record is moved to
        // nextAreaID.
        miranda.gameObject.SetActive(false);
        NPCLoadData mirandaLoadData = miranda.loadData;
        mirandaLoadData.areaType = (GameAreaType)nextAreaID;
        mirandaLoadData.battleState = NPCBattleState.DoNotBattle;

        GameData gameData = DataManager.I.currData;
        // The records k11014, k11033 and k11043 get identical settings: active in nextAreaID,
        // armed with the next main mission id and a ContinueM sign. GetNextMainMissionId is called
        // once per record.
        NPCLoadData load1Data = gameData.GetTaskNPCLoadData("k11014");
        load1Data.loadState = LoadState.LoadAndActive;
        load1Data.areaType = (GameAreaType)nextAreaID;
        load1Data.missionId = GetNextMainMissionId();
        load1Data.battleState = NPCBattleState.BattleAndSendMissionParam;
        load1Data.taskSignType = TaskSignType.ContinueM;

        NPCLoadData load2Data = gameData.GetTaskNPCLoadData("k11033");
        load2Data.loadState = LoadState.LoadAndActive;
        load2Data.areaType = (GameAreaType)nextAreaID;
        load2Data.missionId = GetNextMainMissionId();
        load2Data.battleState = NPCBattleState.BattleAndSendMissionParam;
        load2Data.taskSignType = TaskSignType.ContinueM;
        
        NPCLoadData load3Data = gameData.GetTaskNPCLoadData("k11043");
        load3Data.loadState = LoadState.LoadAndActive;
        load3Data.areaType = (GameAreaType)nextAreaID;
        load3Data.missionId = GetNextMainMissionId();
        load3Data.battleState = NPCBattleState.BattleAndSendMissionParam;
        load3Data.taskSignType = TaskSignType.ContinueM;
        
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}


/// <summary>
/// Fights the NPC that sent the mission, counts the result with AddStep, and finishes through
/// Procedure02 only once state reaches 3.
/// </summary>
public class Mission_M_24_2 : Mission
{
    NPCBase target2;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        target2 = ((BattleMissionParam)mp).npc;
        // The sign is removed before Procedure01 here. The second battle callback restores it.
        target2.RemoveTaskSign();
        
        Procedure01();
    }
    private void Procedure01()
    {    
        target2.TowardToRole(player);
        // The record is captured before the battle, so both callbacks write through ld whatever
        // happens to target2 meanwhile.
        NPCLoadData ld = target2.loadData;
        // This overload takes the NPC's nameKey and two callbacks. The first callback disarms the
        // NPC and calls AddStep, then tests state against 3. At 3 or above, Procedure02 finishes
        // the mission. Below that, control is only given back and the mission stays below state 3.
        StartStroyBattle(target2.nameKey, () => 
        {
            ld.battleState = NPCBattleState.DoNotBattle;
            AddStep();
            if (state >= 3)
            {
                Procedure02();
            }
            else
            {
                GameUIControl.Instance.AllowControl();
            }
        },()=>
        {
            if (target2 != null)
            {
                target2.AddTaskSign(TaskSignType.ContinueM);
            }
            ld.taskSignType = TaskSignType.ContinueM; 
        });
    }
    private void Procedure02()
    {
        // The RoleManager result is used without a null check, so an NPC with key k10021 must be
        // loaded when this runs.
        NPCBase monika = RoleManager.Instance.GetNPCByNameKey("k10021");
        NPCLoadData loadData = monika.loadData;
        loadData.missionId = GetNextMainMissionId();
        loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        monika.AddTaskSign(TaskSignType.FinishM);
        
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/// <summary>
/// Dialog, then a story battle. Procedure03 then places and arms four records, three of them in
/// WA_T1.
/// </summary>
public class Mission_M_24_3 : Mission
{
    NPCBase miranda;
    PlayerControl player;
    int nextAreaID = 200;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        miranda = ((BattleMissionParam)mp).npc as NPCBase;
        Procedure01();

        miranda.RemoveTaskSign();
    }

    private void Procedure01()
    {    
        miranda.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData ld = miranda.loadData;
        // Procedure03 is the first callback and the sign restorer the second. The true argument is
        // passed as in 25_1, 27_2 and 28_1.
        StartStroyBattle(Procedure03,()=>
        {
            // When the live NPC is null, the FinishM sign goes to the record instead.
            // Mission_M_24_2 writes both.
            if (miranda != null)
            {
                miranda.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                ld.taskSignType = TaskSignType.FinishM;
            }
        }, true);
    }
    private void Procedure03()
    {
        NPCLoadData mirandaLoadData = miranda.loadData;
        mirandaLoadData.battleState = NPCBattleState.DoNotBattle;

        GameData gameData = DataManager.I.currData;
        // Three keys go to WA_T1 and are activated, and only k10063 is armed, with the fixed
        // mission id 30103 rather than the next main id. k10004 is placed in nextAreaID with the
        // next main mission.
        NPCLoadData george = gameData.GetTaskNPCLoadData("k10036");
        george.areaType = GameAreaType.WA_T1;
        george.loadState = LoadState.LoadAndActive;
        george.battleState = NPCBattleState.DoNotBattle;
        george.taskSignType = TaskSignType.AcceptS;

        NPCLoadData enfield = gameData.GetTaskNPCLoadData("k10015");
        enfield.areaType = GameAreaType.WA_T1;
        enfield.loadState = LoadState.LoadAndActive;
        enfield.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData victor = gameData.GetTaskNPCLoadData("k10063");
        victor.areaType = GameAreaType.WA_T1;
        victor.loadState = LoadState.LoadAndActive;
        victor.missionId = 30103;
        victor.battleState = NPCBattleState.BattleAndSendMissionParam;
        
        NPCLoadData monika = gameData.GetTaskNPCLoadData("k10004");
        monika.loadState = LoadState.LoadAndActive;
        monika.areaType = (GameAreaType)nextAreaID;
        monika.missionId = GetNextMainMissionId();
        monika.battleState = NPCBattleState.BattleAndSendMissionParam;
        // usePositionSettings is set only on this record in this file.
        monika.usePositionSettings = false;
        monika.taskSignType = TaskSignType.AcceptM;   

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// Dialog and story battle with the sending NPC, then arms k10008 with the next main mission and a
/// FinishM sign.
/// </summary>
public class Mission_M_25_1 : Mission
{
    NPCBase rival;
    PlayerControl player;    
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        rival = ((BattleMissionParam)mp).npc;
        rival.RemoveTaskSign();
        
        Procedure01();
    }
    private void Procedure01()
    {    
        rival.TowardToRole(player);

        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData ld = rival.loadData;
        // Same callback pattern as Mission_M_24_3: the FinishM sign goes to the live NPC if it is
        // not null, otherwise to the record.
        StartStroyBattle(Procedure03,()=>
        {
            if (rival!=null)
            {
                rival.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                ld.taskSignType = TaskSignType.FinishM;
            }            
        }, true);
    }
    private void Procedure03()
    {
        NPCLoadData rivalLoadData = rival.loadData;
        rivalLoadData.battleState = NPCBattleState.DoNotBattle;
        // k10008 gets no loadState or areaType change, so it keeps the placement its record
        // already holds.
        NPCLoadData target1Data = DataManager.I.currData.GetTaskNPCLoadData("k10008");
        target1Data.missionId = GetNextMainMissionId();
        target1Data.battleState = NPCBattleState.BattleAndSendMissionParam;
        target1Data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// Re-arms the sending NPC with the next main mission and an AcceptM sign, and stops k10004 from
/// loading.
/// </summary>
public class Mission_M_25_2 : Mission
{
    NPCBase clineDoctor;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        clineDoctor = ((BattleMissionParam)mp).npc;
        clineDoctor.RemoveTaskSign();

        Procedure01();
    }
    private void Procedure01()
    {    
        clineDoctor.TowardToRole(player);

        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData clineDoctorLoadData = clineDoctor.loadData;
        clineDoctorLoadData.missionId = GetNextMainMissionId();
        clineDoctorLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        clineDoctor.AddTaskSign(TaskSignType.AcceptM);
        
        // Sets k10004 to DoNotLoad, reversing the LoadAndActive that Mission_M_24_3 gave the same
        // key.
        NPCLoadData monikaLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        monikaLoadData.loadState = LoadState.DoNotLoad;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/// <summary>
/// After the dialog, arms k10003 in nextAreaID, loads two records inactive there, prepares k12005
/// if it exists, and resets the restricted areas.
/// </summary>
public class Mission_M_26_1 : Mission
{
    NPCBase clineDoctor;
    PlayerControl player;
    int nextAreaID = 300;
    public override void HandleParam(MissionParam mp)
    {
        // Log lines in the Unity console mark entry to HandleParam and to Procedure02.
        Debug.Log("HandleParam");
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        clineDoctor = ((BattleMissionParam)mp).npc;
        clineDoctor.RemoveTaskSign();

        Procedure01();
    }
    private void Procedure01()
    {    
        clineDoctor.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        Debug.Log("Procedure02");
        NPCLoadData clineDoctorLoadData = clineDoctor.loadData;
        clineDoctorLoadData.battleState = NPCBattleState.DoNotBattle;
    
        GameData gameData = DataManager.I.currData;
        NPCLoadData george = gameData.GetTaskNPCLoadData("k10003");
        george.loadState = LoadState.LoadAndActive;
        george.areaType = (GameAreaType)nextAreaID;
        george.missionId = GetNextMainMissionId(); 
        george.battleState = NPCBattleState.BattleAndSendMissionParam;
        george.taskSignType = TaskSignType.FinishM;

        NPCLoadData darkelu = gameData.GetTaskNPCLoadData("k10006");
        // k10006 and k10007 are loaded inactive in nextAreaID. Mission_M_27_1 later looks both up
        // through RoleManager and activates them.
        darkelu.loadState = LoadState.LoadAndInactive;
        darkelu.areaType = (GameAreaType)nextAreaID;
        darkelu.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData martha = gameData.GetTaskNPCLoadData("k10007");
        martha.loadState = LoadState.LoadAndInactive;
        martha.areaType = (GameAreaType)nextAreaID;
        martha.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData vicky = gameData.GetTaskNPCLoadData("k12005");
        // k12005 may have no record, so it is configured only when one is returned. Mission_M_26_2
        // checks the same key the same way and switches it to LoadAndActive.
        if (vicky != null)
        {          
            vicky.areaType = GameAreaType.WI_T1;
            vicky.loadState = LoadState.LoadAndInactive;
            vicky.battleState = NPCBattleState.BattleAndSendMissionParam;
            vicky.missionId = 30107;
            vicky.taskSignType = TaskSignType.AcceptS;
        }


        // The two arrays go to GetGameAreas, and the resulting list is passed to
        // ResetRestrictArea. Mission_M_27_3 and Mission_M_28_2 repeat this with longer arrays: 7
        // and then 8 added to the first, and 5 added to the second.
        List<GameAreaType> list = TransferManager.Instance.GetGameAreas(new int[]{0, 1, 2, 3, 4, 6}, new int[]{0,1,2,4,6,7});
        MapManager.Instance.ResetRestrictArea(list);
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// Re-arms the sending NPC with an AcceptM mission and makes k12005 visible and active where
/// present.
/// </summary>
public class Mission_M_26_2 : Mission
{
    NPCBase betsy;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        betsy = ((BattleMissionParam)mp).npc;
        betsy.RemoveTaskSign();

        Procedure01();
    }
    private void Procedure01()
    {    
        betsy.TowardToRole(player);

        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData loadData = betsy.loadData;
        loadData.missionId = GetNextMainMissionId();
        loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        betsy.AddTaskSign(TaskSignType.AcceptM);   

        // State is set before the k12005 changes and before AllowControl.
        SetState(3);       
        
        // Two separate lookups for k12005. The live NPC, if present, is shown now. The record, if
        // present, is set LoadAndActive as well.
        NPCBase vickyForGo = RoleManager.Instance.GetNPCByNameKey("k12005");
        if (vickyForGo != null)
        {
            vickyForGo.gameObject.SetActive(true);
        }

        NPCLoadData vicky = DataManager.I.currData.GetTaskNPCLoadData("k12005");
        if (vicky != null)
        {          
            vicky.areaType = GameAreaType.WI_T1;
            vicky.loadState = LoadState.LoadAndActive;
        }
        GameUIControl.Instance.AllowControl();
    }
}


/// <summary>
/// After the dialog, walks the NPC off and hides it, then shows k10007 and k10006.
/// </summary>
public class Mission_M_27_1 : Mission
{
    NPCBase betsy;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        betsy = ((BattleMissionParam)mp).npc;
        betsy.RemoveTaskSign();

        Procedure01();
    }
    private void Procedure01()
    {    
        betsy.TowardToRole(player);

        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure01X);
    }
    void Procedure01X()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // firest stays true unless the player's tX is greater than the NPC's.
        bool firest = true;
        // Either route ends 9 columns right and 1 row down: down 1 then right 9, or right 3, down
        // 1, right 6 (3 + 6 = 9).
        if (player.tX > betsy.tX)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1));
            firest = false;
        }
        if (firest)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 3));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 6));
        }
        else
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 9));
        }

        betsy.StartMove(node, Procedure02);
    }

    private void Procedure02()
    {
        betsy.gameObject.SetActive(false);

        NPCLoadData betsyLoadData = betsy.loadData;
        betsyLoadData.battleState = NPCBattleState.DoNotBattle;
        betsyLoadData.loadState = LoadState.LoadAndInactive;
    
        // Both are fetched from RoleManager without null checks, so they must already be loaded,
        // which matches the LoadAndInactive state Mission_M_26_1 gave these keys.
        NPCBase darkelu = RoleManager.Instance.GetNPCByNameKey("k10007");
        darkelu.gameObject.SetActive(true);
        darkelu.loadData.loadState = LoadState.LoadAndActive;
        NPCBase martha = RoleManager.Instance.GetNPCByNameKey("k10006");
        martha.gameObject.SetActive(true);
        martha.loadData.loadState = LoadState.LoadAndActive;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// Finds three NPCs in the current area and plays a mark on the player. Two walks, two dialogs and
/// a story battle follow, then two NPCs walk out and the third is armed with the next main mission.
/// </summary>
public class Mission_M_27_2 : Mission
{
    NPCBase darkelu;
    NPCBase martha;
    NPCBase betsy;
    PlayerControl player;
    static System.Action<bool> func;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        // The lookups are nested. Each FindNPCInCurrArea takes a setter, a key and a continuation,
        // and the next search starts only in the previous continuation. betsy is activated before
        // the second search, and Procedure00 runs only from the third continuation.
        FindNPCInCurrArea((npc1)=>
        {
            betsy = npc1;
        },"k10003", ()=>
        {
            betsy.gameObject.SetActive(true);
            FindNPCInCurrArea((npc2)=>
            {
                darkelu = npc2;
            },"k10007", ()=>
            {
                FindNPCInCurrArea((npc3)=>
                {
                    martha = npc3;
                }, "k10006", Procedure00);
            });
        });
    }

    private void Procedure00()
    {
        // The mark from GetExcalmatoryMark plays on the player, and Procedure01 is its completion
        // callback.
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure01);      
    }

    private void Procedure01()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // The step counts are the row difference and the column difference less one. With the
        // player at (10, 8) and darkelu at (5, 3), the node holds down 5 and left 4.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, player.tY - darkelu.tY));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - darkelu.tX - 1));
        player.StartMove(node, Procedure02);
    }

    private void Procedure02()
    {
        // pickUpDialogIds must hold at least two entries: index 0 here and index 1 in Procedure04.
        UIDialogMenu.Instance.Open(pickUpDialogIds[0], Procedure03);
    }

    private void Procedure03()
    {
        // betsy is placed relative to martha and then walked in. If SetRolePoint updates tX at
        // once, the left count is (martha.tX + 2) - martha.tX - 1 = 1.
        betsy.SetRolePoint(martha.tX + 2, martha.tY - 5);        
        
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, betsy.tY - martha.tY));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, betsy.tX - martha.tX - 1));
        betsy.StartMove(node, Procedure04);
    }

    private void Procedure04()
    {
        UIDialogMenu.Instance.Open(pickUpDialogIds[1], Procedure05);
    }

    void Procedure05()
    {
        // No second callback is passed here, unlike the other calls that pass true. Procedure07
        // runs next.
        StartStroyBattle(Procedure07,null,true);
    }

    private void Procedure07()
    {
        // Collision is ignored for both while they walk out together. It is restored only in
        // Procedure08.
        martha.UseIgnoreCollision(true, true);
        darkelu.UseIgnoreCollision(true, true);
        
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 7));
        darkelu.StartMove(node, Procedure08X);

        // node is pointed at a new MoveCtrlNode, so darkelu's route list is not appended to.
        node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 7));
        martha.StartMove(node, Procedure08);
    }

    /// <summary>
    /// darkelu's walk ends with a hide only. All record changes for both wait for martha's walk,
    /// whose route has one more up step.
    /// </summary>
    private void Procedure08X()
    {
        darkelu.gameObject.SetActive(false);  
    }
    private void Procedure08()
    {
        martha.gameObject.SetActive(false);                
        martha.UseIgnoreCollision(false, false);
        darkelu.UseIgnoreCollision(false, false);  
        // betsy is armed with the next main mission, while both walkers are set DoNotLoad and
        // DoNotBattle.
        NPCLoadData betsyData = betsy.loadData;
        betsyData.missionId = GetNextMainMissionId();
        betsyData.battleState = NPCBattleState.BattleAndSendMissionParam;
        NPCLoadData darkeluData = darkelu.loadData;
        darkeluData.battleState = NPCBattleState.DoNotBattle;
        darkeluData.loadState = LoadState.DoNotLoad;
        NPCLoadData marthaData = martha.loadData;
        marthaData.battleState = NPCBattleState.DoNotBattle;
        marthaData.loadState = LoadState.DoNotLoad;

        SetState(3);
        GameUIControl.Instance.AllowControl();
        
        // After control returns, the two face each other and betsy's own dialog opens with an
        // empty callback, so nothing is chained after it.
        player.TowardToRole(betsy);
        betsy.TowardToRole(player);
        UIDialogMenu.Instance.Open(betsy, (isDef) =>{});
    }
}

/// <summary>
/// After the dialog, walks the NPC down and drops it, arms k10022 in nextAreaID, and widens the
/// area lists.
/// </summary>
public class Mission_M_27_3 : Mission
{
    NPCBase betsy;
    PlayerControl player;
    int nextAreaID = 312;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        // No RemoveTaskSign call is made in this class.
        betsy = ((BattleMissionParam)mp).npc;
        Procedure01();
    }
    private void Procedure01()
    {    
        betsy.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure01X);
    }

    void Procedure01X()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 5));
        betsy.StartMove(node, Procedure02);
    }

    private void Procedure02()
    {
        // betsy is hidden and set DoNotLoad, so her record no longer asks for her to load.
        betsy.gameObject.SetActive(false);

        NPCLoadData betsyData = betsy.loadData;
        betsyData.loadState = LoadState.DoNotLoad;
        betsyData.battleState = NPCBattleState.DoNotBattle;

        
        // k10022 is placed in nextAreaID with the next main mission and an AcceptM sign.
        NPCLoadData kingData = DataManager.I.currData.GetTaskNPCLoadData("k10022");
        kingData.areaType = (GameAreaType)nextAreaID;
        kingData.loadState = LoadState.LoadAndActive;
        kingData.missionId = GetNextMainMissionId();
        kingData.battleState = NPCBattleState.BattleAndSendMissionParam;
        kingData.taskSignType = TaskSignType.AcceptM;   

        List<GameAreaType> list = TransferManager.Instance.GetGameAreas(new int[]{0, 1, 2, 3, 4, 6, 7}, new int[]{0,1,2,4,5,6,7});
        MapManager.Instance.ResetRestrictArea(list);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/// <summary>
/// Dialog and story battle with the sending NPC, then re-arms the same NPC with the next main
/// mission.
/// </summary>
public class Mission_M_28_1 : Mission
{
    NPCBase gena;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        gena = ((BattleMissionParam)mp).npc;
        gena.RemoveTaskSign();
        Procedure01();
    }

    private void Procedure01()
    {    
        gena.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        NPCLoadData ld = gena.loadData;
        // The FinishM sign goes to the live NPC if it is not null, otherwise to the record.
        StartStroyBattle(Procedure04,()=>
        {
            if (gena!=null)
            {
                gena.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                ld.taskSignType = TaskSignType.FinishM;
            }  
        }, true);
    }
/// <summary>
/// Arms the same NPC again with a new mission id and the FinishM sign, with no load or area change.
/// </summary>
void Procedure04()
    {
        NPCLoadData genaData = gena.loadData;
        genaData.missionId = GetNextMainMissionId();
        genaData.battleState = NPCBattleState.BattleAndSendMissionParam;
        gena.AddTaskSign(TaskSignType.FinishM);
        
        SetState(3);
        GameUIControl.Instance.AllowControl();

    }
}

/// <summary>
/// After the dialog, the NPC walks off and its record moves to nextAreaID. Several records are then
/// placed and armed, and the area lists grow.
/// </summary>
public class Mission_M_28_2 : Mission
{
    NPCBase gena;
    PlayerControl player;
    int nextAreaID = 320;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        gena = ((BattleMissionParam)mp).npc;
        gena.RemoveTaskSign();
        Procedure01();
    }

    private void Procedure01()
    {    
        gena.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure01X);
    }

    void Procedure01X()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // When the player's tY is greater, one step right is prepended, so the route ends 10
        // columns right and 4 up instead of 9 right and 4 up.
        if (player.tY > gena.tY)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1));
        }
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 4));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 9));

        gena.StartMove(node, Procedure02);
    }
    private void Procedure02()
    {
        gena.gameObject.SetActive(false);

        NPCLoadData genaData = gena.loadData;
        genaData.areaType = (GameAreaType)nextAreaID;
        genaData.battleState = NPCBattleState.DoNotBattle;

        GameData gameData = DataManager.I.currData;
        // k10016 and k10023 are armed with the next main mission in nextAreaID, but only k10016
        // gets a sign. k10024 is loaded inactive there.
        NPCLoadData load1Data = gameData.GetTaskNPCLoadData("k10016");
        load1Data.areaType = (GameAreaType)nextAreaID;
        load1Data.loadState = LoadState.LoadAndActive;
        load1Data.missionId = GetNextMainMissionId();
        load1Data.battleState = NPCBattleState.BattleAndSendMissionParam;
        load1Data.taskSignType = TaskSignType.AcceptM;

        NPCLoadData load2Data = gameData.GetTaskNPCLoadData("k10023");
        load2Data.areaType = (GameAreaType)nextAreaID;
        load2Data.loadState = LoadState.LoadAndActive;
        load2Data.missionId = GetNextMainMissionId();
        load2Data.battleState = NPCBattleState.BattleAndSendMissionParam;

        NPCLoadData load3Data = gameData.GetTaskNPCLoadData("k10024");
        load3Data.areaType = (GameAreaType)nextAreaID;
        load3Data.loadState = LoadState.LoadAndInactive;
        load3Data.battleState = NPCBattleState.DoNotBattle;

        // The next four records use fixed areas instead of nextAreaID. Only k10040 is armed, with
        // the fixed mission id 30037, and k10038, k10040 and k10041 get AcceptS signs.
        NPCLoadData load4Data = gameData.GetTaskNPCLoadData("k10038");
        load4Data.areaType = GameAreaType.WI_T1_H2_L1;
        load4Data.loadState = LoadState.LoadAndActive;
        load4Data.battleState = NPCBattleState.DoNotBattle;
        load4Data.taskSignType = TaskSignType.AcceptS;

        NPCLoadData victorData = gameData.GetTaskNPCLoadData("k10040");
        victorData.areaType = GameAreaType.WI_T1;
        victorData.loadState = LoadState.LoadAndActive;
        victorData.battleState = NPCBattleState.BattleAndSendMissionParam;        
        victorData.missionId = 30037;
        victorData.taskSignType = TaskSignType.AcceptS;

        NPCLoadData load5Data = gameData.GetTaskNPCLoadData("k10039");
        load5Data.areaType = GameAreaType.WI_T1_H3_L1;
        load5Data.loadState = LoadState.LoadAndActive;
        load5Data.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData load6Data = gameData.GetTaskNPCLoadData("k10041");
        load6Data.areaType = GameAreaType.WI_T1;
        load6Data.loadState = LoadState.LoadAndActive;
        load6Data.battleState = NPCBattleState.DoNotBattle; 
        load6Data.taskSignType = TaskSignType.AcceptS;

        // Same call as in Mission_M_27_3 with 8 added to the first array. The second array is
        // unchanged.
        List<GameAreaType> list = TransferManager.Instance.GetGameAreas(new int[]{0, 1, 2, 3, 4, 6, 7, 8}, new int[]{0,1,2,4,5,6,7});
        MapManager.Instance.ResetRestrictArea(list);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

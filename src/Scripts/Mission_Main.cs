/*
 * Runs the earlier main-mission cutscenes, built the same way. HandleParam blocks input and gets
 * its NPC, either by searching the current area with FindNPCInCurrArea or from the
 * BattleMissionParam. It then runs Procedure methods that each hand the next one to a move,
 * exclamation mark, dialog or story battle as its completion callback. Final steps write
 * NPCLoadData so NPCs appear, vanish, change area or carry the next main mission id, then call
 * SetState(3) and restore control. Mission_M_1_2 instead uses a step counter: it picks one of
 * three branches from GetCurentStep and can stop at once by clearing storying. Its two early
 * branches end with SetStep rather than SetState. Some steps also rebuild the restricted map areas
 * or load a tutorial panel.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Mission_M_1_1 : Mission
{
    NPCBase sister;
    PlayerControl player;
    /// <summary>
    /// Kept between steps so Procedure04 can reverse the same path and walk sister back the way she
    /// came.
    /// </summary>
    MoveCtrlNode node;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        FindNPCInCurrArea(npc =>
        {
            sister = npc;
        }, "k10001", Procedure01);
    }
    void Procedure01()
    {
        sister.TowardToRole(player);
        MapManager.Instance.GetExcalmatoryMark().Play(sister, Procedure02);
    }
    void Procedure02()
    {
        node = new MoveCtrlNode();
        // Sister closes the gap. With player.tY 8 and sister.tY 5 she goes up 3; with player.tX 10
        // and sister.tX 6 she goes right 3, one less than the column difference, so she stops
        // short of the player's tX.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, player.tY - sister.tY, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, player.tX - sister.tX - 1, 0.1f));
        sister.StartMove(node, Procedure03);
    }
    void Procedure03()
    {
        sister.TowardToRole(player);
        player.TowardToRole(sister);
        UIDialogMenu.Instance.Open(pickUpDialogIds[0], Procedure04);
    }
    void Procedure04()
    {
        // The reversed node is handed to StartMove before the field is cleared.
        node.Reverse();
        sister.StartMove(node, Procedure05);
        node = null;
    }
    void Procedure05()
    {
        sister.SetDirection(RoleDir.down);
        // Stages the next part: k10004 is loaded in WO_T1, while k12117 and k14013 are set to
        // DoNotLoad in their own areas.
        GameData gd = DataManager.I.currData;
        var nData = gd.GetTaskNPCLoadData("k10004");
        nData.areaType = GameAreaType.WO_T1;
        nData.loadState = LoadState.LoadAndActive;
        nData = gd.GetNPCLoadData("k12117", GameAreaType.WO_F1_A1);
        nData.areaType = GameAreaType.WO_F1_A1;
        nData.loadState = LoadState.DoNotLoad;
        nData = gd.GetNPCLoadData("k14013", GameAreaType.WO_T1);
        nData.areaType = GameAreaType.WO_T1;
        nData.loadState = LoadState.DoNotLoad;
        SetState(3);
        GameUIControl.Instance.AllowControl();

        // The restriction list is built from index 0 of each array, and UseRestrict(true) is
        // called after it is set.
        List<GameAreaType> areas = TransferManager.Instance.GetGameAreas(new int[] { 0 }, new int[] { 0 });
        MapManager.Instance.ResetRestrictArea(areas);
        MapManager.Instance.UseRestrict(true);
    }
}
public class Mission_M_1_2 : Mission
{
    NPCBase rival;
    NPCBase assistant;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        // The step chooses the branch; st is read once here and reused inside the lookup callback
        // below.
        int st = GetCurentStep();
        player = PlayerControl.Instance;
        // Early exits clear storying and return before input is locked, so nothing plays. This
        // happens at step 2 or later while in WO_T1, or at step 1 while player.tY is below 20 (tY
        // 19 stops, tY 20 continues). Step 2 or later outside WO_T1 falls through to Procedure00.
        if (st > 1 && TransferManager.Instance.currGameArea == GameAreaType.WO_T1)// 特殊情况，关闭
        {
            storying = null;
            return;
        }
        else if (st == 1)
        {
            int height = player.tY;
            if (height < 20)
            {
                storying = null;
                return;
            }
        }
        GameUIControl.Instance.NotAllowControl();
        // The lookup for assistant has an empty callback. Only the lookup for rival dispatches: to
        // ProcedureN0 for step 0, ProcedureNN0 for step 1 and Procedure00 for any other step.
        FindNPCInCurrArea(npc =>
        {
            assistant = npc;
        }, "k10003", () => { });
        FindNPCInCurrArea(npc =>
        {
            rival = npc;
        }, "k10004", () => {
            if (st == 0)
            {
                ProcedureN0();
            }
            else if (st == 1)
            {
                ProcedureNN0();
            }
            else
            {
                Procedure00();
            }
        });
    }
    void ProcedureN0()
    {
        rival.TowardToRole(player);
        MapManager.Instance.GetExcalmatoryMark().Play(player, ProcedureN1);
    }
    void ProcedureN1()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        // The middle entry lines up the rows: player.tY greater than rival.tY adds down 1, smaller
        // adds up 1, and equal rows add nothing; both ends are left 1.
        int height = player.tY - rival.tY;
        if (height > 0)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        }
        else if (height < 0)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        player.StartMove(node, ProcedureN2);
    }
    void ProcedureN2()
    {
        UIDialogMenu.Instance.Open(pickUpDialogIds[0], ProcedureN3);
    }
    void ProcedureN3()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 5, 0.1f));
        rival.StartMove(node, ProcedureN4);
    }
    void ProcedureN4()
    {
        // Advancing the step instead of calling SetState means the next run of HandleParam, at
        // step 1, takes the ProcedureNN0 branch once player.tY is at least 20.
        SetStep(GetCurentStep() + 1, false);
        storying = null;
        GameUIControl.Instance.AllowControl();
        // Position and facing are set on the live rival and in its load data with
        // usePositionSettings, so a reload of WO_T1 also puts it at 24,24 facing down.
        rival.SetRolePoint(24, 24);
        rival.SetDirection(RoleDir.down);
        var nData = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        nData.loadState = LoadState.LoadAndActive;
        nData.areaType = GameAreaType.WO_T1;
        nData.usePositionSettings = true;
        nData.x = 24;
        nData.y = 24;
        nData.dir = RoleDir.down;
    }
    void ProcedureNN0()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(rival, ProcedureNN1);
    }
    void ProcedureNN1()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        // Despite its name, this compares tX values. A negative result, with rival.tX smaller than
        // player.tX, adds a right 1 step; the final down entry has amount 0.
        int height = rival.tX - player.tX;
        if (height < 0)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        }
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 0, 0.1f));
        rival.StartMove(node, ProcedureNN2);
    }
    void ProcedureNN2()
    {
        UIDialogMenu.Instance.Open(pickUpDialogIds[1], ProcedureNN3);
    }
    void ProcedureNN3()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 5, 0.1f));
        rival.StartMove(node, ProcedureNN4);
    }
    void ProcedureNN4()
    {
        rival.gameObject.SetActive(false);
        // The step moves past 1, so a later run takes Procedure00 unless the player is in WO_T1.
        SetStep(GetCurentStep() + 1, false);
        storying = null;
        GameUIControl.Instance.AllowControl();
        var gd = DataManager.I.currData;
        var nData = gd.GetTaskNPCLoadData("k10004");
        nData.loadState = LoadState.DoNotLoad;
        nData.areaType = GameAreaType.WO_T1;
        // Clearing usePositionSettings drops the fixed point set in ProcedureN4. k10003 and k10004
        // are then both set up in WO_F1_A1, k10004 as LoadAndInactive.
        nData.usePositionSettings = false;
        nData = gd.GetTaskNPCLoadData("k10003");
        nData.loadState = LoadState.LoadAndActive;
        nData.areaType = GameAreaType.WO_F1_A1;
        nData = gd.GetTaskNPCLoadData("k10004");
        nData.loadState = LoadState.LoadAndInactive;
        nData.areaType = GameAreaType.WO_F1_A1;
    }
    void Procedure00()
    {
        assistant.SetDirection(RoleDir.left);
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        // The player walks up 1 and right 5 before the exclamation mark. Procedure02 then covers
        // the remaining column gap, e.g. assistant.tX 15 and player.tX 11 give right 4.
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 5, 0.1f));
        player.StartMove(moveCtrlNode, Procedure01);
    }
    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure02);
    }
    void Procedure02()
    {
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, assistant.tX - player.tX, 0.1f));
        player.StartMove(moveCtrlNode, Procedure03);
    }
    void Procedure03()
    {
        player.TowardToRole(assistant);
        assistant.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogIds[2], Procedure04);
    }
    void Procedure04()
    {
        // The assistant's data takes the next main mission with BattleAndSendMissionParam. The
        // dialog opened afterwards is given the assistant itself and a null callback, after
        // control is already restored.
        NPCLoadData npcData = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        npcData.loadState = LoadState.LoadAndActive;
        npcData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcData.missionId = GetNextMainMissionId();
        SetState(3);
        GameUIControl.Instance.AllowControl();
        UIDialogMenu.Instance.Open(assistant, null);
    }
}
public class Mission_M_10_1 : Mission
{
    NPCBase rival;
    PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType when placing k10008.
    /// </summary>
    int nextAreaID = 25;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        rival = (mp as BattleMissionParam).npc;
        // Procedure01 only faces the NPC and opens the dialog with Procedure02 as callback, so the
        // sign is removed right after the dialog is requested.
        Procedure01();
        rival.RemoveTaskSign();
    }
    void Procedure01()
    {
        rival.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // k10004 stays loaded but stops battling; k10008 moves to area nextAreaID and carries the
        // next main mission with a FinishM sign.
        var npcData = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        npcData.loadState = LoadState.LoadAndActive;
        npcData.battleState = NPCBattleState.DoNotBattle;
        npcData = DataManager.I.currData.GetTaskNPCLoadData("k10008");
        npcData.loadState = LoadState.LoadAndActive;
        npcData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcData.missionId = GetNextMainMissionId();
        npcData.areaType = (GameAreaType)nextAreaID;
        npcData.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_10_2 : Mission
{
    NPCBase cline;
    PlayerControl player;
    int nextAreaID = 35;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        cline = (mp as BattleMissionParam).npc;
        Procedure01();
        // The restricted area list is rebuilt from these index arrays right after the dialog is
        // requested.
        List<GameAreaType> areas = TransferManager.Instance.GetGameAreas(new int[] { 0, 1, 2, 3 }, new int[] { 0, 1, 2, 4 });
        MapManager.Instance.ResetRestrictArea(areas);
        cline.RemoveTaskSign();
    }
    void Procedure01()
    {
        cline.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        var npcData = DataManager.I.currData.GetTaskNPCLoadData("k10008");
        npcData.loadState = LoadState.LoadAndActive;
        npcData.battleState = NPCBattleState.DoNotBattle;
        // k10009 is loaded into area nextAreaID and k10004 is set to DoNotLoad.
        npcData = DataManager.I.currData.GetTaskNPCLoadData("k10009");
        npcData.areaType = (GameAreaType)nextAreaID;
        npcData.loadState = LoadState.LoadAndActive;
        npcData = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        npcData.loadState = LoadState.DoNotLoad;


        SetState(3);
        GameUIControl.Instance.AllowControl();

        // The tutorial panel is loaded after control returns, and the PlayIt callback deletes that
        // same panel object.
        GameUIControl.Instance.LoadUINP(GameUIType.pnl_allotexp_tutorial, (go) =>
        {
            go.GetComponent<UIAllotExpTutorial>().PlayIt(() =>
            {
                GameUIControl.Instance.DeletePanel(go);
            });
        });
    }
}
public class Mission_M_11_1 : Mission
{
    NPCBase yasiGrandpa;
    PlayerControl player;
    /// <summary>
    /// Held across steps so Procedure04 can walk yasiGrandpa back along the reversed path.
    /// </summary>
    MoveCtrlNode node;
    int nextAreaID = 40;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        FindNPCInCurrArea(npc =>
        {
            yasiGrandpa = npc;
        }, "k10009", Procedure01);
    }
    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(yasiGrandpa, Procedure02);
    }
    void Procedure02()
    {
        node = new MoveCtrlNode();
        // Example: player.tX 12 and yasiGrandpa.tX 9 give right 3; player.tY 6 and yasiGrandpa.tY
        // 4 give up 3, one more than the row difference.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, player.tX - yasiGrandpa.tX, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, player.tY - yasiGrandpa.tY + 1, 0.1f));
        yasiGrandpa.StartMove(node, Procedure03);
    }
    void Procedure03()
    {
        player.TowardToRole(yasiGrandpa);
        yasiGrandpa.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure04);
    }
    void Procedure04()
    {
        node.Reverse();
        yasiGrandpa.StartMove(node, Procedure05);
        node = null;
    }
    void Procedure05()
    {
        yasiGrandpa.SetDirection(RoleDir.down);
        // k10010 and k10011 are both placed in area nextAreaID; only k10011 is also set to
        // DoNotBattle.
        NPCLoadData nData = DataManager.I.currData.GetTaskNPCLoadData("k10010");
        nData.areaType = (GameAreaType)nextAreaID;
        nData.loadState = LoadState.LoadAndActive;
        nData = DataManager.I.currData.GetTaskNPCLoadData("k10011");
        nData.areaType = (GameAreaType)nextAreaID;
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.DoNotBattle;
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_11_2 : Mission
{
    NPCBase yasi;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        FindNPCInCurrArea(npc =>
        {
            yasi = npc;
        }, "k10010", Procedure01);
    }
    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure02);
    }
    void Procedure02()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
        // The middle entry is the column gap, e.g. player.tX 14 and yasi.tX 10 give left 4,
        // between up 2 and up 1.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - yasi.tX, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        player.StartMove(node, Procedure03);
    }
    void Procedure03()
    {
        player.TowardToRole(yasi);
        yasi.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure04);
    }
    void Procedure04()
    {
        // The saved data gets the next main mission, while the AcceptM sign is put on the live
        // yasi object directly.
        NPCLoadData nData = DataManager.I.currData.GetTaskNPCLoadData("k10010");
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        nData.missionId = GetNextMainMissionId();
        yasi.AddTaskSign(TaskSignType.AcceptM);
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_12_1 : Mission
{
    NPCBase yasi;
    PlayerControl player;
    int nextAreaID = 47;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        yasi = (mp as BattleMissionParam).npc;
        Procedure01();
        yasi.RemoveTaskSign();
    }
    void Procedure01()
    {
        yasi.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // k10007 is placed in area nextAreaID without battle; yasi stays loaded but stops
        // battling.
        var npcData = DataManager.I.currData.GetTaskNPCLoadData("k10007");
        npcData.loadState = LoadState.LoadAndActive;
        npcData.battleState = NPCBattleState.DoNotBattle;
        npcData.areaType = (GameAreaType)nextAreaID;
        npcData = DataManager.I.currData.GetTaskNPCLoadData("k10010");
        npcData.loadState = LoadState.LoadAndActive;
        npcData.battleState = NPCBattleState.DoNotBattle;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
public class Mission_M_12_2 : Mission
{
    NPCBase darkelu;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        FindNPCInCurrArea(npc =>
        {
            darkelu = npc;
        }, "k10007", Procedure01);
    }
    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure02);
    }
    void Procedure02()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        player.StartMove(node, Procedure03);
    }
    void Procedure03()
    {
        player.TowardToRole(darkelu);
        darkelu.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure04);
    }
    void Procedure04()
    {
        // Only the continuation is passed here, with no task-sign callback as in the other story
        // battles.
        StartStroyBattle(Procedure06);
    }
    void Procedure06()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 3, 0.1f));
        darkelu.StartMove(node, Procedure07);
    }
    void Procedure07()
    {
        // darkelu is hidden and set DoNotLoad; k10010 takes the next main mission with a FinishM
        // sign.
        darkelu.gameObject.SetActive(false);
        NPCLoadData nData = DataManager.I.currData.GetTaskNPCLoadData("k10007");
        nData.loadState = LoadState.DoNotLoad;
        nData = DataManager.I.currData.GetTaskNPCLoadData("k10010");
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        nData.missionId = GetNextMainMissionId();
        nData.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * Runs scripted main-mission cutscenes. Each class's HandleParam locks player control and either
 * finds its NPC or takes it from a BattleMissionParam. It then runs a chain of Procedure methods,
 * passing each later step as the completion callback of a move, dialog or story battle, so each
 * step runs from the previous action's callback. The last step of every chain rewrites NPCLoadData
 * entries (load state, area, battle state, mission id, task sign) to stage what follows, calls
 * SetState(3) and gives control back. The NPCs left with BattleAndSendMissionParam get
 * GetNextMainMissionId, and handlers here read their NPC back from a BattleMissionParam.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Mission_M_29_1 : Mission
{
    NPCBase hetty;
    NPCBase borg;
    /// <summary>
    /// The NPC delivered in the BattleMissionParam; Procedure01X compares it to hetty to choose
    /// which side the player walks in from.
    /// </summary>
    NPCBase record;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        record = (mp as BattleMissionParam).npc;
        // The lookups are nested: borg's lookup starts inside the completion callback of hetty's,
        // and Procedure01X is handed to borg's lookup, so the cutscene starts only after that
        // second lookup.
        FindNPCInCurrArea(npc1 =>
        {
            hetty = npc1;
        }, "k10016", () =>
        {
            FindNPCInCurrArea(npc2 =>
            {
                borg = npc2;
            }, "k10023", Procedure01X);
        });
        hetty.RemoveTaskSign();
    }
    void Procedure01X()
    {
        hetty.TowardToRole(borg);
        borg.TowardToRole(hetty);
        MoveCtrlNode node = new MoveCtrlNode();
        // The player's path depends on which NPC started the mission and where the player stands.
        // Example: record is hetty, player.tX 12 and hetty.tX 10 give down 1 then left 2, while
        // player.tX 9 gives only left 1. For borg, a player.tX smaller than borg.tX gives down 1
        // then right 1; otherwise a single right entry with amount 0 is used.
        if (record == hetty)
        {
            if (player.tX > hetty.tX)
            {
                node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
                node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2, 0.1f));
            }
            else
            {
                node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            }
        }
        else
        {
            if (player.tX < borg.tX)
            {
                node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
                node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
            }
            else
            {
                node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 0, 0.1f));
            }
        }
        player.StartMove(node, Procedure01);
    }
    void Procedure01()
    {
        player.TowardToRole(hetty);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02X);
    }
    void Procedure02X()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // Hetty walks up by the row difference; with player.tY 9 and hetty.tY 6 she moves up 3.
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, player.tY - hetty.tY, 0.1f));
        hetty.StartMove(node, Procedure02);
    }
    void Procedure02()
    {
        hetty.TowardToRole(player);
        // The load data is captured before the battle so the lambda below can still record the
        // task sign on the saved data when hetty is null afterwards.
        var npcData = hetty.loadData;
        // Procedure04 continues the cutscene; the second callback puts the FinishM sign on the
        // live NPC if it exists, otherwise on its saved load data.
        StartStroyBattle(Procedure04, () =>
        {
            if (hetty != null)
            {
                hetty.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                npcData.taskSignType = TaskSignType.FinishM;
            }
        });
    }
    void Procedure04()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 8, 0.1f));
        hetty.StartMove(node, Procedure05);
    }

    void Procedure05()
    {
        // Hiding the object and marking its data DoNotLoad and DoNotBattle keeps hetty out of the
        // scene now and on later loads of the area.
        hetty.gameObject.SetActive(false);
        var eData = hetty.loadData;
        eData.loadState = LoadState.DoNotLoad;
        eData.battleState = NPCBattleState.DoNotBattle;
        var nData = borg.loadData;
        // Borg becomes the carrier of the next main mission, set to BattleAndSendMissionParam and
        // marked with a FinishM sign.
        nData.missionId = GetNextMainMissionId();
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        borg.AddTaskSign(TaskSignType.FinishM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

public class Mission_M_29_2 : Mission
{
    NPCBase borg;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        // The NPC comes straight from the cast parameter, and its sign is removed before the
        // dialog opens.
        borg = (mp as BattleMissionParam).npc;
        borg.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        borg.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure01X);
    }
    void Procedure01X()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // An extra down step is added only when player.tX is greater than borg.tX, e.g. 8 against
        // 5; either way borg then walks right 9 and is hidden in Procedure02.
        if (player.tX > borg.tX)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        }
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 9, 0.1f));
        borg.StartMove(node, Procedure02);
    }
    void Procedure02()
    {
        borg.gameObject.SetActive(false);
        var eData = borg.loadData;
        eData.loadState = LoadState.DoNotLoad;
        eData.battleState = NPCBattleState.DoNotBattle;
        // huda is fetched as a live NPCBase instead of through GetTaskNPCLoadData, so its sign is
        // set with AddTaskSign on the object as well as its data being changed.
        NPCBase huda = RoleManager.Instance.GetNPCByNameKey("k10022");
        var nData = huda.loadData;
        nData.missionId = GetNextMainMissionId();
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        huda.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
        Panel_Control.Instance.ActionBicycle(true);
    }
}

public class Mission_M_30_1 : Mission
{
    NPCBase gena;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        gena = (mp as BattleMissionParam).npc;
        gena.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        gena.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        var nData = gena.loadData;
        // gena keeps its load state but no longer battles.
        nData.battleState = NPCBattleState.DoNotBattle;

        NPCBase world = RoleManager.Instance.GetNPCByNameKey("k10024");
        // The next NPC is switched on in the scene right away and flagged LoadAndActive so it
        // stays present on later loads.
        world.gameObject.SetActive(true);
        nData = world.loadData;
        nData.loadState = LoadState.LoadAndActive;
        nData.missionId = GetNextMainMissionId();
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        world.AddTaskSign(TaskSignType.FinishM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

public class Mission_M_30_2 : Mission
{
    NPCBase mystery;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        mystery = (mp as BattleMissionParam).npc;
        mystery.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        mystery.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // The same NPC stays and is given the next main mission id and an AcceptM sign.
        var nData = mystery.loadData;
        nData.missionId = GetNextMainMissionId();
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        mystery.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

public class Mission_M_31_1 : Mission
{
    NPCBase mystery;
    PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType to place the next NPC in Procedure03.
    /// </summary>
    int nextAreaID = 339;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        mystery = (mp as BattleMissionParam).npc;
        mystery.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        mystery.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        // Same side check as in Mission_M_29_2: a down step only when player.tX is greater than
        // mystery.tX, then right 10.
        if (player.tX > mystery.tX)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        }
        node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 10, 0.1f));

        mystery.StartMove(node, Procedure03);
    }
    void Procedure03()
    {
        mystery.gameObject.SetActive(false);
        var eData = mystery.loadData;
        eData.loadState = LoadState.DoNotLoad;
        eData.battleState = NPCBattleState.DoNotBattle;
        // Only saved load data is changed for this NPC, so its sign goes into taskSignType instead
        // of AddTaskSign, and it is moved to area nextAreaID.
        var nData = DataManager.I.currData.GetTaskNPCLoadData("k10025");
        nData.areaType = (GameAreaType)nextAreaID;
        nData.loadState = LoadState.LoadAndActive;
        nData.missionId = GetNextMainMissionId();
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        nData.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

public class Mission_M_31_2 : Mission
{
    NPCBase muhang;
    PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        muhang = (mp as BattleMissionParam).npc;
        muhang.RemoveTaskSign();
        Procedure01();
    }
    void Procedure01()
    {
        muhang.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }
    void Procedure02()
    {
        // Captured before the battle so the callback can fall back to the saved data when muhang
        // is null.
        var npcData = muhang.loadData;
        StartStroyBattle(Procedure04, () =>
        {
            if (muhang != null)
            {
                muhang.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                npcData.taskSignType = TaskSignType.FinishM;
            }
        });
    }
    void Procedure04()
    {
        // muhang stays but stops battling. The block below places six other task NPCs: only k10026
        // gets the next main mission and BattleAndSendMissionParam, the other five are
        // DoNotBattle, and three of them get AcceptS signs.
        var nData = muhang.loadData;
        nData.battleState = NPCBattleState.DoNotBattle;

        GameData gd = DataManager.I.currData;
        nData = gd.GetTaskNPCLoadData("k10018");
        nData.areaType = GameAreaType.WI_T2;
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.DoNotBattle;
        nData.taskSignType = TaskSignType.AcceptS;
        nData = gd.GetTaskNPCLoadData("k10044");
        nData.areaType = GameAreaType.WI_T2_H5_L1;
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.DoNotBattle;
        nData = gd.GetTaskNPCLoadData("k10042");
        nData.areaType = GameAreaType.WI_T2_H2_L1;
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.DoNotBattle;
        nData = gd.GetTaskNPCLoadData("k10043");
        nData.areaType = GameAreaType.WI_T2;
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.DoNotBattle;
        nData.taskSignType = TaskSignType.AcceptS;
        nData = gd.GetTaskNPCLoadData("k10022");
        nData.areaType = GameAreaType.WI_T2;
        nData.loadState = LoadState.LoadAndActive;
        nData.battleState = NPCBattleState.DoNotBattle;
        nData.taskSignType = TaskSignType.AcceptS;
        nData = gd.GetTaskNPCLoadData("k10026");
        nData.areaType = GameAreaType.FI_F1_A1;
        nData.loadState = LoadState.LoadAndActive;
        nData.missionId = GetNextMainMissionId();
        nData.battleState = NPCBattleState.BattleAndSendMissionParam;
        nData.taskSignType = TaskSignType.AcceptM;

        SetState(3);
        GameUIControl.Instance.AllowControl();

        // GetGameAreas turns the two index arrays into a list of GameAreaType, which is handed to
        // ResetRestrictArea after control is restored.
        List<GameAreaType> areas = TransferManager.Instance.GetGameAreas(
            new int[] { 0, 1, 2, 3, 4, 6, 7, 8, 9, 10, 11 },
            new int[] { 0, 1, 2, 4, 5, 6, 7, 8, 9 });
        MapManager.Instance.ResetRestrictArea(areas);
    }
}

/*
 * Handles two entries into one mission. At step 0 the assistant comes from the BattleMissionParam
 * and the rival k10004 is found in the area. The first dialog then leads to Procedure02, which
 * sets step 1, points k10004 at this mission and walks the player into ProcedureFight. At step 1
 * the roles are swapped: the rival comes from the parameter, the assistant is looked up and
 * ProcedureFight starts at once. Both paths then run a tutorial battle and a second dialog, walk
 * the rival off and unload it, and give k10003 the next main mission.
 */
using System;
using System.Collections.Generic;

public class Mission_M_2_2 : Mission
{
    private NPCBase assistant;

    private NPCBase rival;

    private PlayerControl player;

    private GameData gameData;

    public Mission_M_2_2()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        this.player = PlayerControl.Instance;
        this.gameData = DataManager.I.currData;
        GameUIControl.Instance.NotAllowControl();
        // Any step other than 0 or 1 only locks control and does nothing else.
        if (base.GetCurentStep() == 0)
        {
            this.assistant = ((BattleMissionParam)mp).npc;
            base.FindNPCInCurrArea((NPCBase npc) => this.rival = npc, "k10004", new Action(this.Procedure01), null);
            // new Int32[1] is a one-element array holding 0.
            List<GameAreaType> gameAreas = TransferManager.Instance.GetGameAreas(null, new Int32[1]);
            MapManager.Instance.ResetRestrictArea(gameAreas);
        }
        else if (base.GetCurentStep() == 1)
        {
            this.rival = ((BattleMissionParam)mp).npc;
            base.FindNPCInCurrArea((NPCBase npc) => this.assistant = npc, "k10003", new Action(this.ProcedureFight), null);
            List<GameAreaType> areaTypes = TransferManager.Instance.GetGameAreas(new Int32[1], new Int32[1]);
            MapManager.Instance.ResetRestrictArea(areaTypes);
        }
    }

    private void Procedure01()
    {
        this.assistant.TowardToRole(this.player);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogIds[0], new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        base.SetStep(1, true);
        NPCLoadData taskNPCLoadData = this.gameData.GetTaskNPCLoadData("k10004");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        // Its own hashId rather than the next main mission; the step-1 branch of HandleParam
        // expects the rival as mp.npc.
        taskNPCLoadData.missionId = this.hashId;
        taskNPCLoadData = this.gameData.GetTaskNPCLoadData("k10003");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 0, 0.18f));
        this.player.StartMove(moveCtrlNode, new Action(this.ProcedureFight));
    }

    private void ProcedureFight()
    {
        this.rival.TowardToRole(this.player);
        this.player.TowardToRole(this.rival);
        BattleTutorial.Instance.Play(BattleTutorial.Mode.Normal, new Action(this.Procedure03));
    }

    private void Procedure03()
    {
        // Only the battle flag is cleared; the rival stays loaded until Procedure06.
        NPCLoadData taskNPCLoadData = this.gameData.GetTaskNPCLoadData("k10004");
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        this.Procedure04();
    }

    private void Procedure04()
    {
        this.rival.TowardToRole(this.assistant);
        this.assistant.TowardToRole(this.rival);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogIds[1], new Action(this.Procedure05));
    }

    private void Procedure05()
    {
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        // Every branch walks the rival 8 or 9 tiles left in total, and the extra down step depends
        // on where the assistant and player stand. Example: a rival left of the assistant, with
        // the player's tY smaller than the rival's, goes left 1, down 1, left 7.
        if (this.rival.tX < this.assistant.tX)
        {
            if (this.player.tY < this.rival.tY)
            {
                moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
                moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
                moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 7, 0.1f));
            }
            else
            {
                moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
                moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 8, 0.1f));
            }
        }
        else if (this.player.tX < this.rival.tX)
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 9, 0.1f));
        }
        else
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 9, 0.1f));
        }
        // Procedure05X starts only after the rival's walk completes, then the player steps right 1
        // with a zero-length up entry.
        this.rival.StartMove(moveCtrlNode, new Action(this.Procedure05X));
    }

    private void Procedure05X()
    {
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 0, 0.1f));
        this.player.StartMove(moveCtrlNode, new Action(this.Procedure06));
    }

    private void Procedure06()
    {
        // The rival is hidden, its load data is set to DoNotLoad and usePositionSettings is
        // cleared.
        this.rival.gameObject.SetActive(false);
        NPCLoadData taskNPCLoadData = this.gameData.GetTaskNPCLoadData("k10004");
        taskNPCLoadData.loadState = LoadState.DoNotLoad;
        taskNPCLoadData.usePositionSettings = false;
        taskNPCLoadData = this.gameData.GetTaskNPCLoadData("k10003");
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
        // Opened after state 3 and control are restored; its callback does nothing.
        MonoSingleton<UIDialogMenu>.Instance.Open(this.assistant, (bool _) => {
        });
    }
}

/*
 * Plays a short scene with the NPC from the BattleMissionParam. After the pickup dialog,
 * Procedure01X moves that NPC one tile sideways, followed by a zero-length down entry. The move's
 * completion callback, Procedure02, copies the NPC's new position and facing into k10011's load
 * data and sends k10013 to area nextAreaID with the next main mission and a finish sign. It then
 * sets state 3 and restores control.
 */
using System;
public class Mission_M_17_1 : Mission
{
    private NPCBase colline;

    private PlayerControl player;

    /// <summary>
    /// Cast to GameAreaType when k10013 is placed in Procedure02.
    /// </summary>
    private int nextAreaID = 59;

    public Mission_M_17_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        this.player = PlayerControl.Instance;
        BattleMissionParam battleMissionParam = (BattleMissionParam)mp;
        GameUIControl.Instance.NotAllowControl();
        this.colline = battleMissionParam.npc;
        this.Procedure01();
        this.colline.RemoveTaskSign();
    }

    private void Procedure01()
    {
        this.colline.TowardToRole(this.player);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogId, new Action(this.Procedure01X));
    }

    private void Procedure01X()
    {
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        // A player left of the NPC makes it step right, otherwise left, so it steps to the side
        // away from the player or, on an equal column, to the left.
        if (this.player.tX < this.colline.tX)
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        }
        else
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        }
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 0, 0.1f));
        this.colline.StartMove(moveCtrlNode, new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        NPCLoadData taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10011");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        // The position and facing reached by the move are copied in and usePositionSettings is
        // switched on, so the stored data matches where the move ended.
        taskNPCLoadData.x = this.colline.tX;
        taskNPCLoadData.y = this.colline.tY;
        taskNPCLoadData.dir = this.colline.roleDir;
        taskNPCLoadData.usePositionSettings = true;
        taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10013");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        taskNPCLoadData.areaType = (GameAreaType)this.nextAreaID;
        taskNPCLoadData.taskSignType = TaskSignType.FinishM;
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

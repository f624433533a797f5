/*
 * Stages a meeting between two NPCs. The assistant comes from the BattleMissionParam, and the
 * rival is looked up by key k10004 in the current area, with Procedure01 passed as the lookup's
 * completion callback to open the first dialog. The rival is then placed near the assistant and
 * walked over, and both face each other for the second dialog. Procedure04 saves the rival's end
 * position, makes k10003 hand out the next main mission, sets state 3 and opens the assistant's
 * dialog.
 */
using System;

public class Mission_M_2_1 : Mission
{
    private NPCBase assistant;

    private NPCBase rival;

    private PlayerControl player;

    public Mission_M_2_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        this.player = PlayerControl.Instance;
        BattleMissionParam battleMissionParam = (BattleMissionParam)mp;
        GameUIControl.Instance.NotAllowControl();
        this.assistant = battleMissionParam.npc;
        base.FindNPCInCurrArea((NPCBase npc) => this.rival = npc, "k10004", new Action(this.Procedure01), null);
    }

    private void Procedure01()
    {
        this.assistant.TowardToRole(this.player);
        // pickUpDialogIds must hold at least two ids; index 1 is used in Procedure03.
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogIds[0], new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        // The rival is put nine tiles left of the assistant and at tY - 1; with the assistant at x
        // 20 it starts at x 11.
        this.rival.SetRolePoint(this.assistant.tX - 9, this.assistant.tY - 1);
        this.rival.gameObject.SetActive(true);
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        // Moving right 9 ends at x 20, the assistant's column; the other branch stops at x 19 and
        // then steps up once.
        if (this.player.tX < this.assistant.tX)
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 9, 0.1f));
        }
        else
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 8, 0.1f));
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        this.rival.StartMove(moveCtrlNode, new Action(this.Procedure03));
    }

    private void Procedure03()
    {
        this.assistant.TowardToRole(this.rival);
        this.rival.TowardToRole(this.assistant);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogIds[1], new Action(this.Procedure04));
    }

    private void Procedure04()
    {
        NPCLoadData taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        // The rival's final tile and facing are stored with usePositionSettings on, so its load
        // data matches where the walk ended.
        taskNPCLoadData.x = this.rival.tX;
        taskNPCLoadData.y = this.rival.tY;
        taskNPCLoadData.dir = this.rival.roleDir;
        taskNPCLoadData.usePositionSettings = true;
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
        // Opened after state 3 and control are restored; the callback does nothing.
        MonoSingleton<UIDialogMenu>.Instance.Open(this.assistant, (bool _) => {
        });
    }
}

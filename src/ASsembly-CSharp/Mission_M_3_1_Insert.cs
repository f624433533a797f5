/*
 * Plays an inserted scene only in area WO_T2. The NPC k10003 is found in the area and faces the
 * player, and an exclamation mark plays over the player. The player then walks to it, the pickup
 * dialog runs, and the NPC walks off. The final step moves the stored load data of k10003 and
 * k10005 to WO_T2_H4_L1, hides the live NPC, sets state 3 and restores control.
 */
using System;
public class Mission_M_3_1_Insert : Mission
{
    private NPCBase assistant;

    private PlayerControl player;

    public Mission_M_3_1_Insert()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        // In any other area it clears the static Mission.storying and returns before control is
        // locked, so no scene plays.
        if (TransferManager.Instance.currGameArea != GameAreaType.WO_T2)
        {
            Mission.storying = null;
            return;
        }
        this.player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        base.FindNPCInCurrArea((NPCBase npc) => this.assistant = npc, "k10003", new Action(this.Procedure01), null);
    }

    private void Procedure01()
    {
        this.assistant.TowardToRole(this.player);
        MapManager.Instance.GetExcalmatoryMark().Play(this.player, new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        // The player walks 3 tiles right in total, with one down step inserted after the first
        // when its tY is greater than the assistant's.
        if (this.player.tY > this.assistant.tY)
        {
            moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        }
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2, 0.1f));
        this.player.StartMove(moveCtrlNode, new Action(this.Procedure03));
    }

    private void Procedure03()
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogId, new Action(this.Procedure04));
    }

    private void Procedure04()
    {
        MoveCtrlNode moveCtrlNode = new MoveCtrlNode();
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        moveCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 5, 0.1f));
        this.assistant.StartMove(moveCtrlNode, new Action(this.Procedure05));
    }

    private void Procedure05()
    {
        NPCLoadData taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.areaType = GameAreaType.WO_T2_H4_L1;
        taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10005");
        taskNPCLoadData.areaType = GameAreaType.WO_T2_H4_L1;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        this.assistant.gameObject.SetActive(false);
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * Locks control, turns the NPC taken from the BattleMissionParam toward the player and opens the
 * pickup dialog. The close callback, Procedure02, sets k10012 to battle with the next main mission
 * id, puts an AcceptM sign on the same NPC, sets state 3 and unlocks control.
 */
using System;
public class Mission_M_15_3 : Mission
{
    private NPCBase anna;

    private PlayerControl player;

    public Mission_M_15_3()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        this.player = PlayerControl.Instance;
        BattleMissionParam battleMissionParam = (BattleMissionParam)mp;
        GameUIControl.Instance.NotAllowControl();
        this.anna = battleMissionParam.npc;
        this.Procedure01();
        this.anna.RemoveTaskSign();
    }

    private void Procedure01()
    {
        this.anna.TowardToRole(this.player);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogId, new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        NPCLoadData taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10012");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        // Set on the live NPC object, unlike the load-data changes above.
        this.anna.AddTaskSign(TaskSignType.AcceptM);
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

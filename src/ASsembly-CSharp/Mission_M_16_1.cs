/*
 * Locks control, turns the NPC from the BattleMissionParam to the player and opens the pickup
 * dialog. When it closes, Procedure02 makes k10012 loaded but not battleable and points k10011 at
 * the next main mission with a finish sign in its load data. It then sets state 3 and unlocks
 * control.
 */
using System;
public class Mission_M_16_1 : Mission
{
    private NPCBase anna;

    private PlayerControl player;

    public Mission_M_16_1()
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
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10011");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        // The finish sign goes into k10011's stored load data rather than onto a live NPC object.
        taskNPCLoadData.taskSignType = TaskSignType.FinishM;
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

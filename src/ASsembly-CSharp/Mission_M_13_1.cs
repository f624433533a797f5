/*
 * Scripts one scene around the NPC delivered in a BattleMissionParam. Player control is locked,
 * the NPC turns to the player and the pickup dialog opens. Its close callback, Procedure02,
 * rewrites the stored load data of k10010 and k10011, adds a finish sign to the live k10011, sets
 * the mission state to 3 and restores control.
 */
using System;
public class Mission_M_13_1 : Mission
{
    private NPCBase yasi;

    private PlayerControl player;

    public Mission_M_13_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        this.player = PlayerControl.Instance;
        // A direct cast, so any other MissionParam type throws here.
        BattleMissionParam battleMissionParam = (BattleMissionParam)mp;
        GameUIControl.Instance.NotAllowControl();
        this.yasi = battleMissionParam.npc;
        this.Procedure01();
        this.yasi.RemoveTaskSign();
    }

    private void Procedure01()
    {
        this.yasi.TowardToRole(this.player);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogId, new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        NPCLoadData taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10010");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10011");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        // k10011 gets the next main mission id, while k10010 is left loaded but set to
        // DoNotBattle.
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        RoleManager.Instance.GetNPCByNameKey("k10011").AddTaskSign(TaskSignType.FinishM);
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * After duoer's pick-up dialog, stops duoer from battling. k10036's load data gets the next main
 * mission id, BattleAndSendMissionParam and a FinishM sign. WaitingForSubmit is then set and input
 * unlocked.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_21_4 : Mission
{
    private NPCBase duoer;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        duoer = (mp as BattleMissionParam).npc;
        Procedure01();
        duoer.RemoveTaskSign();
    }

    private void Procedure01()
    {
        duoer.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        var duoerLD = duoer.loadData;
        duoerLD.battleState = NPCBattleState.DoNotBattle;
        // Unlike the k10017 and k10020 handoffs, neither loadState nor areaType is changed here,
        // so k10036 keeps the load and area settings it already has.
        var k10036 = DataManager.I.currData.GetTaskNPCLoadData("k10036");
        k10036.missionId = GetNextMainMissionId();
        k10036.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10036.taskSignType = TaskSignType.FinishM;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

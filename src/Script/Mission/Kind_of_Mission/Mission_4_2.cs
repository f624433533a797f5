/*
 * Follows the pattern of Mission_M_4_1 with the two NPCs' roles swapped. After one dialog, k10005
 * stops battling, and k10003 is set to load active, battle with a mission param for the next main
 * mission and show an accept sign. Input is blocked from HandleParam until Procedure02 ends.
 */
using DG.Tweening;
using UnityEngine;
/// <summary>
/// 任务4，任务D
/// 此类任务的开始是分主线任务
/// </summary>
public class Mission_M_4_2 : Mission
{
    NPCBase ezeno;

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        // The dialog is opened before ezeno is read from mp; Procedure02 does not use ezeno and
        // looks up k10003 by key instead.
        Procedure01();

        ezeno = (mp as BattleMissionParam).npc;
        ezeno.RemoveTaskSign();
    }

    void Procedure01()
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        NPCLoadData finishNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10005");
        finishNpcLoad.loadState = LoadState.LoadAndActive;
        finishNpcLoad.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData assistantNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        assistantNpcLoad.loadState = LoadState.LoadAndActive;
        assistantNpcLoad.missionId = GetNextMainMissionId();
        assistantNpcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;

        RoleManager.Instance.GetNPCByNameKey("k10003").AddTaskSign(TaskSignType.AcceptM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}

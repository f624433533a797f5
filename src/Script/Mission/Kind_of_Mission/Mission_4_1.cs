/*
 * Plays one dialog with the NPC handed in by the mission parameter, then moves the story on. After
 * the dialog, k10003 stops battling, and k10005 is set to load active, carry the next main mission
 * id and show a finish sign. Input is blocked from HandleParam until Procedure02 ends.
 */
using DG.Tweening;
using UnityEngine;
/// <summary>
/// 任务4，任务D
/// 此类任务的开始是分主线任务
/// </summary>
public class Mission_M_4_1 : Mission
{
    NPCBase assistant;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        //协助者在手上，已经找到了，无须再找
        assistant = (mp as BattleMissionParam).npc;

        // The dialog is opened before the sign is removed. Both act on the NPC taken from mp,
        // which must be a BattleMissionParam, because the as-cast above yields null for any other
        // type.
        Procedure01();
        assistant.RemoveTaskSign();
    }

    void Procedure01()
    {
        assistant.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        NPCLoadData assistantNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10003");
        assistantNpcLoad.loadState = LoadState.LoadAndActive;
        assistantNpcLoad.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData finishNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10005");
        finishNpcLoad.loadState = LoadState.LoadAndActive;
        finishNpcLoad.missionId = GetNextMainMissionId();
        finishNpcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;

        // The stored load data above and the live NPC found here are updated separately, and only
        // the live object receives the sign.
        NPCBase finishNpc = RoleManager.Instance.GetNPCByNameKey("k10005");
        finishNpc.AddTaskSign(TaskSignType.FinishM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}

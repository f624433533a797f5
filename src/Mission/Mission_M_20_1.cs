/*
 * After billy's pick-up dialog, hands the story from billy to the live npc keyed k10036.
 * Procedure02 stops billy from battling and gives k10036 the next main mission id,
 * BattleAndSendMissionParam and a FinishM sign. It then sets WaitingForSubmit and unlocks input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_20_1 : Mission
{
    private NPCBase billy;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        billy = (mp as BattleMissionParam).npc;
        Procedure01();
        billy.RemoveTaskSign();
    }

    private void Procedure01()
    {
        billy.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        var billyLD = billy.loadData;
        billyLD.battleState = NPCBattleState.DoNotBattle;
        // k10036 is fetched as a live npc and used without a null check, so it must be present
        // when the dialog ends.
        var k10036 = RoleManager.Instance.GetNPCByNameKey("k10036");
        var k10036LD = k10036.loadData;
        k10036LD.missionId = GetNextMainMissionId();
        k10036LD.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10036.AddTaskSign(TaskSignType.FinishM);
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * Keeps the story on billy. After billy's pick-up dialog, Procedure02 stores the next main mission
 * id with BattleAndSendMissionParam in billy's own load data, gives it an AcceptM sign, marks this
 * mission WaitingForSubmit and unlocks input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_19_3 : Mission
{
    private NPCBase billy;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        billy = (mp as BattleMissionParam).npc;
        Procedure01();
        // billy's old sign is cleared here; the AcceptM sign is added later by the dialog
        // callback.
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
        billyLD.missionId = GetNextMainMissionId();
        billyLD.battleState = NPCBattleState.BattleAndSendMissionParam;
        billy.AddTaskSign(TaskSignType.AcceptM);
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

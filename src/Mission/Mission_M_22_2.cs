/*
 * Keeps the story on monika. After its pick-up dialog, Procedure02 stores the next main mission id
 * with BattleAndSendMissionParam in monika's load data, adds an AcceptM sign, sets
 * WaitingForSubmit and unlocks input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_22_2 : Mission
{
    private NPCBase monika;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        monika = (mp as BattleMissionParam).npc;
        Procedure01();
        // The old sign is cleared once the dialog is opened; Procedure02 puts an AcceptM sign
        // back.
        monika.RemoveTaskSign();
    }

    private void Procedure01()
    {
        monika.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        var monikaLD = monika.loadData;
        monikaLD.missionId = GetNextMainMissionId();
        monikaLD.battleState = NPCBattleState.BattleAndSendMissionParam;
        monika.AddTaskSign(TaskSignType.AcceptM);
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

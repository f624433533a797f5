/*
 * Keeps the story on eall. After eall's pick-up dialog, Procedure02 writes the next main mission
 * id and BattleAndSendMissionParam into eall's load data, adds an AcceptM sign, sets
 * WaitingForSubmit and unlocks input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_20_2: Mission
{
    private NPCBase eall;
    private PlayerControl player;
    
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        eall = (mp as BattleMissionParam).npc;
        Procedure01();
        // The old sign is removed here, and the AcceptM sign comes back in Procedure02 from the
        // dialog callback.
        eall.RemoveTaskSign();
    }

    private void Procedure01()
    {
        eall.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        var eallLD = eall.loadData;
        eallLD.missionId = GetNextMainMissionId();
        eallLD.battleState = NPCBattleState.BattleAndSendMissionParam;
        eall.AddTaskSign(TaskSignType.AcceptM);
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

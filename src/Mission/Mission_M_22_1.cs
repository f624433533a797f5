/*
 * After eall's pick-up dialog, moves the story from eall to the live npc keyed k10014. eall stops
 * battling, and k10014 gets the next main mission id, BattleAndSendMissionParam and a FinishM
 * sign. WaitingForSubmit is then set and input unlocked.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_22_1: Mission
{
    private NPCBase eall;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        eall = (mp as BattleMissionParam).npc;
        Procedure01();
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
        eallLD.battleState = NPCBattleState.DoNotBattle;
        // Fetched as a live npc and used without a null check, so k10014 must be present when the
        // dialog ends.
        var k10014 = RoleManager.Instance.GetNPCByNameKey("k10014");
        var k10014LD = k10014.loadData;
        k10014LD.missionId = GetNextMainMissionId();
        k10014LD.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10014.AddTaskSign(TaskSignType.FinishM);
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

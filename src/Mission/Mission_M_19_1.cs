/*
 * After billy's pick-up dialog, shifts the story from billy to the npc keyed k10016. Procedure02
 * activates that npc's game object and sets its load data to load active with the next main
 * mission id and a ContinueM sign. It then stops billy from battling before setting
 * WaitingForSubmit and unlocking input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_19_1 : Mission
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
        var monika = RoleManager.Instance.GetNPCByNameKey("k10016");
        // SetActive(true) shows k10016 now, and LoadAndActive in its load data keeps it shown on
        // later loads.
        monika.gameObject.SetActive(true);
        var monikaLD = monika.loadData;
        monikaLD.loadState = LoadState.LoadAndActive;
        monikaLD.missionId = GetNextMainMissionId();
        monikaLD.battleState = NPCBattleState.BattleAndSendMissionParam;
        monika.AddTaskSign(TaskSignType.ContinueM);
        var billyLD = billy.loadData;
        billyLD.battleState = NPCBattleState.DoNotBattle;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * After eall's pick-up dialog, moves the next main mission to k10017 through its stored load data
 * rather than a live npc. eall stops battling. k10017 is set to load active in area nextAreaID
 * with the mission id, BattleAndSendMissionParam and a ContinueM sign.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_21_1 : Mission
{
    private NPCBase eall;
    private PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType when written into k10017's areaType.
    /// </summary>
    private int nextAreaID = 209;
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
        var k10017LD = DataManager.I.currData.GetTaskNPCLoadData("k10017");
        k10017LD.loadState = LoadState.LoadAndActive;
        k10017LD.missionId = GetNextMainMissionId();
        k10017LD.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10017LD.areaType = (GameAreaType)nextAreaID;
        // The sign is written into load data instead of using AddTaskSign, because only load data
        // is fetched for k10017; that load data is used without a null check.
        k10017LD.taskSignType = TaskSignType.ContinueM;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

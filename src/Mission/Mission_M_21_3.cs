/*
 * After yiyi's pick-up dialog, stops yiyi from battling and rewrites the load data for k10020. It
 * now loads active in area nextAreaID with the next main mission id, BattleAndSendMissionParam and
 * a ContinueM sign. WaitingForSubmit is then set and input unlocked.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_21_3 : Mission
{
    private NPCBase yiyi;
    private PlayerControl player;
    private int nextAreaID = 207;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        yiyi = (mp as BattleMissionParam).npc;
        Procedure01();
        yiyi.RemoveTaskSign();
    }

    private void Procedure01()
    {
        yiyi.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId,Procedure02);
    }

    private void Procedure02()
    {
        var yiyiLD = yiyi.loadData;
        yiyiLD.battleState = NPCBattleState.DoNotBattle;
        // Despite the name, k10020 holds load data rather than an npc, so the sign goes into
        // taskSignType. No null check is done, so the key must exist.
        var k10020 = DataManager.I.currData.GetTaskNPCLoadData("k10020");
        k10020.loadState = LoadState.LoadAndActive;
        k10020.missionId = GetNextMainMissionId();
        k10020.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10020.areaType = (GameAreaType)nextAreaID;
        k10020.taskSignType = TaskSignType.ContinueM;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

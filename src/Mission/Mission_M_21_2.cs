/*
 * After mondo's pick-up dialog, stops mondo from battling. The load data fetched by key k10019 is
 * set to load active in area nextAreaID, holding the next main mission id with
 * BattleAndSendMissionParam and a ContinueM sign. WaitingForSubmit is then set and input unlocked.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_21_2 : Mission
{
    private NPCBase mondo;
    private PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType when written into the fetched load data's areaType.
    /// </summary>
    private int nextAreaID = 203;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        mondo = (mp as BattleMissionParam).npc;
        Procedure01();
        mondo.RemoveTaskSign();
    }

    private void Procedure01()
    {
        mondo.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        var mondLD = mondo.loadData;
        mondLD.battleState = NPCBattleState.DoNotBattle;
        // The load data is used without a null check, so key k10019 must exist in DataManager's
        // currData.
        var k10018LD = DataManager.I.currData.GetTaskNPCLoadData("k10019");
        k10018LD.loadState = LoadState.LoadAndActive;
        k10018LD.missionId = GetNextMainMissionId();
        k10018LD.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10018LD.areaType = (GameAreaType)nextAreaID;
        k10018LD.taskSignType = TaskSignType.ContinueM;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

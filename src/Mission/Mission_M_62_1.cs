/*
 * After bote's pick-up dialog, stops bote from battling and rearranges the load data of three
 * npcs. k14015 loads active in TH_T1, holding the next main mission with an AcceptM sign. k14043,
 * if present, loads active in TH_T1 with a fixed mission id and an AcceptS sign. k14025, if
 * present, moves to TH_T1_H1_L1 but is set not to load.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_62_1 : Mission
{
    private NPCBase bote;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        bote = (mp as BattleMissionParam).npc;
        bote.RemoveTaskSign();
        Procedure01();
    }

    private void Procedure01()
    {
        bote.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        bote.loadData.battleState = NPCBattleState.DoNotBattle;
        // k14015 is used without a null check, unlike k14043 and k14025, so its load data must
        // exist.
        var ld1 = DataManager.I.currData.GetTaskNPCLoadData("k14015");
        ld1.loadState = LoadState.LoadAndActive;
        ld1.missionId = GetNextMainMissionId();
        ld1.areaType = GameAreaType.TH_T1;
        ld1.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld1.taskSignType = TaskSignType.AcceptM;

        var ld2 = DataManager.I.currData.GetTaskNPCLoadData("k14043");
        if(ld2!=null)
        {
            ld2.areaType = GameAreaType.TH_T1;
            ld2.loadState=LoadState.LoadAndActive;
            ld2.battleState = NPCBattleState.BattleAndSendMissionParam;
            // A fixed id rather than GetNextMainMissionId, paired with an AcceptS sign instead of
            // a main-mission sign.
            ld2.missionId = 30105;
            ld2.taskSignType = TaskSignType.AcceptS;
        }

        var ld3 = DataManager.I.currData.GetTaskNPCLoadData("k14025");
        if(ld3!=null)
        {
            ld3.areaType = GameAreaType.TH_T1_H1_L1;
            ld3.loadState = LoadState.DoNotLoad;
        }

        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

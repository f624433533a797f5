/*
 * After the pickup dialog with the NPC from the BattleMissionParam, that NPC stops battling.
 * Another task NPC is loaded active in WZ_F2_A1 with the next main mission id,
 * BattleAndSendMissionParam and a FinishM sign, then mission state 3 is set and input unlocked.
 * Input stays locked until the dialog closes.
 */
using UnityEngine;

/// <summary>
/// 正义道馆：REPL2里卡
/// </summary>
public class Mission_M_39_1 : Mission
{
    PlayerControl player;
    NPCBase carol;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        carol = ((BattleMissionParam)mp).npc;
        carol.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        carol.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        NPCLoadData npcLoadData = carol.loadData;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10052");
        npcLoadData.areaType = GameAreaType.WZ_F2_A1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoadData.taskSignType = TaskSignType.FinishM;

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }


}

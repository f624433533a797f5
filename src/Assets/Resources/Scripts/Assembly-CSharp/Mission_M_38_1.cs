/*
 * After the pickup dialog with the NPC from the BattleMissionParam, that NPC stops battling.
 * Another task NPC is placed in FI_T1_H6_L1, loaded active, with the next main mission id,
 * BattleAndSendMissionParam and a FinishM sign. Mission state 3 is set and input unlocked last.
 */
using UnityEngine;

/// <summary>
/// 反对力量
/// </summary>
public class Mission_M_38_1 : Mission
{
    PlayerControl player;
    NPCBase caesar;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        // The direct cast throws if mp is not a BattleMissionParam.
        caesar = ((BattleMissionParam)mp).npc;
        caesar.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        caesar.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);


    }

    void Procedure02()
    {
        NPCLoadData npcLoadData = caesar.loadData;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10031");
        npcLoadData.areaType = GameAreaType.FI_T1_H6_L1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoadData.taskSignType = TaskSignType.FinishM;

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }
}

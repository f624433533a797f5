/*
 * Talks with the NPC from the BattleMissionParam. After the pickup dialog closes, Procedure02
 * stops that NPC from battling, places another task NPC in area FI_T1_H3_L1 with the next main
 * mission id and a ContinueM sign, and sets mission state 3. Input is locked from HandleParam
 * until Procedure02 ends.
 */
using UnityEngine;

public class Mission_M_33_1 : Mission
{
    PlayerControl player;
    NPCBase dives;



    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        // The direct cast throws if mp is not a BattleMissionParam.
        dives = ((BattleMissionParam)mp).npc;
        dives.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        dives.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        NPCLoadData npcLoadData = dives.loadData;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10007");
        npcLoadData.areaType = GameAreaType.FI_T1_H3_L1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoadData.taskSignType = TaskSignType.ContinueM;

        SetState(3);

        GameUIControl.Instance.AllowControl();

    }


}

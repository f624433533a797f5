/*
 * Plays a scripted exchange with the NPC carried in a BattleMissionParam, then hands the story on
 * to other NPCs. Input is locked, the NPC's task sign is removed and it turns to the player. The
 * pickup dialog's close callback runs Procedure02, which edits stored NPC load data, sets mission
 * state 3 and unlocks input, so input stays locked until that dialog closes.
 */
using UnityEngine;

public class Mission_M_32_1 : Mission
{
    PlayerControl player;
    NPCBase xueli;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        xueli = ((BattleMissionParam)mp).npc;
        xueli.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        xueli.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }


    void Procedure02()
    {
        NPCLoadData npcLoadData = xueli.loadData;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10027");
        npcLoadData.areaType = GameAreaType.FI_T1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        // This NPC gets the next main mission id together with BattleAndSendMissionParam, which
        // links it to the following story step, while the talking NPC above was switched to
        // DoNotBattle.
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoadData.taskSignType = TaskSignType.FinishM;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10028");
        npcLoadData.areaType = GameAreaType.FI_T1;
        npcLoadData.loadState = LoadState.LoadAndInactive;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        SetState(3);

        GameUIControl.Instance.AllowControl();

    }


}

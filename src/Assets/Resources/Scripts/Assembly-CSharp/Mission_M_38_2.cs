/*
 * Runs a story battle with the NPC from the BattleMissionParam after the pickup dialog.
 * StartStroyBattle gets Procedure03 and a second callback that puts back a FinishM sign.
 * Procedure03 stops the NPC battling and gives the next main mission id and an AcceptM sign to an
 * NPC in WZ_F3_A1. It also sets an AcceptS sign on another NPC and loads four more as
 * non-battling, then sets state 3 and unlocks input.
 */
using UnityEngine;
/// <summary>
/// 对面延浩战斗
/// </summary>
public class Mission_M_38_2 : Mission
{
    PlayerControl player;
    NPCBase yanhao;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        yanhao = ((BattleMissionParam)mp).npc;
        yanhao.RemoveTaskSign();
        Procedure01();
    }



    void Procedure01()
    {
        yanhao.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);


    }

    void Procedure02()
    {
        // Captured before the battle so the sign can be written to load data when the NPC
        // reference is null, including a destroyed Unity object.
        NPCLoadData ld = yanhao.loadData;
        StartStroyBattle(Procedure03, () => 
        {
            if (yanhao != null)
            {
                yanhao.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                ld.taskSignType = TaskSignType.FinishM;
            }
        }, true, -1, -1);
    }


    void Procedure03()
    {
        NPCLoadData npcLoadData = yanhao.loadData;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10051");
        npcLoadData.areaType = GameAreaType.WZ_F3_A1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoadData.taskSignType = TaskSignType.AcceptM;

        // Only the sign changes for this NPC; its area, load state and mission id stay as stored.
        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10029");
        npcLoadData.taskSignType = TaskSignType.AcceptS;


        // These four NPCs are only placed and loaded active, with DoNotBattle and no mission id
        // set.
        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10045");
        npcLoadData.areaType = GameAreaType.FI_T1_H4_L1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10046");
        npcLoadData.areaType = GameAreaType.FI_T1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10047");
        npcLoadData.areaType = GameAreaType.FI_T1_H9_L1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10048");
        npcLoadData.areaType = GameAreaType.FI_T1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;





        SetState(3);

        GameUIControl.Instance.AllowControl();
    }



}

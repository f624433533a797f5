/*
 * Runs a scene before a story battle and then reconfigures the world. The NPC from the
 * BattleMissionParam faces the player and its dialog opens, and Procedure02 starts a story battle
 * through the base class. Procedure04 rewrites the stored load data of twelve task NPCs, resets
 * the restricted map areas, sets state 3 and restores control. Control is locked in HandleParam
 * and is only unlocked at the end of Procedure04, so it stays locked through the whole sequence
 * unless the base battle code changes it.
 */
using System;
using System.Collections.Generic;
public class Mission_M_17_2 : Mission
{
    private NPCBase zoe;

    private PlayerControl player;

    /// <summary>
    /// Cast to GameAreaType to place k10014, k10015, k10016 and k10036 in Procedure04.
    /// </summary>
    private int nextAreaID = 200;

    public Mission_M_17_2()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        this.player = PlayerControl.Instance;
        BattleMissionParam battleMissionParam = (BattleMissionParam)mp;
        GameUIControl.Instance.NotAllowControl();
        this.zoe = battleMissionParam.npc;
        this.Procedure01();
        this.zoe.RemoveTaskSign();
    }

    private void Procedure01()
    {
        this.zoe.TowardToRole(this.player);
        MonoSingleton<UIDialogMenu>.Instance.Open(this.pickUpDialogId, new Action(this.Procedure02));
    }

    private void Procedure02()
    {
        // The load data is captured before the battle, so the finish sign can still be recorded if
        // zoe compares equal to null when the second callback runs.
        NPCLoadData taskSignType = this.zoe.loadData;
        // Procedure04 and the sign lambda are handed to StartStroyBattle as separate callbacks;
        // which of them runs, and when, is decided by the base class.
        base.StartStroyBattle(new Action(this.Procedure04), () => {
            if (this.zoe != null)
            {
                this.zoe.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                taskSignType.taskSignType = TaskSignType.FinishM;
            }
        }, true, -1, -1);
    }

    private void Procedure04()
    {
        // Every NPC below is fetched from this one GameData instance. Each block sets area, load
        // state and battle state for one key before the local moves on to the next.
        GameData currData = DataManager.I.currData;
        NPCLoadData taskNPCLoadData = currData.GetTaskNPCLoadData("k10013");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10009");
        taskNPCLoadData.areaType = GameAreaType.WO_F3_A1;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData.taskSignType = TaskSignType.AcceptS;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10011");
        taskNPCLoadData.areaType = GameAreaType.WO_T3;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData.taskSignType = TaskSignType.AcceptS;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10010");
        taskNPCLoadData.areaType = GameAreaType.WO_T3;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData.taskSignType = TaskSignType.AcceptS;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10032");
        taskNPCLoadData.areaType = GameAreaType.WO_T3_H9_L1;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData.taskSignType = TaskSignType.AcceptS;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10033");
        taskNPCLoadData.areaType = GameAreaType.WO_F4_A1;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        // A fixed mission id, unlike k10014, which gets the next main mission id.
        taskNPCLoadData.missionId = 30013;
        taskNPCLoadData.taskSignType = TaskSignType.AcceptS;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10035");
        taskNPCLoadData.areaType = GameAreaType.WO_T3_H2_L1;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10034");
        taskNPCLoadData.areaType = GameAreaType.WO_F5_A1;
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10014");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        taskNPCLoadData.areaType = (GameAreaType)this.nextAreaID;
        taskNPCLoadData.taskSignType = TaskSignType.AcceptM;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10015");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.areaType = (GameAreaType)this.nextAreaID;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10016");
        // k10016 is the one NPC here set to LoadAndInactive.
        taskNPCLoadData.loadState = LoadState.LoadAndInactive;
        taskNPCLoadData.areaType = (GameAreaType)this.nextAreaID;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        taskNPCLoadData = currData.GetTaskNPCLoadData("k10036");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.areaType = (GameAreaType)this.nextAreaID;
        taskNPCLoadData.battleState = NPCBattleState.DoNotBattle;
        // Builds the allowed area list from two index arrays and passes it to ResetRestrictArea
        // before the mission is closed with state 3.
        List<GameAreaType> gameAreas = TransferManager.Instance.GetGameAreas(new Int32[] { 0, 1, 2, 3, 4 }, new Int32[] { 0, 1, 2, 4, 6, 7 });
        MapManager.Instance.ResetRestrictArea(gameAreas);
        base.SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * State 1 sets state 2, locks control and plays the pickup dialog for ShuMai; state 2 replays the
 * not-done dialog. After the pickup dialog ShuMai's sign is removed and ShuMai stays peaceful in
 * WI_T1. Another NPC in WI_F1_A1 is set to battle and report to mission 30108. Upgrade_2_8_0S
 * edits save records directly once mission 1062 reaches state 3: it can move 2165 or 3031 out of
 * state 0 and queue an unlock.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission_S_31_1 : Mission {

    private NPCBase ShuMai;

    public override void HandleParam(MissionParam mp)
    {
        if (state == 1)
        {
            // The state is set before the dialog, so calls made while it is open take the not-done
            // branch.
            SetState(2);
            GameUIControl.Instance.NotAllowControl();
            ShuMai = RoleManager.Instance.GetNPCByNameKey("k12005");
            UIDialogMenu.Instance.Open(pickUpDialogId, Step01);
        }
        else if(state ==2)
        {
            UIDialogMenu.Instance.Open(undoneDialogId, () => 
            {
                GameUIControl.Instance.AllowControl();
            });
        }
    }

    private void Step01()
    {
        UIDialogMenu.Instance.PlayTaskTips(true);
        ShuMai.RemoveTaskSign();

        GameData gameData = DataManager.I.currData;
        NPCLoadData loadData = gameData.GetTaskNPCLoadData("k12005");
        loadData.areaType = GameAreaType.WI_T1;
        loadData.loadState = LoadState.LoadAndActive;
        loadData.battleState = NPCBattleState.DoNotBattle;

        // The same NPC is made peaceful by Mission_S_31_2.Step01, which ends its battle role.
        NPCLoadData elite_data = gameData.GetTaskNPCLoadData("k11005");
        elite_data.areaType = GameAreaType.WI_F1_A1;
        elite_data.loadState = LoadState.LoadAndActive;
        elite_data.battleState = NPCBattleState.BattleAndSendMissionParam;
        elite_data.missionId = 30108;
        elite_data.taskSignType = TaskSignType.FinishM;
        GameUIControl.Instance.AllowControl();
    }

    /// <summary>
    /// Looks for mission 1062. Only when its state is 3 or more does it scan the whole list again
    /// for 2165 or 3031.
    /// </summary>
    private void Upgrade_2_8_0S()
    {
        List<MissionData> mdList = DataManager.I.currData.missions;
        for (int i = 0, length = mdList.Count; i < length; i++)
        {
            MissionData missionData = mdList[i];
            if (missionData.hashId == 1062)
            {
                if (missionData.state >= 3)
                {
                    // The inner scan starts again at index 0. It stops at the first 2165 record
                    // but continues past a 3031 record. Example: with 3031 before 2165 both can
                    // change; with 2165 first, 3031 is never reached.
                    for (int j = 0; j < length; j++)
                    {
                        MissionData secondData = mdList[j];
                        if (secondData.hashId == 2165)
                        {
                            // Only a record still at state 0 changes, so a second run leaves
                            // records already at 1 alone.
                            if (secondData.state == 0)
                            {
                                secondData.state = 1;
                                IdPairState pair = new IdPairState();

                                pair = new IdPairState();
                                pair.id = 30107;
                                pair.toState = MissionState.UnLocked;
                                // The unlock of 30107 is queued in the manager's state cache,
                                // while the 2165 record's own state is set directly above.
                                MissionManager.Instance.AddCacheState(pair);

                                // ShuMai is bound to mission 30107 and shown active in WI_T1 with
                                // an accept sign.
                                NPCLoadData shuMaiData = DataManager.I.currData.GetTaskNPCLoadData("k12005");
                                shuMaiData.missionId = 30107;
                                shuMaiData.areaType = GameAreaType.WI_T1;
                                shuMaiData.loadState = LoadState.LoadAndActive;
                                shuMaiData.battleState = NPCBattleState.BattleAndSendMissionParam;
                                shuMaiData.taskSignType = TaskSignType.AcceptS;
                            }
                            break;
                        }
                        else if (secondData.hashId == 3031)
                        {
                            if (secondData.state == 0)
                            {
                                // Same pattern for 3031: the record moves to state 1 and an unlock
                                // of 30105 is queued.
                                secondData.state = 1;

                                IdPairState pair = new IdPairState();
                                pair = new IdPairState();
                                pair.id = 30105;
                                pair.toState = MissionState.UnLocked;
                                MissionManager.Instance.AddCacheState(pair);

                                // Gloria is bound to mission 30105 in TH_T1. Unlike the ShuMai
                                // branch, the task sign is left as it was.
                                NPCLoadData gloriaData = DataManager.I.currData.GetTaskNPCLoadData("k14043");
                                gloriaData.missionId = 30105;
                                gloriaData.areaType = GameAreaType.TH_T1;
                                gloriaData.loadState = LoadState.LoadAndActive;
                                gloriaData.battleState = NPCBattleState.BattleAndSendMissionParam;
                            }
                        }
                    }
                }

                // Stops after the first 1062 record whatever its state, so later records are never
                // examined.
                break;
            }
        }
    }
}

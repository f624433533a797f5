/*
 * Handles the battle param sent by an NPC. The NPC turns to the player, its sign is removed and
 * its saved data stops it from battling, and a dialog opens while input is locked. The dialog's
 * callback sets up task NPC k10068 as in the previous step, and also saves a fixed map, area,
 * position and facing for it. It then leaves the mission waiting for submission and restores
 * input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_58_2 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        // The cast throws InvalidCastException if the param is not a BattleMissionParam.
        var bp = (BattleMissionParam)mp;
        var npc = bp.npc;
        npc.TowardToRole(PlayerControl.Instance);
        npc.RemoveTaskSign();
        // DoNotBattle is written to the saved load data, so this NPC stops triggering the battle
        // flow.
        npc.loadData.battleState = NPCBattleState.DoNotBattle;
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, () =>
        {
            var data = DataManager.I.currData.GetTaskNPCLoadData("k10068");
            if (data != null)
            {
                data.battleState = NPCBattleState.BattleAndSendMissionParam;
                data.missionId = GetNextMainMissionId();
                data.taskSignType = TaskSignType.FinishM;
                // These placement fields go only into k10068's saved load data; the live NPC, if
                // found, gets just the sign.
                data.areaType = GameAreaType.PS_F3_A1;
                data.mapType = MapAreaType.TM_Pasai;
                data.usePositionSettings = true;
                data.x = 115;
                data.y = 103;
                data.dir = RoleDir.down;
                var k10068 = RoleManager.Instance.GetNPCByNameKey("k10068");
                if (k10068 != null)
                {
                    k10068.SetTaskSign(TaskSignType.FinishM);
                }
                SetState(MissionState.WaitingForSubmit);
                GameUIControl.Instance.AllowControl();
                return;
            }
            // If the data is missing, input stays locked and only this warning is logged.
            Debug.LogWarning("[Error] Not found task npc load data, key = k10068");

        });
    }
}

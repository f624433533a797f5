/*
 * After butler's pick-up dialog, butler steps one tile sideways and turns down, and its resulting
 * tile and facing are saved into its load data. k14023 is set to load active in TH_T1_H2_L1 with
 * the next main mission id, BattleAndSendMissionParam and a FinishM sign. Input stays locked until
 * Procedure03.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_63_1 : Mission
{
    private NPCBase butler;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        butler = (mp as BattleMissionParam).npc;
        butler.RemoveTaskSign();
        Procedure01();
    }

    private void Procedure01()
    {
        butler.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        var mcn = new MoveCtrlNode();
        // butler steps away from the player's column. Player tX 8 and butler tX 10 gives one step
        // right; equal tX gives one step left.
        if (player.tX < butler.tX)
        {
            mcn.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1));
        }
        else
        {
            mcn.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1));
        }
        
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.down, 0));
        butler.StartMove(mcn, Procedure03);
    }

    private void Procedure03()
    {
        var ld1 = butler.loadData;
        // Copying the tile and facing after the walk, with usePositionSettings set, keeps butler's
        // load data matching where it stopped.
        ld1.x = butler.tX;
        ld1.y = butler.tY;
        ld1.dir = butler.roleDir;
        ld1.usePositionSettings = true;
        ld1.battleState = NPCBattleState.DoNotBattle;

        var ld2 = DataManager.I.currData.GetTaskNPCLoadData("k14023");
        ld2.loadState = LoadState.LoadAndActive;
        ld2.areaType = GameAreaType.TH_T1_H2_L1;
        ld2.missionId = GetNextMainMissionId();
        ld2.battleState = NPCBattleState.BattleAndSendMissionParam;
        ld2.taskSignType = TaskSignType.FinishM;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

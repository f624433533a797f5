/*
 * Locks input, walks the player to tile 111, 64 and runs a story battle. It then sets k10070's
 * load data to load active in PS_F1_A1 with the next main mission id, BattleAndSendMissionParam
 * and a FinishM sign, and unlocks input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_61_2 : Mission
{
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        Procedure01();
    }

    private void Procedure01()
    {
        var toNpcX = 111;
        var toNpcY = 64;

        var mcn = new MoveCtrlNode();
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.right, 3));
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.up, toNpcY - player.tY));
        // Every count uses the player's tile before the walk, so the 3 steps taken first are
        // subtracted here. From tX 105, tY 60 the route is 3 right, 4 up and 3 right, and the two
        // right legs total 6.
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.right, toNpcX - player.tX - 3));
        player.StartMove(mcn, Procedure02);
    }

    private void Procedure02()
    {
        StartStroyBattle(Procedure03);
    }

    private void Procedure03()
    {
        // Used without a null check, so k10070's load data must exist.
        var data = DataManager.I.currData.GetTaskNPCLoadData("k10070");
        data.loadState = LoadState.LoadAndActive;
        data.missionId = GetNextMainMissionId();
        data.areaType = GameAreaType.PS_F1_A1;
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        data.taskSignType = TaskSignType.FinishM;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

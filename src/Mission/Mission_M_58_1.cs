/*
 * Runs a scripted sequence in which player input is locked, a mark plays over the player, and the
 * player then moves right by 4. A story battle follows, and it calls back into Winner or Loser. A
 * win sets up the task NPC k10067 to start the next main mission and leaves the mission waiting
 * for submission.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_58_1: Mission
{

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        // Move is passed as the callback, so the walk starts from the mark's playback.
        MapManager.Instance.GetExcalmatoryMark().Play(PlayerControl.Instance, Move);
    }

    private MoveCtrlNode GetMoveData()
    {
        return new MoveCtrlNode()
        {
            moveDatas =
            {
                new MoveCtrlData(RoleDir.right, 4)
            }
        };
    }

    private void Move()
    {
        //右4
        PlayerControl.Instance.StartMove(GetMoveData(), MoveEnd);
    }

    private void MoveEnd()
    {
        // Both result handlers clear storying.
        StartStroyBattle(Winner, Loser);
    }

    private void Winner()
    {
        storying = null;
        var data = DataManager.I.currData.GetTaskNPCLoadData("k10067");
        if(data!=null)
        {
            data.battleState = NPCBattleState.BattleAndSendMissionParam;
            data.missionId = GetNextMainMissionId();
            data.taskSignType = TaskSignType.FinishM;
            var npc = RoleManager.Instance.GetNPCByNameKey("k10067");
            // The live NPC may not be spawned, so its sign is set only if it is found; the saved
            // taskSignType covers the rest.
            if(npc!=null)
            {
                npc.SetTaskSign(TaskSignType.FinishM);
            }
            SetState(MissionState.WaitingForSubmit);
            GameUIControl.Instance.AllowControl();
            return;
        }
        Debug.LogWarning("[Error] Not found task npc load data, key = k10067");
    }

    private void Loser()
    {
        storying = null;
    }
}

/*
 * Locks input, clears the task sign of the NPC from the BattleMissionParam and turns it to the
 * player. When the pickup dialog closes, that NPC gets the next main mission id,
 * BattleAndSendMissionParam and an AcceptM sign, then state 3 is set and input unlocked.
 */
using UnityEngine;

public class Mission_M_36_2 : Mission
{
    PlayerControl player;
    NPCBase duke;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        duke = ((BattleMissionParam)mp).npc;
        duke.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        duke.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }


    void Procedure02()
    {
        NPCLoadData npcLoadData = duke.loadData;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        duke.AddTaskSign(TaskSignType.AcceptM);


        SetState(3);

        GameUIControl.Instance.AllowControl();

    }
}

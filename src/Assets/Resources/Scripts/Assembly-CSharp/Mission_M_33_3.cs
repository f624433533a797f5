/*
 * Talks with the NPC from the BattleMissionParam. When the pickup dialog closes, that same NPC
 * gets the next main mission id, BattleAndSendMissionParam and an AcceptM sign, then mission state
 * 3 is set and input unlocked.
 */
using UnityEngine;

public class Mission_M_33_3 : Mission
{

    PlayerControl player;
    NPCBase dives;



    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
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
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;

        dives.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }


}

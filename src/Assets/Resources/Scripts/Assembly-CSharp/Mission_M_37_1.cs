/*
 * After the pickup dialog with the NPC from the BattleMissionParam, the NPC stops battling.
 * MapManager then activates a task object for TM_Fire in area FI_T1, passing the next main mission
 * id along, and state 3 is set and input unlocked.
 */
using UnityEngine;

public class Mission_M_37_1 : Mission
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
        npcLoadData.battleState = NPCBattleState.DoNotBattle;


        // 需要挖掘的道具 在二层；挖掘完成之后 -任务ID加1  -NPC状态切至任务继续
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Fire, GameAreaType.FI_T1, GetNextMainMissionId());


        SetState(3);

        GameUIControl.Instance.AllowControl();

    }
}

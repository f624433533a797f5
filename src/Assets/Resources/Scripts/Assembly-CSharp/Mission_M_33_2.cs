/*
 * Runs a story battle against the NPC in the BattleMissionParam after the pickup dialog.
 * StartStroyBattle gets Procedure03 and a second callback that puts back a ContinueM sign.
 * Procedure03 walks the NPC away, and Procedure04 hides it, marks it DoNotLoad, hands the next
 * main mission id to another task NPC, sets state 3 and unlocks input.
 */
using UnityEngine;
/// <summary>
/// 与dives.IV战斗
/// </summary>
public class Mission_M_33_2 : Mission
{
    PlayerControl player;
    NPCBase darkelu;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        darkelu = ((BattleMissionParam)mp).npc;
        darkelu.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        darkelu.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // The load data is taken before the battle so the second callback can still record the
        // sign on it when the NPC reference is null, which for a Unity object also covers a
        // destroyed one.
        NPCLoadData ld = darkelu.loadData;

        StartStroyBattle(Procedure03, () => 
        {
            if (darkelu != null)
            {
                darkelu.AddTaskSign(TaskSignType.ContinueM);
            }
            else
            {
                ld.taskSignType = TaskSignType.ContinueM;
            }
        }, true, -1, -1);
    }

    void Procedure03()
    {

        MoveCtrlNode node = new MoveCtrlNode();
        // When the player's tY is lower than the NPC's, the NPC first steps one tile left before
        // its two steps down.
        if(player.tY < darkelu.tY)
        {
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1));
        }
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 2));
        darkelu.StartMove(node, Procedure04);
    }

    void Procedure04()
    {
        darkelu.gameObject.SetActive(false);
        NPCLoadData npcLoadData = darkelu.loadData;
        npcLoadData.loadState = LoadState.DoNotLoad;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10027");
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoadData.taskSignType = TaskSignType.FinishM;

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }


}

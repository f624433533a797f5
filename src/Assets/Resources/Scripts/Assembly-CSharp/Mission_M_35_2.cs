/*
 * Talks with the NPC from the BattleMissionParam without removing its task sign first. Once the
 * pickup dialog closes, that NPC gets the next main mission id, BattleAndSendMissionParam and an
 * AcceptM sign, then state 3 is set and input unlocked.
 */
using UnityEngine;
/// <summary>
/// 询问凯撒情况
/// </summary>
public class Mission_M_35_2 : Mission
{
    PlayerControl player;
    NPCBase caesar;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        caesar = ((BattleMissionParam)mp).npc;
        Procedure01();
    }


    void Procedure01()
    {
        caesar.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);


    }

    void Procedure02()
    {
        NPCLoadData npcLoadData = caesar.loadData;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;

        caesar.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }
}

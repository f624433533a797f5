/*
 * Talks with the NPC from the BattleMissionParam. Once the pickup dialog closes, that same NPC
 * gets the next main mission id with BattleAndSendMissionParam and an AcceptM sign, then state 3
 * is set and input unlocked. Input stays locked from HandleParam until Procedure02 runs.
 */
using UnityEngine;
/// <summary>
/// 与菲特恺撒战斗
/// </summary>
public class Mission_M_34_2 : Mission
{

    PlayerControl player;
    NPCBase kaisi;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        kaisi = ((BattleMissionParam)mp).npc;
        kaisi.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        kaisi.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);


    }

    void Procedure02()
    {
        NPCLoadData npcLoadData = kaisi.loadData;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;

        kaisi.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }


}

/*
 * After the pickup dialog with the NPC from the BattleMissionParam, that NPC stops battling. A
 * second NPC, looked up by name key in the live scene, is activated and given the next main
 * mission id and a FinishM sign. Mission state 3 is set and input unlocked at the end.
 */
using UnityEngine;

public class Mission_M_34_1 : Mission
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
        npcLoadData.battleState = NPCBattleState.DoNotBattle;


        NPCBase kaisi = RoleManager.Instance.GetNPCByNameKey("k10028");
        // The object is switched on directly here, which expects the NPC with that key to be
        // present in the scene.
        kaisi.gameObject.SetActive(true);
        npcLoadData = kaisi.loadData;

        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        kaisi.AddTaskSign(TaskSignType.FinishM);

        SetState(3);

        GameUIControl.Instance.AllowControl();

    }


}

/*
 * After the pickup dialog, the NPC from the BattleMissionParam gets the next main mission id and
 * an AcceptM sign, leaving its battle state as stored. Then state 3 is set and input unlocked.
 */
using UnityEngine;
/// <summary>
/// 正义道馆：REPL2露碧
/// </summary>
public class Mission_M_39_2 : Mission
{
    PlayerControl player;
    NPCBase lubi;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();
        lubi = ((BattleMissionParam)mp).npc;
        lubi.RemoveTaskSign();
        Procedure01();
    }


    void Procedure01()
    {
        lubi.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);


    }

    void Procedure02()
    {
        NPCLoadData npcLoadData = lubi.loadData;
        npcLoadData.missionId = GetNextMainMissionId();
        lubi.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }
}

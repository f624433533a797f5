/*
 * Locks input, finds k10069 in the current area, plays the exclamation mark over the player and
 * walks the player to beside that npc. Procedure02 then gives the npc the next main mission id and
 * a FinishM sign, unlocks input and opens the npc's dialog.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_60_1 : Mission
{
    private NPCBase fisher;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        RoleManager.Instance.FindNPCInCurrArea("k10069", (npc) =>
        {
            fisher = npc;
            // The chain starts from this callback because every later step reads fisher, which is
            // only set here.
            Procedure00();
        });
    }

    private void Procedure00()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure01);
    }

    private void Procedure01()
    {
        var mcn = new MoveCtrlNode();
        // Example: fisher at tX 20 and player at tX 15 gives 6 steps right, one column past
        // fisher. The route then goes up by the tY difference and ends with a zero-count step
        // left.
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.right, fisher.tX - player.tX + 1));
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.up, fisher.tY - player.tY));
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0));
        player.StartMove(mcn, Procedure02);
    }

    private void Procedure02()
    {
        var npcld = fisher.loadData;
        npcld.missionId = GetNextMainMissionId();
        npcld.battleState = NPCBattleState.BattleAndSendMissionParam;
        fisher.AddTaskSign(TaskSignType.FinishM);
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
        MonoSingleton<UIDialogMenu>.Instance.Open(fisher);
    }
}

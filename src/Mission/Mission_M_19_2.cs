/*
 * Runs hetty's pick-up dialog and a story battle, then walks hetty off and removes it, after which
 * k10015 holds the next main mission. Procedure01 to Procedure03 chain through the dialog, battle
 * and movement callbacks, so input stays locked until Procedure03 sets WaitingForSubmit.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_19_2 : Mission
{
    private NPCBase hetty;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        hetty = (mp as BattleMissionParam).npc;
        Procedure01();
        hetty.RemoveTaskSign();
    }

    private void Procedure01()
    {
        hetty.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure01X);

    }

    private void Procedure01X()
    {
        // Procedure02 continues after the battle. The second callback instead restores hetty's
        // ContinueM sign, re-fetching k10016 by name when the hetty reference compares null.
        StartStroyBattle(Procedure02, () =>
        {
            if (hetty == null)
            {
                hetty = RoleManager.Instance.GetNPCByNameKey("k10016");
            }
            hetty.AddTaskSign(TaskSignType.ContinueM);
        });
    }

    private void Procedure02()
    {
        var mcn = new MoveCtrlNode();
        // hetty walks 5 tiles in the vertical direction chosen by comparing tY. Player tY 12 and
        // hetty tY 10 gives down; equal values give up.
        mcn.moveDatas.Add(new MoveCtrlData(player.tY > hetty.tY ? RoleDir.down : RoleDir.up, 5));
        hetty.StartMove(mcn, Procedure03);
    }

    private void Procedure03()
    {
        hetty.gameObject.SetActive(false);
        var hettyLD = hetty.loadData;
        hettyLD.battleState = NPCBattleState.DoNotBattle;
        // hetty is hidden now and marked DoNotLoad, so it stays absent when the area is loaded
        // again.
        hettyLD.loadState = LoadState.DoNotLoad;

        var k10015 = RoleManager.Instance.GetNPCByNameKey("k10015");
        var k10015LD = k10015.loadData;
        k10015LD.missionId = GetNextMainMissionId();
        k10015LD.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10015.AddTaskSign(TaskSignType.FinishM);

        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

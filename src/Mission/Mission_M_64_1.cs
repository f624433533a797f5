/*
 * After lani turns and its pick-up dialog ends, lani stops battling and UnifiedChange.To_V_2_3_C2
 * runs. The mission then waits for submission and input is unlocked. No task sign is removed or
 * added here.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_64_1 : Mission
{
    private NPCBase lani;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        lani = (mp as BattleMissionParam).npc;
        Procedure01();
    }

    private void Procedure01()
    {
        lani.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        lani.loadData.battleState = NPCBattleState.DoNotBattle;
        UnifiedChange.To_V_2_3_C2();
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

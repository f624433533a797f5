/*
 * Closes the story with the npc in the battle parameter. The npc faces the player, drops its sign
 * and stops battling. When the pick-up dialog ends, the mission waits for submission and input is
 * unlocked.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_59_1: Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        var bp = (BattleMissionParam)mp;
        var npc = bp.npc;
        npc.TowardToRole(PlayerControl.Instance);
        npc.RemoveTaskSign();
        npc.loadData.battleState = NPCBattleState.DoNotBattle;
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, () =>
        {
            SetState(MissionState.WaitingForSubmit);
            GameUIControl.Instance.AllowControl();
        });
    }
}

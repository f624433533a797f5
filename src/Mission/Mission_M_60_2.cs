/*
 * Closes the story with the npc in the battle parameter. Its sign is cleared before it faces the
 * player and opens the pick-up dialog. After the dialog, the npc stops battling, the mission waits
 * for submission and input is unlocked.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_60_2: Mission
{
    private NPCBase fisher;
    private PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        var bmp = (BattleMissionParam)mp;
        fisher = bmp.npc;
        fisher.RemoveTaskSign();
        Procedure01();
    }

    private void Procedure01()
    {
        fisher.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId,Procedure02);
    }

    private void Procedure02()
    {
        fisher.loadData.battleState = NPCBattleState.DoNotBattle;
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

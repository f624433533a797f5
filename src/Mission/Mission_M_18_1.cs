/*
 * Moves the main story from the npc in the battle parameter to the live npc keyed k10015. Input is
 * locked, monika faces the player and opens its pick-up dialog, and the dialog callback
 * Procedure02 rewrites both npcs' load data, marks the mission WaitingForSubmit and unlocks input.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_18_1 : Mission
{
    private NPCBase monika;
    private PlayerControl player;
    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        monika = (mp as BattleMissionParam).npc;
        Procedure01();
        monika.RemoveTaskSign();
    }

    private void Procedure01()
    {
        monika.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    private void Procedure02()
    {
        var k10015LoadData = monika.loadData;
        k10015LoadData.loadState = LoadState.LoadAndActive;
        // monika stays loaded and active but no longer starts the battle that sends a mission
        // parameter.
        k10015LoadData.battleState = NPCBattleState.DoNotBattle;
        var k10015 = RoleManager.Instance.GetNPCByNameKey("k10015");
        var k10016LoadData = k10015.loadData;
        // k10015 is given the next main mission id with BattleAndSendMissionParam, so it, not
        // monika, now carries the story onward.
        k10016LoadData.missionId = GetNextMainMissionId();
        k10016LoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        k10015.AddTaskSign(TaskSignType.FinishM);
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();
    }
}

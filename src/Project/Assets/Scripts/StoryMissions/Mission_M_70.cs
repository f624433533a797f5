/// <summary>
/// In this talk-then-hand-off mission, input locks and the triggering NPC drops its sign, faces the
/// player and opens the pick-up dialog. The callback sets it to DoNotBattle and loads k10077 active
/// in SO_T1 with the next main mission and a FinishM sign. It then sets state 3 and unlocks input.
/// </summary>
public class Mission_M_70_1 : Mission
{
    NPCBase abuliti;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        abuliti = (mp as BattleMissionParam).npc;
        abuliti.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        abuliti.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        abuliti.loadData.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10077");
        data.areaType = GameAreaType.SO_T1;
        data.loadState = LoadState.LoadAndActive;
        data.missionId = GetNextMainMissionId();
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

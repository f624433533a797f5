/// <summary>
/// 寻找24号
/// </summary>
public class Mission_M_68_3 : Mission
{
    NPCBase alimu;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        // This is the triggering NPC. Its task sign is removed at once, and Procedure01 turns it
        // toward the player just before the pick-up dialog.
        alimu = (mp as BattleMissionParam).npc;
        alimu.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        alimu.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        alimu.loadData.battleState = NPCBattleState.DoNotBattle;

        // The live NPC k10075 is changed directly, with the mission and sign applied to the loaded
        // object, not only to its stored load data.
        NPCBase rifu = RoleManager.Instance.GetNPCByNameKey("k10075");
        rifu.loadData.missionId = GetNextMainMissionId();
        rifu.loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        rifu.AddTaskSign(TaskSignType.FinishM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

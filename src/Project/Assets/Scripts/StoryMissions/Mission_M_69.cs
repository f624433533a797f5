/// <summary>
/// 寻找25号
/// </summary>
public class Mission_M_69_1 : Mission
{
    NPCBase mamati;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        mamati = (mp as BattleMissionParam).npc;
        mamati.RemoveTaskSign();
        // Procedure01 runs synchronously here; everything after the dialog waits for its callback.
        Procedure01();
    }

    void Procedure01()
    {
        mamati.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // After the dialog this NPC stops battling. NPC k10076 then loads active in area
        // SO_T1_H6_L2 with the next main mission and a FinishM sign. After that, state 3 is set
        // and input is unlocked.
        mamati.loadData.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10076");
        data.areaType = GameAreaType.SO_T1_H6_L2;
        data.loadState = LoadState.LoadAndActive;
        data.missionId = GetNextMainMissionId();
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

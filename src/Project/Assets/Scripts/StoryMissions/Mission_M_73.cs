/// <summary>
/// 侵蚀
/// </summary>
public class Mission_M_73_1 : Mission
{
    NPCBase houtu;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        houtu = (mp as BattleMissionParam).npc;
        houtu.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        houtu.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // The load data is captured before the battle so the second callback can still set FinishM
        // on it if houtu is null when that callback runs.
        NPCLoadData ld = houtu.loadData;
        StartStroyBattle(Procedure03, 
            () => { if (houtu != null) { houtu.AddTaskSign(TaskSignType.FinishM); } else { ld.taskSignType = TaskSignType.FinishM; } }, true);
    }

    void Procedure03()
    {
        // After the battle, ToMax is called on the light mask, houtu stops battling, and k15022
        // loads active in SO_HI_T1 with the next main mission and a FinishM sign.
        LightMaskCtrl.Instance.ToMax();
        houtu.loadData.battleState = NPCBattleState.DoNotBattle;

        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k15022");
        data.areaType = GameAreaType.SO_HI_T1;
        data.loadState = LoadState.LoadAndActive;
        data.missionId = GetNextMainMissionId();
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

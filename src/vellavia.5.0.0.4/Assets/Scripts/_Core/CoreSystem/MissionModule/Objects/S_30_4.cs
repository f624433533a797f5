/// <summary>
/// Locks control and plays the pickup dialog. When it ends, the isCanClickTiaoheJiqi save flag is
/// set and the state becomes 3. Task tips play only when immediately is set, and the NPC k14025 is
/// stored as active without battling before control returns.
/// </summary>
public class Mission_S_30_4 : Mission {

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        UIDialogMenu.Instance.Open(pickUpDialogId, Step01);
    }

    private void Step01()
    {
        DataManager.I.currData.isCanClickTiaoheJiqi = true;
        SetState(3);
        if (immediately)
        {
            UIDialogMenu.Instance.PlayTaskTips(false);
        }
        GameData gameData = DataManager.I.currData;
        NPCLoadData elite_data = gameData.GetTaskNPCLoadData("k14025");
        elite_data.areaType = GameAreaType.TH_T1_H1_L1;
        elite_data.loadState = LoadState.LoadAndActive;
        elite_data.battleState = NPCBattleState.DoNotBattle;
        GameUIControl.Instance.AllowControl();
    }
}

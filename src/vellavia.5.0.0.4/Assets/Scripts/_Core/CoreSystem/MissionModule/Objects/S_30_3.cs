/// <summary>
/// State 1 sets state 2 immediately, locks control and plays the pickup dialog for Gloria. State 2
/// replays the not-done dialog and restores control. When the pickup dialog ends, Step01 shows task
/// tips and removes Gloria's sign. It also writes load data so Gloria stays active in TH_T1 without
/// battling, while another NPC in TH_T1_H1_L1 battles and reports to mission 30106.
/// </summary>
public class Mission_S_30_3 : Mission {

    private NPCBase Gloria;

    public override void HandleParam(MissionParam mp)
    {
        if (state == 1)
        {
            // Setting state 2 before the dialog means a second call during or after it takes the
            // not-done branch.
            SetState(2);
            GameUIControl.Instance.NotAllowControl();
            Gloria = RoleManager.Instance.GetNPCByNameKey("k14043");
            UIDialogMenu.Instance.Open(pickUpDialogId, Step01);
        }
        else if (state == 2)
        {
            UIDialogMenu.Instance.Open(undoneDialogId, () => 
            {
                GameUIControl.Instance.AllowControl();
            }); 
        }
    }

    private void Step01()
    {
        UIDialogMenu.Instance.PlayTaskTips(true);
        Gloria.RemoveTaskSign();

        GameData gameData = DataManager.I.currData;
        NPCLoadData npcLoadData = gameData.GetTaskNPCLoadData("k14043");
        npcLoadData.areaType = GameAreaType.TH_T1;
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.battleState = NPCBattleState.DoNotBattle;

        // This matches the NPC setup in Mission_S_30_1.Step03, so whichever of the two missions
        // runs, the NPC ends up the same.
        NPCLoadData elite_data = gameData.GetTaskNPCLoadData("k14025");
        elite_data.areaType = GameAreaType.TH_T1_H1_L1;
        elite_data.loadState = LoadState.LoadAndActive;
        elite_data.battleState = NPCBattleState.BattleAndSendMissionParam;
        elite_data.missionId = 30106;
        elite_data.taskSignType = TaskSignType.FinishM;
        GameUIControl.Instance.AllowControl();
    }
}

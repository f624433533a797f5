/// <summary>
/// 制作防止DIFFERENT坠落的工具，去天空之城找杰克
/// </summary>
public class Mission_M_55_1 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        // Input stays locked from here until the dialog callback calls AllowControl, so the player
        // can't move while the conversation plays.
        GameUIControl.Instance.NotAllowControl();

        // The cast expects the mission to be triggered by a BattleMissionParam; its npc is the
        // character the player interacted with.
        NPCBase houqin = (mp as BattleMissionParam).npc;
        houqin.TowardToRole(PlayerControl.Instance);
        houqin.RemoveTaskSign();
        // This NPC drops out of the mission flow: its sign is removed and its battle state changes
        // from whatever it was to DoNotBattle.
        houqin.loadData.battleState = NPCBattleState.DoNotBattle;

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, () => 
        {
            // The NPC stored under k10059 gets the next main mission. It loads active at tile
            // (137, 217) facing down in MA_T1_H2_L1 of the machinery map, with a FinishM sign and
            // BattleAndSendMissionParam. The else branch only logs a warning and does neither
            // SetState nor AllowControl.
            NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10059");
            if (data != null)
            {
                data.loadState = LoadState.LoadAndActive;
                data.battleState = NPCBattleState.BattleAndSendMissionParam;
                data.missionId = GetNextMainMissionId();
                data.taskSignType = TaskSignType.FinishM;
                data.mapType = MapAreaType.TM_Machinery;
                data.x = 137;
                data.y = 217;
                data.dir = RoleDir.down;
                data.usePositionSettings = true;
                data.areaType = GameAreaType.MA_T1_H2_L1;

                SetState(3);
                GameUIControl.Instance.AllowControl();
            }
            else
            {
                UnityEngine.Debug.LogWarning("[Error] Not found task npc load data, key = k10059");
            }
        });
    }
}
/// <summary>
/// 回到机械层，交工具给舍恩伯格
/// </summary>
public class Mission_M_55_2 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();

        NPCBase ssbg = (mp as BattleMissionParam).npc;
        ssbg.TowardToRole(PlayerControl.Instance);
        ssbg.RemoveTaskSign();
        ssbg.loadData.battleState = NPCBattleState.DoNotBattle;

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, () =>
        {
            // Mission_M_55_2 has no follow-up NPC: after the dialog it only sets state 3 and
            // unlocks input.
            SetState(3);
            GameUIControl.Instance.AllowControl();
        });
    }
}

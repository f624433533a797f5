/// <summary>
/// 寻找27号 （在土地关卡内寻找ADILI，ADILI为GM处理，然后添加后续任务标记）
/// </summary>
public class Mission_M_71_1 : Mission
{
    NPCBase adili;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        // The NPC is taken from the BattleMissionParam; the cast expects that param type.
        adili = (mp as BattleMissionParam).npc;
        adili.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        adili.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        adili.loadData.battleState = NPCBattleState.DoNotBattle;
        // The k10007 entry moves to area SO_F2_A1 and is set to LoadAndInactive, so it is loaded
        // but not active there.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10007");
        data.areaType = GameAreaType.SO_F2_A1;
        data.loadState = LoadState.LoadAndInactive;
        // The next main mission goes to a task object in SO_F1_A1 of the soil map via
        // ActiveTaskMutObj, not to an NPC's load data.
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, GetNextMainMissionId());

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}

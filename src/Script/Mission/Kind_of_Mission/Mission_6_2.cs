/// <summary>
/// 任务6，任务F
/// 此类任务的开始是剧情任务
/// </summary>
public class Mission_M_6_2 : Mission
{
    NPCBase sister;
    PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType for k10004's load entry in Procedure02.
    /// </summary>
    int nextAreaID = 1;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        sister = (mp as BattleMissionParam).npc;

        Procedure01();
        sister.RemoveTaskSign();
    }

    void Procedure01()
    {
        sister.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        //暗露
        NPCLoadData assistantNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10001");
        // k10001 stops battling. k10004 moves to area nextAreaID, loads active, battles with a
        // mission param for the next main mission and carries a finish sign. k14013 is fetched
        // through GetNPCLoadData with area WO_T1, not through the task lookup.
        assistantNpcLoad.battleState = NPCBattleState.DoNotBattle;

        //瑞密
        NPCLoadData finishNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        finishNpcLoad.areaType = (GameAreaType)nextAreaID;
        finishNpcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;
        finishNpcLoad.loadState = LoadState.LoadAndActive;
        finishNpcLoad.missionId = GetNextMainMissionId();
        // The sign is stored in load data only; no live NPC receives it here.
        finishNpcLoad.taskSignType = TaskSignType.FinishM;

        //小橙
        NPCLoadData npcLoad = DataManager.I.currData.GetNPCLoadData("k14013", GameAreaType.WO_T1);
        npcLoad.loadState = LoadState.LoadAndActive;

        // Procedure03 runs straight away, without waiting on any animation.
        Procedure03();
    }

    void Procedure03()
    {
        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}

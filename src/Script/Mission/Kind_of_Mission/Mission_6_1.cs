/// <summary>
/// 任务6，任务F
/// 此类任务的开始是剧情任务
/// </summary>
public class Mission_M_6_1 : Mission
{
    NPCBase sister;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        // mp must be a BattleMissionParam, because the as-cast gives null for any other type and
        // reading npc would then throw.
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
        NPCLoadData finishNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10001");
        // Only the mission id of k10001 changes here; its load and battle states stay as they
        // were.
        finishNpcLoad.missionId = GetNextMainMissionId();

        // The same NPC gets a continue sign, and the run-shoes button is enabled as the last step,
        // after input returns.
        sister.AddTaskSign(TaskSignType.ContinueM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
        //开启跑鞋按钮
        Panel_Control.Instance.ActionRunShoes(true);
    }
}

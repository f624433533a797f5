/// <summary>
/// 任务6，任务F
/// 此类任务的开始是剧情任务
/// </summary>
public class Mission_M_6_3 : Mission
{
    NPCBase rival;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        // The rival comes from mp, which must be a BattleMissionParam.
        rival = (mp as BattleMissionParam).npc;

        Procedure01();
        rival.RemoveTaskSign();
    }

    void Procedure01()
    {
        rival.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
    
        NPCLoadData finishNpcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        // Only k10004's mission id changes; the accept sign goes on the live rival, and
        // HandleParam removes the old sign after the dialog is opened.
        finishNpcLoad.missionId = GetNextMainMissionId();
        rival.AddTaskSign(TaskSignType.AcceptM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}

/// <summary>
/// 该方法供 奥卧村 支线调用
/// </summary>
public class Mission_S_8_1 : Mission
{
    private NPCBase duoer;

    public override void HandleParam(MissionParam mp)
    {
        duoer = RoleManager.Instance.GetNPCByNameKey("k10020");

        // State 1 offers the mission. State 2 only repeats the unfinished dialog. Any other state
        // does nothing here.
        if (state == 1)
        {
            MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Step1);
        }
        else if (state == 2)
        {
            MonoSingleton<UIDialogMenu>.Instance.Open(
                undoneDialogId, delegate ()
                {
                    GameUIControl.Instance.AllowControl();
                }
            );
        }

    }

    private void Step1()
    {
		// The state moves to 2 first, so a later HandleParam call takes the undone-dialog branch.
		SetState(2);
		MonoSingleton<UIDialogMenu>.Instance.PlayTaskTips(true);
		duoer.RemoveTaskSign();
		// Turns on the task object in the water map area, keyed by the first pickup entry's id.
		MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Water, GameAreaType.WA_T1, whenPickUped[0].id);
		GameUIControl.Instance.AllowControl();
    }

}

/// <summary>
///该方法供 奥卧村 支线调用 
/// </summary>
public class Mission_S_8_2 : Mission
{

    public override void HandleParam(MissionParam mp)
    {
        // Only a PickItem parameter counts. An unknown item hash logs a warning and adds no step.
        if ((mp as PickItem) is PickItem pickItem)
        {
            Item item = MonoSingleton<ItemMgr>.Instance.GetItem(pickItem.item_hashId);

            if (item != null)
            {
                MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(1, item.database.icon, item.GetName());

                AddStep();
            }
            else
                UnityEngine.Debug.LogWarning("参数有误");
        }

        // This runs on every call, including calls with no PickItem.
        if (state >= 3)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k130002"), Step1);
        }
    }

    private void Step1()
    {
        // Saves the NPC "k10020" so it loads active in WA_T1_H4_L1, with no battle and the FinishS
        // sign.
        NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData("k10020");
        ld.areaType = GameAreaType.WA_T1_H4_L1;
        ld.loadState = LoadState.LoadAndActive;
        ld.battleState = NPCBattleState.DoNotBattle;
        ld.taskSignType = TaskSignType.FinishS;
    }
}


public class SideFixed : Mission
{
    public SideFixed()
    {

    }
}

/*
 * Reacts to item pickups and then to a confirmation. A PickItem whose item exists is shown in the
 * award popup and counts as one step. Whenever state is 3 or more, input is locked and a localized
 * confirmation box opens. Its callback, Procedure01, restores control, points k10012 at the next
 * main mission with a finish sign and sets state 3.
 */
using System;
public class Mission_M_15_2 : Mission
{
    public Mission_M_15_2()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        PickItem pickItem = mp as PickItem;
        if (pickItem != null)
        {
            Item item = MonoSingleton<ItemMgr>.Instance.GetItem(pickItem.item_hashId);
            if (item != null)
            {
                MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(1, item.database.icon, item.GetName(), 0);
                this.AddStep();
            }
            else
            {
                // A failed lookup only logs a warning and adds no step.
                UnityEngine.Debug.LogWarning("参数有误");
            }
        }
        // Runs on every call, even when mp was not a PickItem or the item lookup failed.
        if (base.state >= 3)
        {
            GameUIControl.Instance.NotAllowControl();
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k130000"), new Action(this.Procedure01));
        }
    }

    private void Procedure01()
    {
        GameUIControl.Instance.AllowControl();
        NPCLoadData taskNPCLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10012");
        taskNPCLoadData.loadState = LoadState.LoadAndActive;
        taskNPCLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        taskNPCLoadData.missionId = base.GetNextMainMissionId();
        taskNPCLoadData.taskSignType = TaskSignType.FinishM;
        base.SetState(3);
    }
}

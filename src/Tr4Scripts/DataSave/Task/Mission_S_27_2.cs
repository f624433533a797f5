/*
 * Shows a picked-up item as an award and advances the mission when a PickItem parameter names a
 * known item. Once the state is 3 or more it asks for confirmation. On confirmation, Step1
 * rewrites a task NPC's saved load data.
 */
using UnityEngine;

public class Mission_S_27_2 : Mission {

    public override void HandleParam(MissionParam mp)
    {
        PickItem item_param = mp as PickItem;
        if (item_param != null)
        {
            Item item = ItemMgr.Instance.GetItem(item_param.item_hashId);
            if (item != null)
            {
                GetAwardsManager.Instance.SetAwardsItem(1, item.database.icon, item.GetName(), 0);
                AddStep();
            }
            else
            {
                Debug.LogWarning("参数有误");
            }
        }

        // This check runs for every parameter type, after any AddStep above, so a later call at
        // state 3 or more shows the confirmation box again.
        if (state >= 3)
        {
            UIConfirmationBox.Instance.Show(Localization.Get("k130007"), Step1);
        }
    }

    private void Step1()
    {
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10056");
        data.areaType = GameAreaType.MA_T1;
        data.loadState = LoadState.LoadAndActive;
        data.battleState = NPCBattleState.DoNotBattle;
        data.taskSignType = TaskSignType.AcceptS;
    }
}

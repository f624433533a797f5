/*
 * Handles item pickup for this mission. A PickItem param whose item exists shows a one-item award
 * and calls AddStep. Whenever state is 3 or more, a confirmation box is shown whose callback puts
 * a task NPC on the next main mission with a FinishM sign and sets state 3.
 */
using UnityEngine;


public class Mission_M_37_2 : Mission
{
   
    public override void HandleParam(MissionParam mp)
    {
        if(mp is PickItem)
        {
            PickItem pi = mp as PickItem;
            Item it = ItemMgr.Instance.GetItem(pi.item_hashId);
            if (it != null)
            {
                GetAwardsManager.Instance.SetAwardsItem(1, it.database.icon, it.GetName(), 0);
                AddStep();
            }
            else
            {
                Debug.LogWarning("参数有误");
            }
        }

        // This check runs after the pickup branch, so any change AddStep makes to state is seen in
        // the same call.
        if (state >= 3)
        {
            GameUIControl.Instance.NotAllowControl();
            UIConfirmationBox.Instance.Show(Localization.Get("k130001"), Procedure01);
        }
    }

    void Procedure01()
    {
        GameUIControl.Instance.AllowControl();
        NPCLoadData npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k10030");
        npcLoadData.loadState = LoadState.LoadAndActive;
        npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoadData.missionId = GetNextMainMissionId();
        npcLoadData.taskSignType = TaskSignType.FinishM;
        SetState(3);
    }
}

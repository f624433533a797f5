/*
 * Finds YaLi by name key and plays the pickup dialog. When the dialog ends it sets state 3 and
 * gives control back. It also copies YaLi's current tile and facing into the saved load data, so
 * YaLi reloads in place without a task sign.
 */
using UnityEngine;

public class Mission_S_30_2 : Mission {

    private NPCBase YaLi;

    public override void HandleParam(MissionParam mp)
    {
        YaLi = RoleManager.Instance.GetNPCByNameKey("k10063");

        UIDialogMenu.Instance.Open(pickUpDialogId, Step01);

    }

    private void Step01()
    {

        SetState(3);
        if (immediately)
        {
            UIDialogMenu.Instance.PlayTaskTips(false);
        }
        GameUIControl.Instance.AllowControl();

        NPCLoadData npc_data = DataManager.I.currData.GetTaskNPCLoadData("k10063");
        npc_data.areaType = GameAreaType.WA_T1;
        npc_data.loadState = LoadState.LoadAndActive;
        npc_data.battleState = NPCBattleState.DoNotBattle;
        npc_data.taskSignType = TaskSignType.nullSign;
        npc_data.x = YaLi.tX;
        npc_data.y = YaLi.tY;
        npc_data.dir = YaLi.roleDir;
        npc_data.usePositionSettings = true;
    }
}

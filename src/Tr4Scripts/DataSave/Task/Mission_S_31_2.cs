/*
 * Locks control, finds Farmer and plays the pickup dialog. Step01 runs when the dialog ends:
 * Farmer faces down, the state becomes 3, and Farmer's saved load data is set to load active in
 * WI_F1_A1 without battling. Only then does control return.
 */
using UnityEngine;

public class Mission_S_31_2 : Mission {

    private NPCBase Farmer;

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        Farmer = RoleManager.Instance.GetNPCByNameKey("k11005");
        UIDialogMenu.Instance.Open(pickUpDialogId, Step01);

    }

    private void Step01()
    {
        Farmer.SetDirection(RoleDir.down);
        SetState(3);
        if (immediately)
        {
            UIDialogMenu.Instance.PlayTaskTips(false);
        }
        GameData gameData = DataManager.I.currData;
        NPCLoadData loadData = gameData.GetTaskNPCLoadData("k11005");
        loadData.areaType = GameAreaType.WI_F1_A1;
        loadData.loadState = LoadState.LoadAndActive;
        loadData.battleState = NPCBattleState.DoNotBattle;

        GameUIControl.Instance.AllowControl();
    }
}

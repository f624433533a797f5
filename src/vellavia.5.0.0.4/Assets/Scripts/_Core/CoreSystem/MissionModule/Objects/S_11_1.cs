/*
 * State 1 plays the pickup dialog. Step1 then sets state 2, removes teddy's task sign and
 * activates the first pickup object in WI_T1. State 2 replays the not-done dialog and restores
 * control. Other states do nothing.
 */
using UnityEngine;

public class Mission_S_11_1 : Mission {

    private NPCBase teddy;

    public override void HandleParam(MissionParam mp)
    {
        teddy = RoleManager.Instance.GetNPCByNameKey("k10040");
        if (state == 1)
        {
            UIDialogMenu.Instance.Open(pickUpDialogId, Step1);
        }
        else if (state == 2)
        {
            UIDialogMenu.Instance.Open(undoneDialogId, ()=> 
            {
                GameUIControl.Instance.AllowControl();
            });
        }
    }

    private void Step1() 
    {
        SetState(2);
        UIDialogMenu.Instance.PlayTaskTips(true);
        teddy.RemoveTaskSign();
        // whenPickUped must hold at least one entry.
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Wind, GameAreaType.WI_T1, whenPickUped[0].id);
        GameUIControl.Instance.AllowControl();
    }
}

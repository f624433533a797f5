/*
 * State 1 plays the pickup dialog. Step1 then sets state 2, clears bella's task sign and activates
 * the first pickup object in FI_T1. State 2 replays the not-done dialog and restores control.
 * Other states do nothing.
 */
using UnityEngine;

public class Mission_S_19_1 : Mission {

    private NPCBase bella;

    public override void HandleParam(MissionParam mp)
    {
        bella = RoleManager.Instance.GetNPCByNameKey("k10047");
        if (state == 1)
        {
            UIDialogMenu.Instance.Open(pickUpDialogId, Step1);
        }
        else if (state == 2)
        {
            UIDialogMenu.Instance.Open(undoneDialogId,()=> 
            {
                GameUIControl.Instance.AllowControl();
            });
        }
    }

    private void Step1() 
    {
        SetState(2);
        UIDialogMenu.Instance.PlayTaskTips(true);
        bella.RemoveTaskSign();
        // whenPickUped must be non-empty.
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Fire, GameAreaType.FI_T1, whenPickUped[0].id);
        GameUIControl.Instance.AllowControl();
    }
}

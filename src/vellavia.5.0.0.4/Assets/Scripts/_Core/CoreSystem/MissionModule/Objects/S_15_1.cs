/*
 * State 1 plays the pickup dialog, and Step1 then moves to state 2. Step1 also removes lili's task
 * sign and activates the first pickup object in WI_T2. State 2 replays the not-done dialog and
 * then restores control. Other states are ignored.
 */
using UnityEngine;

public class Mission_S_15_1 : Mission {

    private NPCBase lili;

    public override void HandleParam(MissionParam mp)
    {
        lili = RoleManager.Instance.GetNPCByNameKey("k10044");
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
        Debug.Log("可以设置莉莉的状态");
        SetState(2);
        UIDialogMenu.Instance.PlayTaskTips(true);
        lili.RemoveTaskSign();
        // Needs at least one entry in whenPickUped.
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Wind, GameAreaType.WI_T2, whenPickUped[0].id);
        GameUIControl.Instance.AllowControl();
    }
}

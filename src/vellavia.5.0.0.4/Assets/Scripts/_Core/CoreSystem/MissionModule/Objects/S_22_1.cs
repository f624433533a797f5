/*
 * State 1 plays the pickup dialog, and Step1 then moves to state 2. Step1 also removes Yilanbu's
 * sign and activates the first pickup object in FI_T2. State 2 replays the not-done dialog and
 * restores control. Other states do nothing.
 */
using UnityEngine;

public class Mission_S_22_1 : Mission {

    private NPCBase Yilanbu;

    public override void HandleParam(MissionParam mp)
    {
        Yilanbu = RoleManager.Instance.GetNPCByNameKey("k12029");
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
        Yilanbu.RemoveTaskSign();
        // whenPickUped needs at least one entry.
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Fire, GameAreaType.FI_T2, whenPickUped[0].id);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * Picks a dialog by mission state. In state 1, the pickup dialog's callback moves the mission to
 * state 2, removes the NPC's task sign, activates a map object and gives control back. In state 2,
 * the undone dialog only gives control back.
 */
using UnityEngine;

public class Mission_S_27_1 : Mission {

    private NPCBase Kevin;

    public override void HandleParam(MissionParam mp)
    {
        // Looked up on every call before the state check, because Step1 uses this field later.
        Kevin = RoleManager.Instance.GetNPCByNameKey("k10056");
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
        Kevin.RemoveTaskSign();
        MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Machinery, GameAreaType.MA_T1, whenPickUped[0].id);
        GameUIControl.Instance.AllowControl();
    }
}

/*
 * Clears lani's sign and starts a story battle at once. Procedure02 follows the battle: it stores
 * the next main mission id on lani, sets WaitingForSubmit, unlocks input, calls AbolishTriggerObj
 * and opens lani's dialog.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_63_2 : Mission
{
    private NPCBase lani;

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        lani = (mp as BattleMissionParam).npc;
        lani.RemoveTaskSign();
        Procedure01();
    }

    private void Procedure01()
    {
        // Captured before the battle, so the other callback can still write the FinishM sign into
        // load data when lani compares null afterwards.
        var ld = lani.loadData;
        StartStroyBattle(Procedure02, () =>
        {
            if (lani != null)
            {
                lani.AddTaskSign(TaskSignType.FinishM);
            }
            else
            {
                ld.taskSignType = TaskSignType.FinishM;
            }
        });
    }

    private void Procedure02()
    {
        lani.loadData.missionId = GetNextMainMissionId();
        SetState(MissionState.WaitingForSubmit);
        GameUIControl.Instance.AllowControl();

        MapManager.Instance.AbolishTriggerObj();
        MonoSingleton<UIDialogMenu>.Instance.Open(lani);
    }
}

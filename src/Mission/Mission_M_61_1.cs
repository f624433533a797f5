/*
 * Marks this mission WaitingForSubmit and at once starts the next main mission with a null
 * parameter, so that mission must not read its argument.
 */
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_61_1 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        SetState(MissionState.WaitingForSubmit);
        var missionNew = MissionManager.Instance.GetMission(GetNextMainMissionId());
        missionNew.HandleParam(null);
    }
}

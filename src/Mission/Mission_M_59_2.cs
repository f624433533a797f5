/*
 * Plays a scripted scene: the exclamation mark over the player, then a wind effect loaded from an
 * asset bundle. The camera pans while the effect glides between two tiles, then a three-line
 * bubble dialog and a confirmation box follow. Each step starts the next through its completion
 * callback, and the fx field carries the effect from CameraCome to LoadUI. EndMission then places
 * k10069 in PS_F1_A1 of TM_Pasai and sets WaitingForSubmit.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;

public class Mission_M_59_2 : Mission
{
    /// <summary>
    /// Set in CameraCome, moved by the tween in PlayFx and destroyed in LoadUI.
    /// </summary>
    private GameObject fx;

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        MapManager.Instance.GetExcalmatoryMark().Play(PlayerControl.Instance, LoadFx);
    }

    private Vector3 GetFxPos2()
    {
        // End position of the tween in PlayFx; GetFxPos gives the start.
        return tk2dTileMapExtend.GetTilePosition(MapManager.Instance.currMap.eventMap, 122, 58, 9);
    }

    private Vector3 GetFxPos()
    {
        return tk2dTileMapExtend.GetTilePosition(MapManager.Instance.currMap.eventMap, 156, 66, 9);
    }

    private void LoadFx()
    {
        ABundleLoad.Instance.LoadABundleByName("wind_2135.unity3d", "wind_2135", CameraCome);
    }

    private void CameraCome(GameObject go)
    {
        fx = go;
        fx.transform.position = GetFxPos();
        // The effect is placed at its start tile before the camera moves, so it is already there
        // when PlayFx begins.
        MapCameraControl.Instance.Come(135, 62, PlayFx);
    }

    private void PlayFx()
    {
        // The getter and setter read fx.transform on every update. fx must therefore stay alive
        // until OnComplete has led through CameraBack to LoadUI, which destroys it.
        DOTween.To(
            () => { return fx.transform.position; },
            v => { fx.transform.position = v; },
            GetFxPos2(), 4f).OnComplete(CameraBack);
    }

    private void CameraBack()
    {
        MapCameraControl.Instance.Back(LoadUI);
    }

    private void LoadUI()
    {
        GameObject.Destroy(fx);
        GameUIControl.Instance.LoadUINP(GameUIType.pnl_bubbing_dialog, OpenUI);
    }

    private void OpenUI(GameObject ui)
    {
        var bubbing = ui.GetComponent<UIBubbing>();
        bubbing.Open(PlayerControl.Instance, new List<string>()
        {
            Localization.Get("k5227"),
            Localization.Get("k5228"),
            Localization.Get("k5229")
        },()=> 
        {
            ShowTips();
        });
    }

    private void ShowTips()
    {
        GameUIControl.Instance.DeletePanel(GameUIType.pnl_bubbing_dialog);
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5230"), EndMission);
    }

    private void EndMission()
    {
        var data = DataManager.I.currData.GetTaskNPCLoadData("k10069");
        if(data!=null)
        {
            data.loadState = LoadState.LoadAndActive;
            data.areaType = GameAreaType.PS_F1_A1;
            data.dir = RoleDir.down;
            data.x = 76;
            data.y = 58;
            data.mapType = MapAreaType.TM_Pasai;
            data.usePositionSettings = true;
            SetState(MissionState.WaitingForSubmit);
            GameUIControl.Instance.AllowControl();
        }
        else
        {
            // With no k10069 load data, only this warning is logged; the mission state and input
            // lock stay unchanged.
            Debug.LogWarning("[Error] 無法獲取任務NPC，key = k10069");
        }
    }
}

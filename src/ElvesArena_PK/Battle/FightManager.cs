/*
 * Wraps entering and leaving the fight scene. EnterFighting blocks UI input, loads the scene,
 * sizes both sides and then calls onEntered; ExitFighting destroys the scene, stops battle music,
 * restores input, runs the auto refill and then calls onExited.
 */
using System;
using UnityEngine;

/// <summary>
/// 进入/离开战斗场景
/// </summary>
public class FightManager : MonoSingleton<FightManager>
{
    public void EnterFighting(FightSceneType type, int leftSize, int rightSize, Action onEntered)
    {
        GameUIControl.Instance.NotAllowControl();
        LoadResourceManager.Instance.LoadFightScene(type, () =>
        {
            FightScenes.Instance.SetSceneSize(leftSize, rightSize);
            if (onEntered != null) onEntered();
        });
    }

    public void ExitFighting(Action onExited)
    {
        // The null check lets exiting work even when no fight scene is loaded.
        if (FightScenes.Instance != null)
            Destroy(FightScenes.Instance.gameObject);
        ResourceMgr<AudioClip, AudioManager>.Instance.BattleBGMStop();
        GameUIControl.Instance.AllowControl();
        MonoSingleton<AutoHPPPTool>.Instance.Process(); // the auto HP/PP/cure pools refill the team after a battle
        if (onExited != null) onExited();
    }
}

/*
 * Puts a battle target into a stored abnormal state when the target exists and accepts that state.
 * Affect does this for BattlePkm and then continues through the base callback; LAffect does the
 * same for LBattlePkm with no callback.
 */
using System;
using UnityEngine;

/// <summary>
/// 异常状态buff基类
/// </summary>
public class Buff_ToAbnormalState : BattleBuff
{
    public AbnormalState abnormalState;

    public override BattleBuff Create()
    {
        return new Buff_ToAbnormalState();
    }

    public void Init(AbnormalState abnormalState)
    {
        this.abnormalState = abnormalState;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);

        Buff_ToAbnormalState src = rawBuff as Buff_ToAbnormalState;
        abnormalState = src.abnormalState;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();

        if (bp != null && bp.CanToAbnormalState(abnormalState))
        {
            bp.SetAbnormalState(abnormalState);
        }
            // Runs even when the state was refused or the target is missing, so the callback chain
            // still proceeds.
            base.Affect(callback);
    }

    /// <summary>
    /// 立即生效，将异常状体写入
    /// </summary>
    public override void LAffect()
    {
        LBattlePkm bp = LTarget();

        if (bp != null && bp.CanToAbnormalState(abnormalState))
        {
            bp.SetAbnormalState(abnormalState);
        }
    }
}

/*
 * Puts the target into abnormalState whenever CanToAbnormalState allows it, with no chance roll,
 * on both the BattlePkm and the LBattlePkm path; there is nothing to undo, so there is no End.
 */
using System;

/// <summary>
/// 造成伤害的同时使目标进入异常状态
/// </summary>
public class Buff_BothDamAndabnormal : BattleBuff
{
    public AbnormalState abnormalState;

    public override BattleBuff Create()
    {
        return new Buff_BothDamAndabnormal();
    }

    public void Init(AbnormalState abnormalState)
    {
        this.abnormalState = abnormalState;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        abnormalState = (rawBuff as Buff_BothDamAndabnormal).abnormalState;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        // No odds are rolled here, unlike the other abnormal buffs.
        if (bp != null && bp.CanToAbnormalState(abnormalState))
            bp.SetAbnormalState(abnormalState);
        base.Affect(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null && bp.CanToAbnormalState(abnormalState))
            bp.SetAbnormalState(abnormalState);
    }
}

/*
 * Affect sets the target's attack scale to scale and End puts it back to 1, the same on both
 * paths; with scale 0.5, atkscale is 0.5 while the buff lasts.
 */
using System;

/// <summary>
/// 被神追击时降低能力值: buff持续期间造成的伤害变为 scale 倍
/// </summary>
public class Buff_CatchGod : BattleBuff
{
    /// <summary>
    /// 1 leaves the attack scale as it is.
    /// </summary>
    public float scale = 1f;

    public override BattleBuff Create()
    {
        return new Buff_CatchGod();
    }

    public void Init(float scale)
    {
        this.scale = scale;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        scale = (rawBuff as Buff_CatchGod).scale;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            bp.atkscale = scale;
        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm bp = Target();
        // Resets to 1, not to whatever the scale was before Affect.
        if (bp != null)
            bp.atkscale = 1f;
        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
            bp.AtkScale = scale;
    }

    public override void LEnd()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
            bp.AtkScale = 1f;
    }
}

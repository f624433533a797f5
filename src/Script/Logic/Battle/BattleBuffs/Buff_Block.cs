/*
 * Affect adds modifyRanks to the target's stat stages once. Every tick then counts nextRound down,
 * and once it reaches 0 or below it sets the target's defence scale to 1 / dmgPoint. End and LEnd
 * put the scale back to 1, but the added ranks are left in place. OnCopyFrom clones modifyRanks,
 * so copies never share one object.
 */
using System;

/// <summary>
/// 阻碍: 改变能力等级, nextRound 回合后受到的伤害变为 1/dmgPoint
/// </summary>
public class Buff_Block : BattleBuff
{
    /// <summary>
    /// Init stores the caller's object as is; only OnCopyFrom clones it.
    /// </summary>
    public ModifyRanks modifyRanks = new ModifyRanks();
    public int nextRound = 1;
    public float dmgPoint = 1f;

    public override BattleBuff Create()
    {
        return new Buff_Block();
    }

    public void Init(ModifyRanks modifyRanks, int nextRound, float dmgPoint)
    {
        this.modifyRanks = modifyRanks;
        this.nextRound = nextRound;
        this.dmgPoint = dmgPoint;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_Block src = rawBuff as Buff_Block;
        modifyRanks = src.modifyRanks.Clone();
        nextRound = src.nextRound;
        dmgPoint = src.dmgPoint;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            bp.ModifyRanksAddValue(modifyRanks);
        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        BattlePkm bp = Target();
        // The decrement comes first, so with nextRound 1 the first tick applies the scale. With
        // dmgPoint 2 that makes defscale 0.5, and later ticks keep setting it while nextRound goes
        // negative.
        if (--nextRound <= 0 && bp != null)
            bp.defscale = 1f / dmgPoint;
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            bp.defscale = 1f;
        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
            bp.ModifyRanksAddValue(modifyRanks);
    }

    public override void LTick()
    {
        // The base LTick runs before the count here, while Tick calls its base after.
        base.LTick();
        LBattlePkm bp = LTarget();
        // The LBattlePkm field is spelled defScale, the BattlePkm one defscale.
        if (--nextRound <= 0 && bp != null)
            bp.defScale = 1f / dmgPoint;
    }

    public override void LEnd()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
            bp.defScale = 1f;
    }
}

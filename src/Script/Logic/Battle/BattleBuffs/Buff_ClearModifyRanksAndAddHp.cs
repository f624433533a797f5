/*
 * Clears only raised stat ranks, since ClearValue gets false, then heals the target by maxHealth /
 * hpDivisor, through Affect on a BattlePkm or LAffect on an LBattlePkm.
 */
using System;

/// <summary>
/// 清除提升过的能力等级, 并恢复 1/hpDivisor 的最大HP
/// </summary>
public class Buff_ClearModifyRanksAndAddHp : BattleBuff
{
    public int hpDivisor = 1;

    public override BattleBuff Create()
    {
        return new Buff_ClearModifyRanksAndAddHp();
    }

    public void Init(int hpDivisor)
    {
        this.hpDivisor = hpDivisor;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        hpDivisor = (rawBuff as Buff_ClearModifyRanksAndAddHp).hpDivisor;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
        {
            bp.ModifyRanksAddValue(Buff_ClearModifyRanks.ClearValue(bp.GetModifyRanks(), false));
            // Integer division: maxHealth 150 with hpDivisor 4 heals 37, the default divisor 1
            // heals the full maximum, and a divisor of 0 throws.
            bp.ChangeHealth(bp.maxHealth / hpDivisor);
        }
        base.Affect(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
        {
            bp.ModifyRanksAddValue(Buff_ClearModifyRanks.ClearValue(bp.GetModifyRanks(), false));
            bp.ChangeHP(bp.maxHealth / hpDivisor);
        }
    }
}

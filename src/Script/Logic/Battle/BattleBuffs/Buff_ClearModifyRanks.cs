/*
 * Resets stat ranks: ClearValue turns the current ranks into the change that brings each raised
 * one, and with includeLowered each lowered one, back to zero, and Affect and LAffect add that
 * change to the target when there is one.
 */
using System;

/// <summary>
/// 清除提升过的能力等级 (includeLowered 时降低过的也清除)
/// </summary>
public class Buff_ClearModifyRanks : BattleBuff
{
    public bool includeLowered;

    public override BattleBuff Create()
    {
        return new Buff_ClearModifyRanks();
    }

    public void Init(bool includeLowered)
    {
        this.includeLowered = includeLowered;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        includeLowered = (rawBuff as Buff_ClearModifyRanks).includeLowered;
    }

    /// <summary> 把能力等级归零所需的变化量 </summary>
    public static ModifyRanks ClearValue(ModifyRanks mr, bool includeLowered)
    {
        int[] v = mr.GetAbnAnims();
        ModifyRanks d = new ModifyRanks();
        for (int i = 0; i < v.Length; i++)
        {
            // Raised ranks are kept and lowered ones only with includeLowered; e.g. ATK +2 and DEF
            // -1 without it give v = [2, 0, ...], so the change is ATK -2 and DEF 0, and DEF stays
            // at -1.
            if (v[i] <= 0 && !(includeLowered && v[i] < 0))
                v[i] = 0;
        }
        d.ATK = -v[0]; d.DEF = -v[1]; d.SATK = -v[2]; d.SDEF = -v[3]; d.SPE = -v[4]; d.DEX = -v[5]; d.CRI = -v[6];
        return d;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            bp.ModifyRanksAddValue(ClearValue(bp.GetModifyRanks(), includeLowered));
        base.Affect(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
            bp.ModifyRanksAddValue(ClearValue(bp.GetModifyRanks(), includeLowered));
    }
}

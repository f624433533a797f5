/*
 * Adds a set of stat-rank changes to the target once, when the buff takes effect, and does not
 * undo them at the end. The BattlePkm path first checks the target's rank-down immunity, which the
 * LBattlePkm path does not check.
 */
using System;
using UnityEngine;

public class Buff_RanksModifier : BattleBuff
{
    public ModifyRanks modifyRanks = new ModifyRanks();

    public Buff_RanksModifier()
    {

    }

    public override BattleBuff Create()
    {
        return new Buff_RanksModifier();
    }
    public void Init(ModifyRanks modifyRanks)
    {
        this.modifyRanks = modifyRanks;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        // Cloned from the source buff's set rather than sharing the same instance.
        modifyRanks = (rawBuff as Buff_RanksModifier).modifyRanks.Clone();
    }

    public override void Affect(Action callback)
    {
        BattlePkm targetPkm = Target();
        if (targetPkm == null)
        {
            // No target: zeroing lifeTime ends the buff.
            lifeTime = 0;
        }
        else
        {
            // For a target with immuneRankDown == 1, canSubValue is turned off before the ranks
            // are added.
            if (targetPkm.immuneRankDown == 1)
            {
                targetPkm.GetModifyRanks().canSubValue = false;
            }
            targetPkm.ModifyRanksAddValue(modifyRanks);
        }
        base.Affect(callback);
    }
    public override void LAffect()
    {
        LBattlePkm targetPkm = LTarget();
        if (targetPkm == null)
        {
            lifeTime = 0;
            return;
        }
        targetPkm.ModifyRanksAddValue(modifyRanks);
    }
}

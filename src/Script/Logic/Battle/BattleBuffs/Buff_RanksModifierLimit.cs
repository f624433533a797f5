/*
 * Applies a set of stat-rank changes for the buff's lifetime and reverses them at the end. It
 * reverses them by negating every field of modifyRanks in place and adding the result again.
 * Because the negation changes the stored set, End or LEnd should run once per application; a
 * second run would flip the values back and add the original changes again.
 */
using System;
using UnityEngine;

public class Buff_RanksModifierLimit : BattleBuff
{
    public ModifyRanks modifyRanks = new ModifyRanks();

    public Buff_RanksModifierLimit()
    {

    }

    public void Init(ModifyRanks modifyRanks)
    {
        this.modifyRanks = modifyRanks;
    }

    public override BattleBuff Create()
    {
        return new Buff_RanksModifierLimit();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        modifyRanks = (rawBuff as Buff_RanksModifierLimit).modifyRanks.Clone();
    }

    public override void Affect(Action callback)
    {
        BattlePkm targetPkm = Target();
        if (targetPkm == null)
        {
            lifeTime = 0;
        }
        else
        {
            targetPkm.ModifyRanksAddValue(modifyRanks);
        }
        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm targetPkm = Target();
        if (targetPkm != null)
        {
            reverseModify();
            targetPkm.ModifyRanksAddValue(modifyRanks);
        }
        base.End(callback);
    }
    /// <summary>
    /// Flips the sign of all seven rank fields; example: ATK +2 becomes -2, so adding the set again
    /// returns the target's ATK rank to where Affect found it.
    /// </summary>
    void reverseModify()
    {
        this.modifyRanks.ATK = -this.modifyRanks.ATK;
        this.modifyRanks.DEF = -this.modifyRanks.DEF;
        this.modifyRanks.SATK = -this.modifyRanks.SATK;
        this.modifyRanks.SDEF = -this.modifyRanks.SDEF;
        this.modifyRanks.SPE = -this.modifyRanks.SPE;
        this.modifyRanks.DEX = -this.modifyRanks.DEX;
        this.modifyRanks.CRI = -this.modifyRanks.CRI;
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
    public override void LEnd()
    {
        // The negation happens before the target check, so modifyRanks stays reversed even when no
        // target is found.
        reverseModify();
        LBattlePkm targetPkm = LTarget();
        if (targetPkm == null)
        {
            return;
        }
        targetPkm.ModifyRanksAddValue(modifyRanks);
    }
}

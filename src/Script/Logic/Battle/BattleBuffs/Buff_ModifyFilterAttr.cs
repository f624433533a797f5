/*
 * Gives the buff's target a chance-based rank boost. When the target's attribute equals the chosen
 * battleProp and a Unity random roll in [0,1] is at most buffOdds, modifyRanks is added to its
 * ranks. Init sets the three fields, and OnCopyFrom takes them from a template buff. Affect and
 * LAffect run the same test, one on a BattlePkm target and one on an LBattlePkm target.
 */
using System;
using UnityEngine;

/// <summary>
/// 根据选中的属性增加多少几率来增加n倍的等级
/// </summary>
public class Buff_ModifyFilterAttr : BattleBuff
{
    public BattleProp battleProp;
    public ModifyRanks modifyRanks = new ModifyRanks();
    /// <summary>
    /// At 1 the roll always passes, because Random.value never exceeds 1. A value of 0.3 passes
    /// about three times in ten.
    /// </summary>
    public float buffOdds = 1f;
    public Buff_ModifyFilterAttr()
    {

    }

    public void Init(BattleProp battleProp, ModifyRanks modifyRanks, float buffOdds)
    {
        this.battleProp = battleProp;
        this.modifyRanks = modifyRanks;
        this.buffOdds = buffOdds;
    }

    public override BattleBuff Create()
    {
        return new Buff_ModifyFilterAttr();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_ModifyFilterAttr ohr = rawBuff as Buff_ModifyFilterAttr;
        this.battleProp = ohr.battleProp;
        this.modifyRanks = ohr.modifyRanks.Clone();
        this.buffOdds = ohr.buffOdds;
    }

    public override void Affect(Action callback)
    {
        BattlePkm targetPkm = Target();
        // Only the primary attribute is compared; a second attribute plays no part in the match.
        if (targetPkm != null && targetPkm.attribute == (int)this.battleProp && UnityEngine.Random.value <= buffOdds)
        {
            targetPkm.ModifyRanksAddValue(modifyRanks);
        }
        base.Affect(callback);
    }


    public override void LAffect()
    {
        LBattlePkm targetPkm = LTarget();
        if (targetPkm != null && targetPkm.attribute == (int)this.battleProp && UnityEngine.Random.value <= buffOdds)
        {
            targetPkm.ModifyRanksAddValue(modifyRanks);
        }
    }
}

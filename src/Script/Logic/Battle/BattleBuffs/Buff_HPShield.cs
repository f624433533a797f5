/*
 * Grants a hit-point shield scaled from the last skill's total damage, but only when the effect
 * runs while the countdown affectRound is at zero, and takes that amount back off the target when
 * the buff ends. Affect, Tick and End work through BattleMgr and BattlePkm, while LAffect, LTick
 * and LEnd follow the same steps through LBattleMgr and LBattlePkm. Both paths share hpShield,
 * which totals what this buff has added so that End can remove it.
 */
using UnityEngine;
using System;

public class Buff_HPShield : BattleBuff
{
    /// <summary>
    /// Running total of shield this buff has put on the target; End and LEnd subtract exactly this
    /// value from target.hpShield.
    /// </summary>
    int hpShield;
    public float dmgScale = 0.1f;
    public int affectRound = 1;

    public Buff_HPShield()
    {
    }

    public void Init(float dmgScale, int affectRound)
    {
        this.dmgScale = dmgScale;
        this.affectRound = affectRound;
    }

    public override BattleBuff Create()
    {
        return new Buff_HPShield();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_HPShield ohr = rawBuff as Buff_HPShield;
        this.dmgScale = ohr.dmgScale;
        this.affectRound = ohr.affectRound;
    }

    public override void Affect(Action callback)
    {
        // Example: totalDmgs 37 with dmgScale 0.1 gives CeilToInt(3.7) = 4 shield points.
        if (this.affectRound == 0)
        {
            int totalDmgs = BattleMgr.Instance.GetLastSkillTotalDmgs();
            BattlePkm target = Target();
            if (target != null)
            {
                hpShield += Mathf.CeilToInt(totalDmgs * this.dmgScale);
                target.hpShield += hpShield;
            }
        }
        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        affectRound--;
        // Once the countdown has gone past zero, a buff that never granted any shield ends itself
        // by zeroing lifeTime.
        if (affectRound < 0)
        {
            if (hpShield <= 0)
            {
                lifeTime = 0;
            }
        }
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm targetPkm = Target();
        if (targetPkm != null)
        {
            targetPkm.hpShield -= hpShield;
        }
        base.End(callback);
    }
    public override void LAffect()
    {
        if (this.affectRound == 0)
        {
            int totalDmgs = LBattleMgr.Instance.lastTotalDmgs;
            LBattlePkm target = LTarget();
            if (target == null)
            {
                return;
            }
            hpShield += Mathf.CeilToInt(totalDmgs * this.dmgScale);
            target.hpShield += hpShield;
        }
    }
    public override void LTick()
    {
        base.LTick();
        affectRound--;
        if (affectRound < 0)
        {
            if (hpShield <= 0)
            {
                lifeTime = 0;
            }
        }
    }
    public override void LEnd()
    {
        LBattlePkm target = LTarget();
        if (target != null)
        {
            target.hpShield -= hpShield;
        }
    }
}

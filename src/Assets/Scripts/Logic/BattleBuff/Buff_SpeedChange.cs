/*
 * Shifts a target's speed rank by a stored ModifyRanks amount and, for the buff with hashId 1222,
 * puts the speed back on the tick where one lifetime step remains. Affect adds the ranks and,
 * while only one stack exists, records the target's starting speed in bSpe. Overlap folds a newly
 * applied copy into the existing buff: it raises the stack count, extends the lifetime and adds
 * the ranks again. The L-prefixed methods repeat these steps on LBattlePkm targets without
 * callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buff_SpeedChange
/// </summary>
public class Buff_SpeedChange : BattleBuff
{
    // 使用的回合数
    private int scRound;
    public ModifyRanks modifyRanks = new ModifyRanks();

    /// <summary>
    /// Target's speed rank before the first stack was applied; stacked buffs restore it at expiry.
    /// </summary>
    private int bSpe;
    private int befSpe;
    /// <summary>
    /// Stack count, which stays 1 until Overlap merges another copy in.
    /// </summary>
    private int mNum = 1;
    /// <summary>
    /// Total speed added across stacks, equal to mNum times the per-stack SPE.
    /// </summary>
    private int overSpeed;
    public bool mExistence;
    private List<UIPkmInBag> bagList;

    public override BattleBuff Create()
    {
        return new Buff_SpeedChange();
    }

    public void Init(ModifyRanks modifyRanks, int round)
    {
        this.modifyRanks = modifyRanks;

        scRound = round;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);

        Buff_SpeedChange src = rawBuff as Buff_SpeedChange;
        modifyRanks = src.modifyRanks.Clone();
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();

        if (bp == null)
        {
            lifeTime = 0;
        }
        else
        {
            // Only the first application records the baseline, so a re-application after an
            // overlap (mNum > 1) keeps the original speed rather than the already raised one.
            if (mNum == 1) bSpe = bp.GetModifyRanks().SPE;
            bp.ModifyRanksAddValue(modifyRanks);
            // Remembers the amount just added so that a single stack subtracts exactly that amount
            // at expiry.
            befSpe = modifyRanks.SPE;
        }

        base.Affect(callback);
    }

    //每回合生效
    public override void Tick(Action callback)
    {
        BattlePkm bp = Target();

        if (hashId == 1222)
        {
            // Restoration runs on the tick where one lifetime step remains. Example: per-stack SPE
            // 2, two stacks, starting SPE 0 gives overSpeed 4 and SPE 4, so the third branch
            // subtracts 4 and SPE returns to 0.
            if (lifeTime - 1 == 0)
            {
                if (mNum == 1)
                {
                    //原来的值
                    bp.GetModifyRanks().SPE = bp.GetModifyRanks().SPE - befSpe;
                }
                else if (overSpeed < bp.GetModifyRanks().SPE && mNum > 1)
                {
                    bp.GetModifyRanks().SPE = bSpe;
                }
                else if (bp.GetModifyRanks().SPE >= overSpeed)
                {
                    bp.GetModifyRanks().SPE = bp.GetModifyRanks().SPE - overSpeed;
                    overSpeed = 0;
                }
            }
            else
            {
                mExistence = true;
            }
        }

        base.Tick(callback);
    }

    public override void Overlap(BattleBuff same)
    {
        // The stack count comes from the existing buff, while the total uses this new buff's
        // per-stack SPE.
        mNum = ((Buff_SpeedChange)same).mNum + 1;
        overSpeed = mNum * modifyRanks.SPE;
        
        Buff_SpeedChange bf = (Buff_SpeedChange)same;

        // The existing buff stays active with a longer lifetime, and this copy's values are handed
        // over to it.
        bf.lifeTime += scRound;
        bf.scRound = scRound;
        bf.overSpeed = overSpeed;
        // mNum must be set before the Affect call below so that the existing buff keeps its
        // recorded baseline speed.
        bf.mNum = mNum;

        //重新赋值
        bf.Affect(null);

        base.Overlap(same);

    }

    //立即生效
    public override void LAffect()
    {
        LBattlePkm bp = LTarget();

        if (bp == null)
        {
            lifeTime = 0;
        }
        else
        {
            if (mNum == 1) bSpe = bp.GetModifyRanks().SPE;
            bp.ModifyRanksAddValue(modifyRanks);
        }
    }

    //每回合生效
    public override void LTick()
    {
        LBattlePkm bp = LTarget();

        if (hashId == 1222)
        {
            if (lifeTime - 1 == 0)
            {
                if (mNum == 1)
                {
                    //原来的值
                    bp.GetModifyRanks().SPE = bp.GetModifyRanks().SPE - befSpe;
                }
                else if (overSpeed < bp.GetModifyRanks().SPE && mNum > 1)
                {
                    bp.GetModifyRanks().SPE = bSpe;
                }
                else if (bp.GetModifyRanks().SPE >= overSpeed)
                {
                    bp.GetModifyRanks().SPE = bp.GetModifyRanks().SPE - overSpeed;
                    overSpeed = 0;
                }
            }
            else
            {
                mExistence = true;
            }
        }
        
    }

    //多个相同技能叠加一起
    public override void LOverlap(BattleBuff same)
    {
        // Same merge as Overlap, re-applied through LAffect with no callback.
        mNum = ((Buff_SpeedChange)same).mNum + 1;
        overSpeed = mNum * modifyRanks.SPE;
        
        Buff_SpeedChange bf = (Buff_SpeedChange)same;

        bf.lifeTime += scRound;
        bf.scRound = scRound;
        bf.overSpeed = overSpeed;
        bf.mNum = mNum;

        //重新赋值
        bf.LAffect();

        base.LOverlap(same);
    }

}

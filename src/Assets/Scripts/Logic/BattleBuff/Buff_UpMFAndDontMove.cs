/*
 * Raises the target's stat ranks by modifyRanks once when applied, switches off its ability to act
 * on every tick, and restores action at End. Affect and LAffect cache the target in bp or lBp, and
 * Tick, End, LTick and LEnd act only on that cached pokemon, so Affect must run first. OnRelease
 * drops both references. A missing target sets lifeTime to 0 instead of applying anything.
 */
using System;
using UnityEngine;

// 增加 魔法攻击力和魔法防御力 无法行动
public class Buff_UpMFAndDontMove : BattleBuff
{
    public ModifyRanks modifyRanks = new ModifyRanks();
    BattlePkm bp;
    LBattlePkm lBp;
    public override BattleBuff Create()
    {
        return new Buff_UpMFAndDontMove();
    }

    public void Init(ModifyRanks modifyRanks)
    {
        this.modifyRanks = modifyRanks;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);

        // rawBuff must be a Buff_UpMFAndDontMove; any other type makes src null, and the next line
        // then throws.
        Buff_UpMFAndDontMove src = rawBuff as Buff_UpMFAndDontMove;
        modifyRanks = src.modifyRanks.Clone();
    }

    public override void OnRelease()
    {
        bp = null;
        lBp = null;
    }

    public override void Affect(Action callback)
    {
        bp = Target();

        if (bp == null)
        {
            lifeTime = 0;
        }
        else
        {
            bp.ModifyRanksAddValue(modifyRanks);
        }

        base.Affect(callback);
    }

    //每回合生效
    public override void Tick( Action callback)
    {
        // The lock is applied here on each tick, not in Affect, so it only takes hold from the
        // first Tick.
        if (bp != null && bp.actionAble)
        {
            bp.actionAble = false;
        } 
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        if (bp != null && !bp.actionAble)
        {
            bp.actionAble = true;
        }
        base.End(callback);
    }

    //立即生效
    public override void LAffect()
    {
        lBp = LTarget();

        if (lBp == null)
        {
            lifeTime = 0;
        }
        else
        {
            lBp.ModifyRanksAddValue(modifyRanks);
        }
    }

    //每回合生效
    public override void LTick()
    {
        base.LTick();
        if (lBp != null && lBp.actionAble)
        {
            lBp.SetActionAble(false);
        }
    }

    public override void LEnd()
    {
        if (lBp != null && !lBp.actionAble)
        {
            lBp.SetActionAble(true);
        }
    }
}

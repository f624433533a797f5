/*
 * Changes ranks on both sides at once. The buff's own target gets modifyRanks, and the BattlePkm
 * from BattleMgr.GetOneDmgTargets gets RightPkmRanks. If either target is missing, lifeTime is set
 * to 0 and neither side changes. LAffect handles only its own target with modifyRanks and has no
 * second target.
 */
using System;
using UnityEngine;

public class Buff_RanksModifierSS : BattleBuff
{
    public ModifyRanks modifyRanks = new ModifyRanks();
    public ModifyRanks RightPkmRanks = new ModifyRanks();

    public Buff_RanksModifierSS()
    {

    }

    public override BattleBuff Create()
    {
        return new Buff_RanksModifierSS();
    }
    public void Init(ModifyRanks modifyRanks, ModifyRanks RightPkmRanks)
    {
        this.modifyRanks = modifyRanks;
        this.RightPkmRanks = RightPkmRanks;
    }
    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        modifyRanks = (rawBuff as Buff_RanksModifierSS).modifyRanks.Clone();
        RightPkmRanks = (rawBuff as Buff_RanksModifierSS).RightPkmRanks.Clone();
    }

    public override void Affect(Action callback)
    {
        BattlePkm targetPkm = Target();
        BattlePkm targetPkm1 = BattleMgr.Instance.GetOneDmgTargets();
        if (targetPkm == null || targetPkm1 == null)
        {
            // A zero lifeTime ends the buff when either side is absent, and base.Affect is still
            // called on this branch.
            lifeTime = 0;
            // The warning fires only when the opposing target is the missing one, and the message
            // prints that null value.
            if (!(targetPkm1 != null))
            {
                Debug.LogWarning("对方精灵为：" + targetPkm1);
            }
        }
        else
        {
            targetPkm.ModifyRanksAddValue(modifyRanks);
            targetPkm1.ModifyRanksAddValue(RightPkmRanks);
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

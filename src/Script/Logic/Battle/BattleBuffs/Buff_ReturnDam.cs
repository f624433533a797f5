/*
 * Deals damage back to the last skill user, equal to a fixed fraction of that skill's total
 * damage, and logs it with message key k5049. Affect can bring the attacker down to 0 HP, while
 * LAffect caps the damage so the attacker keeps at least 1 HP.
 */
using System;
using UnityEngine;

/// <summary>
/// 对攻击者产生一定百分比的伤害
/// </summary>
public class Buff_ReturnDam : BattleBuff
{
    public float dmgScale = 1f;

    public Buff_ReturnDam()
    {
    }

    public override BattleBuff Create()
    {
        return new Buff_ReturnDam();
    }

    public void Init(float dmgScale)
    {
        this.dmgScale = dmgScale;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        this.dmgScale = (rawBuff as Buff_ReturnDam).dmgScale;
    }

    public override void Affect(Action callback)
    {
        int totalDmgs = BattleMgr.Instance.GetLastSkillTotalDmgs();
        BattlePkm self = BattleMgr.Instance.GetLastSkillActioner();
        if (self != null)
        {
            // Example: totalDmgs 45 and dmgScale 0.3 give CeilToInt(13.5) = 14; at 10 health the
            // clamp lowers this to 10.
            int dmg = Mathf.CeilToInt(totalDmgs * this.dmgScale);
            if (self.health > 0)
            {
                dmg = Mathf.Clamp(dmg, 0, (int)self.health);
                if (dmg > 0)
                {
                    BattleMsg.Log(string.Format(Localization.Get("k5049"), self.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName(), dmg));
                    self.ChangeHealth(-dmg);
                }
            }
        }

        base.Affect(callback);
    }
    public override void LAffect()
    {
        int totalDmgs = LBattleMgr.Instance.lastTotalDmgs;
        LBattlePkm self = RPCInBattle.Instance.GetLastSkillActioner();
        if (self != null)
        {
            int dmg = Mathf.CeilToInt(totalDmgs * this.dmgScale);
            // The cap here is health - 1, so the same example deals 9 and leaves the attacker at 1
            // HP; an attacker already at 1 HP takes nothing.
            if (self.health - 1 > 0)
            {
                dmg = Mathf.Clamp(dmg, 0, (int)self.health - 1);
                if (dmg > 0)
                {
                    RPCInBattle.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5049"), self.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName(), dmg));
                    self.ChangeHP(-dmg);
                }
            }
        }
    }
}

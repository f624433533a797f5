/*
 * Returns damage with a chance and a damage-type filter. With probability dmgodds, and only when
 * the last skill's damageType matches the configured one, the last skill user takes dmgScale times
 * that skill's total damage, capped at its current health. Affect reads BattleMgr data and LAffect
 * reads LBattleMgr and RPCInBattle data. Both caps here let the attacker drop to 0 HP.
 */
using UnityEngine;

/// <summary>
/// 对攻击者产生一定百分比的伤害
/// </summary>
public class Buff_ReturnDamLimit : BattleBuff
{
    public DamageType damageType;
    public float dmgScale = 1f;
    /// <summary>
    /// Chance from 0 to 1, compared with Random.value; the default 1 always passes, and 0.25 passes
    /// about one time in four.
    /// </summary>
    public float dmgodds = 1f;

    public Buff_ReturnDamLimit()
    {
    }

    public override BattleBuff Create()
    {
        return new Buff_ReturnDamLimit();
    }

    public void Init(float dmgScale, float dmgodds, DamageType damageType)
    {
        this.dmgScale = dmgScale;
        this.dmgodds = dmgodds;
        this.damageType = damageType;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_ReturnDamLimit ohr = rawBuff as Buff_ReturnDamLimit;
        this.dmgScale = ohr.dmgScale;
        this.dmgodds = ohr.dmgodds;
        this.damageType = ohr.damageType;
    }

    public override void Affect(System.Action callback)
    {
        if (Random.value <= this.dmgodds)
        {
            int skillid = BattleMgr.Instance.GetLastSkillID();
            SkillDataInDB skilldata = SkillDataMgr.Instance.GetData(skillid);
            // The filter uses the damageType from the last skill's data, not from this buff's own
            // skill hashId, which is used only for the log text.
            if (damageType == skilldata.damageType)
            {
                int totalDmgs = BattleMgr.Instance.GetLastSkillTotalDmgs();
                BattlePkm self = BattleMgr.Instance.GetLastSkillActioner();
                if (self != null)
                {
                    int dmg = Mathf.CeilToInt(totalDmgs * this.dmgScale);
                    // Example: totalDmgs 40 and dmgScale 0.5 give 20; at 12 health this is clamped
                    // to 12. At 0 health the clamp gives 0, so nothing is logged or applied.
                    if (self.health >= 0)
                    {
                        dmg = Mathf.Clamp(dmg, 0, (int)self.health);
                        if (dmg > 0)
                        {
                            BattleMsg.Log(string.Format(Localization.Get("k5049"), self.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName(), dmg));
                            self.ChangeHealth(-dmg);
                        }
                    }
                }
            }
        }
        base.Affect(callback);
    }
    public override void LAffect()
    {
        // Same roll as in Affect, written as an early return.
        if (Random.value > this.dmgodds)
        {
            return;
        }
        int skillid = MonoSingleton<LBattleMgr>.Instance.lastSkillID;
        SkillDataInDB skilldata = SkillDataMgr.Instance.GetData(skillid);
        if (damageType != skilldata.damageType) { return; }
        int totalDmgs = MonoSingleton<LBattleMgr>.Instance.lastTotalDmgs;
        LBattlePkm self = RPCInBattle.Instance.GetLastSkillActioner();
        if (self != null)
        {
            int dmg = Mathf.CeilToInt(totalDmgs * this.dmgScale);
            if (self.health > 0)
            {
                dmg = Mathf.Clamp(dmg, 0, (int)self.health);
                if (dmg > 0)
                {
                    RPCInBattle.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5049"), self.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName(), dmg));
                    self.ChangeHP(-dmg);
                }
            }
        }
    }
}

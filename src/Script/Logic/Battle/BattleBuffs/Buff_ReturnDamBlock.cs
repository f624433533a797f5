/*
 * Deals damage back to the user of the last skill, based on that skill's total damage. Affect
 * reads the total and the actioner from BattleMgr, while LAffect reads them from LBattleMgr and
 * RPCInBattle. Both scale the total by dmgScale and by two GetBADS lookups on the actioner's two
 * attributes, then cap the result so the actioner keeps at least 1 health. The message goes to
 * BattleMsg or to RPCInBattle, depending on the path.
 */
using System;
using UnityEngine;
/// <summary>
/// 反弹减伤伤害
/// </summary>
public class Buff_ReturnDamBlock : BattleBuff
{
    public float dmgScale = 1f;
    public float dmgBlock = 1f;
    public Buff_ReturnDamBlock()
    {
    }

    public override BattleBuff Create()
    {
        return new Buff_ReturnDamBlock();
    }

    public void Init(float dmgScale)
    {
        this.dmgScale = dmgScale;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        this.dmgScale = (rawBuff as Buff_ReturnDamBlock).dmgScale;
    }
    //反弹伤害计算，按属性比例*反弹系数
    public override void Affect(Action callback)
    {
        int totalDmgs = BattleMgr.Instance.GetLastSkillTotalDmgs();
        BattlePkm self = BattleMgr.Instance.GetLastSkillActioner();
        if (self != null)
        {
            //--------减伤
            float battleAttrbute = BattleDataMgr.Instance.GetBADS(5, self.attribute);
            float battleNO2Attrbute = BattleDataMgr.Instance.GetBADS(5, self.attribute2);
            //--------减伤
            int dmg = Mathf.CeilToInt((totalDmgs / 0.6f) * this.dmgScale * battleAttrbute * battleNO2Attrbute);
            // An actioner at 1 health or less takes nothing. Otherwise the clamp to health - 1
            // means this can never knock it out: at health 30, a dmg of 50 becomes 29.
            if (self.health - 1 > 0)
            {
                dmg = Mathf.Clamp(dmg, 0, (int)self.health - 1);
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
            //--------减伤
            float battleAttrbute = BattleDataMgr.Instance.GetBADS(5, self.attribute);
            float battleNO2Attrbute = BattleDataMgr.Instance.GetBADS(5, self.attribute2);
            //--------减伤
            int dmg = Mathf.CeilToInt((totalDmgs / 0.6f) * this.dmgScale * battleAttrbute * battleNO2Attrbute);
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

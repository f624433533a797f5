/*
 * A one-turn immunity buff: applying it counts a skill use on the target and, unless skilllapse is
 * set, makes the target invincible and heals it by recoveryHpProportion of max health. If
 * skilllapse is set, the main path only logs a failure. The next tick sets lifeTime to 0, so the
 * buff lasts one turn. End clears both invincibility and skilllapse, so a lapse affects only the
 * turn it was set for. The L-prefixed methods repeat this on local data.
 */
using System;
using UnityEngine;

/// <summary>
/// 技能免疫
/// </summary>
public class Buff_DmgFailureAndRises : BattleBuff {
    /// <summary>
    /// Fraction of max health to heal. The default of 1 means a full max-health heal.
    /// </summary>
    public float recoveryHpProportion = 1;
    public Buff_DmgFailureAndRises(){ }
    
    public void Init(float getHpProportion)
    {
        recoveryHpProportion = getHpProportion;
    }
    
    public override BattleBuff Create()
    {
        return new Buff_DmgFailureAndRises();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_DmgFailureAndRises oReal = rawBuff as Buff_DmgFailureAndRises;
        recoveryHpProportion = oReal.recoveryHpProportion;
    }

    public override void Affect(Action callback)
    {
        BattlePkm caster = Target();
        // SkillCount is raised whether the immunity succeeds or fails.
        caster.SkillCount++;
        if (!caster.skilllapse)
        {
            caster.invincibility = true;
            BattleMsg.Log(string.Format("{0}精灵本回合使用技能{1}免疫伤害", caster.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName()));
            // The heal only happens for a living target below full health. With maxHealth 200 and
            // a proportion of 0.5, ChangeHealth receives 100.
            if(caster.health>0 && caster.health<caster.maxHealth)
            {
                caster.ChangeHealth((int)(caster.maxHealth * recoveryHpProportion));
            }
        }
        else
        {
            BattleMsg.Log(string.Format("{0}精灵本回合使用技能{1}失敗", caster.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName()));
        }
        base.Affect(callback);
    }

    public override void LAffect()
    {
        LBattlePkm caster = LTarget();
        caster.SkillCount++;
        if (!caster.skilllapse)
        {
            caster.invincibility = true;
            BattleMsg.Log(string.Format("{0}精灵本回合使用技能{1}免疫伤害", caster.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName()));
            if (caster.health>0 && caster.health<caster.maxHealth)
            {
				caster.ChangeHP((int)(caster.maxHealth * recoveryHpProportion));
            }
        }
        base.LAffect();
    }

    public override void Tick(Action callback)
    {
        // Ends the buff on its first tick, so the immunity covers a single turn.
        lifeTime = 0;
        base.Tick(callback);
    }

    public override void LTick()
    {
        lifeTime = 0;
        base.LTick();
    }

    public override void End(Action callback)
    {
        BattlePkm currCaster = Target();
        currCaster.invincibility = false;
        currCaster.skilllapse = false;
        base.End(callback);
    }

    public override void LEnd()
    {
        LBattlePkm currCaster = LTarget();
        currCaster.invincibility = false;
        currCaster.skilllapse = false;
        base.LEnd();
    }
     
}

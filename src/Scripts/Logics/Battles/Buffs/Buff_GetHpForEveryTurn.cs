/*
 * A per-turn drain that takes a share of the target's max health each tick. In Absorption mode it
 * also heals the attacker by the same amount. The target and the last skill's user are captured
 * once, on the first Affect. If either is missing, in the bag, or the skill is UrCatchId used on a
 * Devil-attribute target, the buff logs a message and ends. The same check runs again every tick,
 * so it ends once either side is withdrawn. The main path can drain the target to 0, while the
 * local path always leaves it at least 1 health.
 */
using System;
using UnityEngine;
using TeldaZa;

/// <summary>
/// 吸血相关  
/// </summary>
public class Buff_GetHpForEveryTurn : BattleBuff
{

    /// <summary>
    /// Absorption moves the drained health to the attacker, while ReduceOther only damages the
    /// target.
    /// </summary>
    public enum UseWay
    {
        // 吸取
        Absorption,
        // 减益对方
        ReduceOther
    }

   
    public UseWay way;
    /// <summary>
    /// Used as a divisor of max health. A value of 8 on 300 max health gives 37.5, floored to 37
    /// per tick.
    /// </summary>
    public float HpPrecent ;
    BattlePkm atker0;
    BattlePkm defer0;
    LBattlePkm atker1;
    LBattlePkm defer1;
    /// <summary>
    /// Makes the capture run only once. OnRelease does not reset it, and OnCopyFrom does not copy
    /// it.
    /// </summary>
    bool init;
    public Buff_GetHpForEveryTurn() { }

    public void Init(UseWay way,float HpPrecent)
    {
        this.way = way;
        this.HpPrecent = HpPrecent;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_GetHpForEveryTurn buff = rawBuff as Buff_GetHpForEveryTurn;
        way = buff.way;
        HpPrecent = buff.HpPrecent;
    }

    public override BattleBuff Create()
    {
        return new Buff_GetHpForEveryTurn();
    }

    public override void OnRelease()
    {
        atker0 = null; defer0 = null; atker1=null; defer1=null;
    }
    public override void Affect(Action callback)
    {
        if (!init)
        {
            init = true;
            defer0 = Target();
            atker0 = BattleMgr.Instance.GetLastSkillActioner();
            if (defer0 == null || atker0 == null || defer0.inBag || atker0.inBag||(hashId ==(int)UsePokeBallSkill.UrCatchId && defer0.attribute == (int)ePokemonObjectAttribute.Devil))
            {
                BattleMsg.Log(Localization.Get("k5048"));
                lifeTime = 0;
            }
        }
        base.Affect(callback);
    }
    public override void Tick(Action callback)
    {		       
        if (defer0 == null || atker0 == null || defer0.inBag || atker0.inBag || (hashId == (int)UsePokeBallSkill.UrCatchId && defer0.attribute == (int)ePokemonObjectAttribute.Devil))
        {
            lifeTime = 0;
        }
        else
        {
			int maxHp = (int)defer0.maxHealth;
			float share = maxHp * 1f / HpPrecent;
            int skillDmg = Mathf.FloorToInt(share);
			// Both conditions together pass whenever health is above 0.
			if (defer0.health - 1 > 0||defer0.health>0)
			{
				// The damage is clamped to the current health. For example, at 20 health a
				// 37-point drain becomes 20 and takes the target to 0.
				skillDmg = Mathf.Clamp(skillDmg,1, (int)(defer0.health));		//限制溢出,但保证[1,血]范围
				if (skillDmg > 0)
				{
					defer0.ChangeHealth(-skillDmg);
					if (way == UseWay.Absorption)
						atker0.ChangeHealth(skillDmg);
				}
			}
        }
        

              
        base.Tick(callback);

    }
    

    #region local data
    public override void LAffect()
    {
        
        if (init) return;
        init = true;
        defer1 = LTarget();
        atker1 = MonoSingleton<RPCInBattle>.Instance.GetLastSkillActioner();
        if (defer1 == null || atker1 == null || defer1.inBag || atker1.inBag|| (hashId == (int)UsePokeBallSkill.UrCatchId && defer1.attribute == (int)ePokemonObjectAttribute.Devil))
        {
            MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(Localization.Get("k5048"));
            lifeTime = 0;
            
            return;
        }
    }

    public override void LTick()
    {
        if (defer1 == null || atker1 == null || defer1.inBag || atker1.inBag|| (hashId == (int)UsePokeBallSkill.UrCatchId && defer1.attribute == (int)ePokemonObjectAttribute.Devil))
        {
            lifeTime = 0;
            return;
        }

		int maxHp = (int)defer1.maxHealth;
		float share = maxHp * 1f / HpPrecent;
		int skillDmg = Mathf.FloorToInt(share);

	    // The local path only drains when health is at least 2.
	    if (defer1.health - 1 > 0)
        {
			
			// This clamp keeps the target at 1 or more. At 20 health, a 37-point drain becomes 19.
			skillDmg = Mathf.Clamp(skillDmg, 0, (int)(defer1.health - 1));
            if (skillDmg > 0)
            {
                defer1.ChangeHP(-skillDmg);
                if(way==UseWay.Absorption)
                    atker1.ChangeHP(skillDmg);
            }
        }
        base.LTick();
    }
     
    #endregion
}

/*
 * Adds stat ranks to a target when applied and, after a delay counted in ticks, sets a damage
 * multiplier that End resets to 1. With isOther false, the last skill user also loses a fraction
 * of its health on application, and the multiplier goes to the target's attack scale. Otherwise
 * the multiplier goes to the appendNum slot chosen by battleProp. Init or OnCopyFrom fill the
 * settings before Affect, and the L methods repeat the flow on LBattlePkm targets.
 */
using System;
using UnityEngine;

/// <summary>
/// Buff_UpDMGAndModify
/// </summary>
public class Buff_UpDMGAndModify : BattleBuff
{
    public BattleProp battleProp;
    // 增幅点数
    public float dmgPoint = 1;
    public ModifyRanks modifyRanks = new ModifyRanks();
    //下次伤害增益生效回合数量
    public int nextRound = 1;
    // 扰动
    public float subHpRare = 0;

    // 区分自己还是其他人 默认是其他人
    public bool isOther = true;

    int m_PlayerId;
    int m_PkmIndexInBag;
    bool m_TeamLeft;

    private BattlePkm selfPkm;

    public override BattleBuff Create()
    {
        return new Buff_UpDMGAndModify();
    }

    public void Init(ModifyRanks modifyRanks, BattleProp battleProp, float dmgPoint, int nextRound, float subHpRare = 0, bool isOther = true)
    {
        this.modifyRanks = modifyRanks;
        this.battleProp = battleProp;
        this.dmgPoint = dmgPoint;
        this.nextRound = nextRound;
        this.subHpRare = subHpRare;
        this.isOther = isOther;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);

        Buff_UpDMGAndModify src = rawBuff as Buff_UpDMGAndModify;
        modifyRanks = src.modifyRanks.Clone();
        battleProp = src.battleProp;
        dmgPoint = src.dmgPoint;
        nextRound = src.nextRound;
        subHpRare = src.subHpRare;
        isOther = src.isOther;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
    
        if (bp != null)
            bp.ModifyRanksAddValue(modifyRanks);

        if (!isOther)
        {
            //写入自己
            
            m_PlayerId = BattleMgr.Instance.GetLastSkillActioner().playerId;
            m_PkmIndexInBag = BattleMgr.Instance.GetLastSkillActioner().inBagIndex;
            m_TeamLeft =  BattleMgr.Instance.GetLastSkillActioner().teamLeft;

            // The user is found again from the last skill actioner's player id, side and bag
            // index.
            selfPkm = BattlePkm.GetPkmInTeam(m_PlayerId, m_TeamLeft, m_PkmIndexInBag);

            // Convert.ToInt32 rounds half to even. Example: health 100 with subHpRare 0.25 gives
            // ChangeHealth(-25), and the default of 0 changes nothing.
            selfPkm.ChangeHealth(-Convert.ToInt32(selfPkm.health * subHpRare));
        }

        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        // Because the countdown happens before the check, nextRound 1 takes effect on the first
        // tick; after it reaches zero, the multiplier is written again on every later tick.
        nextRound--;
        if (nextRound <= 0)
        {
            //更改条件
            if (!isOther)
            {
                BattlePkm bp = Target();
                // Writes to Target(), not to the selfPkm found in Affect.
                bp.atkscale = dmgPoint;
            }
            else
            {
                Target().appendNum[(int) battleProp] = dmgPoint;
            }
        }
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        //修改
        Target().appendNum[(int)battleProp] = 1;

        // The appendNum slot is reset to 1 for either value of isOther; atkscale is reset only
        // when isOther is false.
        if (!isOther)
        {
            Target().atkscale = 1;
        }

        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
            bp.ModifyRanksAddValue(modifyRanks);
    }

    /// <summary>
    /// 每回合生效
    /// </summary>
    public override void LTick()
    {
        // Unlike Tick, the base step runs here before the countdown.
        base.LTick();

        nextRound--;
        if (nextRound <= 0)
        {
            if (!isOther)
            {
                LBattlePkm bp = LTarget();
                bp.AtkScale = dmgPoint;
            }
            else
            {
                LTarget().appendNum[(int) battleProp] = dmgPoint;
            }
        }
    }

    public override void LEnd()
    {
        LTarget().appendNum[(int)battleProp] = 1;

        if (!isOther)
        {
            LBattlePkm bp = LTarget();
            bp.AtkScale = 1;
        }
    }
}

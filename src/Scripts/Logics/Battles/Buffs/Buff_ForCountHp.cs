/*
 * Applies one of several health effects, chosen by buffWay, between the skill's user and the
 * buff's target. Affect records the last skill's actioner, which later Ticks compare against.
 * PerishTogether resolves at once in Affect. The equalising, healing and drain-heal modes act on
 * each Tick instead. The hpUp field carries the last computed amount between calls, and
 * GetSelfHpForTenTurn keeps reusing it once it is set. The L-prefixed methods mirror this flow on
 * local battle units: they take the actioner from RPCInBattle and send log lines through it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TeldaZa;

public class Buff_ForCountHp : BattleBuff
{
    public BuffWay buffWay;
    /// <summary>
    /// Fraction applied to max health, last skill damage or actioner health, depending on buffWay.
    /// </summary>
    public float percentNum = 1;
    /// <summary>
    /// Looked up on each access and formatted with the unit name and the heal amount.
    /// </summary>
    private static string HPUpTipsFormat { get { return Localization.Get("k5047"); } }
    BattlePkm actioner0;
    LBattlePkm actioner1;
    /// <summary>
    /// Last computed heal or loss amount. After the first GetSelfHpForTenTurn heal it stays
    /// nonzero, so later ticks heal the same amount.
    /// </summary>
    int hpUp = 0;
    public Buff_ForCountHp() { }

    public void Init(BuffWay buffWay, float percentNum)
    {
        this.buffWay = buffWay;
        this.percentNum = percentNum;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        // Copies only buffWay and percentNum. hpUp and the recorded actioners are not carried
        // over.
        Buff_ForCountHp buff = rawBuff as Buff_ForCountHp;
        buffWay = buff.buffWay;
        percentNum = buff.percentNum;
    }

    public override BattleBuff Create()
    {
        return new Buff_ForCountHp();
    }

    /// <summary>
    /// Drops the battle unit references held since Affect.
    /// </summary>
    public override void OnRelease()
    {
        actioner0 = null;
        actioner1 = null;
    }

    public override void Affect(Action callback)
    {
        // Saved for later Ticks, because Same and ReduceToSame compare the target against the
        // skill user.
        actioner0 = BattleMgr.Instance.GetLastSkillActioner();
        switch (buffWay)
        {
            case BuffWay.Same:
                break;
            case BuffWay.ReduceToSame:
                break;
            case BuffWay.GetSelfHalfHp:
                break;
            case BuffWay.GetSelfHpForTenTurn:
                break;
            case BuffWay.AttackAndGetHp:
                break;
            case BuffWay.PerishTogether:
                PerishTogether();
                break;
	        case BuffWay.None:
		        break;
            default:
                break;
        }
        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        switch (buffWay)
        {
            case BuffWay.Same:
                Same();
                break;
            case BuffWay.ReduceToSame:
                ReduceToSame();
                break;
            case BuffWay.GetSelfHalfHp:
                GetSelfHalfHp();
                break;
            case BuffWay.GetSelfHpForTenTurn:
                GetSelfHpForTenTurn();
                break;
            case BuffWay.AttackAndGetHp:
                AttackAndGetHp();
                break;
            case BuffWay.PerishTogether:
                break;
	        case BuffWay.None:
	        	break;
            default:
                break;
        }
        base.Tick(callback);
    }

    private void Same()
    {
        BattlePkm defer = Target();
        if (defer == null || actioner0 == null || defer.inBag || defer.deaded || actioner0.deaded || actioner0.inBag)
        {
            return;
        }
        // Both units must be on the field and not dead before AverageHealth receives the pair.
        BattlePkm.AverageHealth(new List<BattlePkm> { actioner0, defer });
    }

    private void ReduceToSame()
    {
        BattlePkm defer = Target();
        if (defer == null || actioner0 == null || defer.inBag || defer.deaded || actioner0.deaded || actioner0.inBag)
        {
            return;
        }

        // Lowers the target to the actioner's health and never raises it. With the target at 150
        // and the actioner at 60, the target takes 90. With the target at 40, the result is -50
        // and nothing changes.
        int skillDmg = (int)(defer.health - actioner0.health);
        if (skillDmg > 0)
        {
            defer.ChangeHealth(-skillDmg);
        }
    }

    /// <summary>
    /// Uses the same per-tick heal as GetSelfHpForTenTurn, with its size set by percentNum.
    /// </summary>
    private void GetSelfHalfHp()
    {
        
        GetSelfHpForTenTurn();
    }

    private void GetSelfHpForTenTurn()
    {
        BattlePkm defer = Target();
        // A target already at full health gets no heal and no log line.
        if (defer == null || defer.health == defer.maxHealth || defer.deaded || defer.inBag)
        {
            return;
        }
        // Computed only on the first heal. maxHealth 200 with percentNum 0.1 heals 20 on every
        // tick. maxHealth 5 with percentNum 0.05 rounds 0.25 to 0, which is raised to the minimum
        // of 1.
        if (hpUp == 0)
        {
            hpUp = Mathf.RoundToInt(defer.maxHealth * percentNum);
            if (hpUp < 1)
            {
                hpUp = 1;
            }
        }

        defer.ChangeHealth(hpUp);
        BattleMsg.Log(defer.teamLeft, string.Format(HPUpTipsFormat, defer.pkmName, hpUp));
    }

    private void AttackAndGetHp()
    {
        BattlePkm defer = Target();
        if (defer == null || defer.health == defer.maxHealth || defer.deaded || defer.inBag)
        {
            return;
        }

        // Recomputed on every tick from the last skill's total damage: 80 damage at percentNum 0.5
        // heals 40, with a minimum of 1.
        hpUp = Mathf.RoundToInt(BattleMgr.Instance.GetLastSkillTotalDmgs() * percentNum);
        if (hpUp < 1)
        {
            hpUp = 1;
        }

        defer.ChangeHealth(hpUp);
        BattleMsg.Log(defer.teamLeft, string.Format(HPUpTipsFormat, defer.pkmName, hpUp));
    }

    private void PerishTogether()
    {
        BattlePkm defer = Target();
        if (defer != null && defer.health > 0)
        {
            // Both losses use the actioner's health before it drops. An actioner at 100 health
            // with percentNum 0.5 takes 50 from the target, then loses 50 itself.
            hpUp=Mathf.RoundToInt(actioner0.health*percentNum);
            defer.ChangeHealth(-hpUp);
        }
        // With the actioner at 0 health, hpUp keeps its earlier value for the actioner's own loss.
        if (actioner0.health > 0)
        {
            hpUp=Mathf.RoundToInt(actioner0.health*percentNum);
        }
        actioner0.ChangeHealth(-hpUp);
        
    } 

    #region local data
    public override void LAffect()
    {
        // In local mode the actioner comes from RPCInBattle rather than BattleMgr.
        actioner1 = MonoSingleton<RPCInBattle>.Instance.GetLastSkillActioner();
        switch (buffWay)
        {
            case BuffWay.Same:
                break;
            case BuffWay.ReduceToSame:
                break;
            case BuffWay.GetSelfHalfHp:
                break;
            case BuffWay.GetSelfHpForTenTurn:
                break;
            case BuffWay.AttackAndGetHp:
                break;
            case BuffWay.PerishTogether:
                LPerishTogether();
                break;
	        case BuffWay.None:
		        break;
            default:
                break;
        }

    }

    public override void LTick()
    {
        switch (buffWay)
        {
            case BuffWay.Same:
                LSame();
                break;
            case BuffWay.ReduceToSame:
                LReduceToSame();
                break;
            case BuffWay.GetSelfHalfHp:
                LGetSelfHalfHp();
                break;
            case BuffWay.GetSelfHpForTenTurn:
                LGetSelfHpForTenTurn();
                break;
            case BuffWay.AttackAndGetHp:
                LAttackAndGetHp();
                break;
            case BuffWay.PerishTogether:
                // In Affect
                break;
	        case BuffWay.None:
	        	break;
            default:
                break;
        }
        base.LTick();
       
    }

    private void LSame()
    {

        LBattlePkm defer = LTarget();
        if (defer == null || actioner1 == null || defer.inBag || defer.deaded || actioner1.deaded || actioner1.inBag)
        {
            return;
        }
        // In local mode, averaging goes through RPCInBattle.
        MonoSingleton<RPCInBattle>.Instance.AverageHealth(new List<LBattlePkm> { actioner1, defer });
    }

    private void LReduceToSame()
    {

        LBattlePkm defer = LTarget();
        if (defer == null || actioner1 == null || defer.inBag || defer.deaded || actioner1.deaded || actioner1.inBag)
        {
            return;
        }
        int skillDmg = (int)(defer.health - actioner1.health);
        if (skillDmg > 0)
        {
            defer.ChangeHP(-skillDmg);
        }
    }

    private void LGetSelfHalfHp()
    {
        LGetSelfHpForTenTurn();
    }

    private void LGetSelfHpForTenTurn()
    {
        LBattlePkm defer = LTarget();
        if (defer == null || defer.health == defer.maxHealth || defer.deaded || defer.inBag)
        {
            return;
        }
        if (hpUp == 0)
        {
            hpUp = Mathf.RoundToInt(defer.maxHealth * percentNum);
            if (hpUp < 1)
            {
                hpUp = 1;
            }
        }

        defer.ChangeHP(hpUp);
        // The first argument is whether the target's teamLeft equals RoomMgr.left, which selects
        // the side the log line is attributed to.
        MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(defer.teamLeft == RoomMgr.left, string.Format(HPUpTipsFormat, defer.pkmName, hpUp));
    }

    private void LAttackAndGetHp()
    {
        LBattlePkm defer = LTarget();
        if (defer == null || defer.health == defer.maxHealth || defer.deaded || defer.inBag)
        {
            return;
        }

        // Uses LBattleMgr's recorded last total damage, with the same minimum of 1 as
        // AttackAndGetHp.
        hpUp = Mathf.RoundToInt(MonoSingleton<LBattleMgr>.Instance.lastTotalDmgs * percentNum);
        if (hpUp < 1)
        {
            hpUp = 1;
        }

        defer.ChangeHP(hpUp);
        MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(defer.teamLeft == RoomMgr.left, string.Format(HPUpTipsFormat, defer.pkmName, hpUp));
    }

    private void LPerishTogether()
    {
        LBattlePkm defer = LTarget();
        if (defer != null && defer.health > 0)
        {
            hpUp=Mathf.RoundToInt(actioner1.health*percentNum);
            defer.ChangeHP(-hpUp);
        }
        if (actioner1.health > 0)
        {
            hpUp=Mathf.RoundToInt(actioner1.health*percentNum);
        }
        // Same order as PerishTogether, applied with ChangeHP to the local units.
        actioner1.ChangeHP(-hpUp);
    } 
    #endregion
}

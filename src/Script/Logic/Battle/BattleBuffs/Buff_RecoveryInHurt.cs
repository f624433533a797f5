/*
 * Heals back half of the recorded hurt, rounded up, on later ticks. Affect records the last skill
 * user by player id, team side and bag index, and computes hurtHp from its skillthurt plus
 * buffhurt. Each Tick after the first battle turn heals that member by hurtHp and clears both
 * counters. The L path reads lskillohurt and lbuffhurt for the buff's own playerId, teamLeft and
 * inBagIndex, heals in LTick only while SkillMissHitDeal reports hurt above zero, and clears the
 * counters in LEnd.
 */
using UnityEngine;

public class Buff_RecoveryInHurt : BattleBuff
{
    private BattlePkm m_Self;

    private int bagIndex;
    private int mPlayerId;
    private bool mTeamLeft;
    private int m_CurrentHP;
    private int m_AfterHurtHP;
    private int hurtHp;

    public Buff_RecoveryInHurt()
    {

    }

    public override BattleBuff Create()
    {
        return new Buff_RecoveryInHurt();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_RecoveryInHurt ohr = rawBuff as Buff_RecoveryInHurt;
        this.m_CurrentHP = ohr.m_CurrentHP;
        this.m_AfterHurtHP = ohr.m_AfterHurtHP;
    }

    public override void Affect(System.Action callback)
    {
        bagIndex = BattleMgr.Instance.GetLastSkillActioner().inBagIndex;
        mPlayerId = BattleMgr.Instance.GetLastSkillActioner().playerId;
        mTeamLeft = BattleMgr.Instance.GetLastSkillActioner().teamLeft;
        // Example: skillthurt 17 and buffhurt 8 give CeilToInt(25 * 0.5) = 13 HP to restore.
        hurtHp = Mathf.CeilToInt((BattlePkm.GetPkmInTeam(mPlayerId, mTeamLeft, bagIndex).skillthurt + BattlePkm.GetPkmInTeam(mPlayerId, mTeamLeft, bagIndex).buffhurt) * 0.5f);
        m_CurrentHP = (int)BattlePkm.GetPkmInTeam(mPlayerId, mTeamLeft, bagIndex).health;

        base.Affect(callback);
    }

    public override void Tick(System.Action callback)
    {
        // No healing while BattleMgr.turns is 1; on other turns the counters are zeroed after
        // healing, so the next Affect starts from fresh hurt totals.
        if (BattleMgr.Instance.turns != 1)
        {
            BattlePkm.GetPkmInTeam(mPlayerId, mTeamLeft, bagIndex).ChangeHealth(hurtHp);
            BattlePkm.GetPkmInTeam(mPlayerId, mTeamLeft, bagIndex).buffhurt = 0;
            BattlePkm.GetPkmInTeam(mPlayerId, mTeamLeft, bagIndex).skillthurt = 0;
        }
        base.Tick(callback);
    }

    public override void End(System.Action callback)
    {
        base.End(callback);
    }
    public override void LAffect()
    {
        hurtHp = UnityEngine.Mathf.CeilToInt((MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).lskillohurt + MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).lbuffhurt) * 0.5f);
        m_CurrentHP = (int)MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).health;
        base.LAffect();

    }
    public override void LTick()
    {
        // Heals only while SkillMissHitDeal.currentHurtHP is positive; the counters are still
        // cleared later, in LEnd.
        if (SkillMissHitDeal.Instance.currentHurtHP > 0)
        {
            MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).ChangeHP(hurtHp);
        }
        base.LTick();
    }
    public override void LEnd()
    {
        MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).lbuffhurt = 0;
        MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).lskillohurt = 0;
        MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).lskillthurt = 0;
        base.LEnd();
    }
}

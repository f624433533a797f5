/*
 * Holds back the damage of the skill that applied the buff and deals it again later. Affect
 * records the last skill's total damage, capped at the target's current health, along with who
 * used the skill. After a set number of ticks, Tick deals that stored amount to the target. Affect
 * must run before Tick, because Tick reads the damage and the actioner identity that Affect saves.
 * The L-prefixed methods follow the same flow on local battle units through LBattleMgr and write
 * health directly.
 */
using System;
using UnityEngine;

public class Buff_ContinueToAttack : BattleBuff
{
    /// <summary>
    /// Number of ticks before the stored damage lands. Init sets it and each Tick decrements it by
    /// one.
    /// </summary>
    public int affectRound = 1;
    int mDmg;
    int mCurrentHp;
    /// <summary>
    /// bagIndex, mPlayerId and mTeamLeft identify the actioner recorded in Affect, so Tick can
    /// check that this unit still has health.
    /// </summary>
    int bagIndex;
    int mPlayerId;
    bool mTeamLeft;

    public Buff_ContinueToAttack() { }

    public void Init(int iRound)
    {
        affectRound = iRound;
    }

    public override BattleBuff Create()
    {
        return new Buff_ContinueToAttack();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_ContinueToAttack buff = rawBuff as Buff_ContinueToAttack;
        affectRound = buff.affectRound;
        mDmg = buff.mDmg;
        mCurrentHp = buff.mCurrentHp;
    }

    public override void Affect(Action callback)
    {
        int totalDmg = BattleMgr.Instance.GetLastSkillTotalDmgs();
        bagIndex = BattleMgr.Instance.GetLastSkillActioner().inBagIndex;
        mPlayerId = BattleMgr.Instance.GetLastSkillActioner().playerId;
        mTeamLeft = BattleMgr.Instance.GetLastSkillActioner().teamLeft;
        BattlePkm defer = Target();
        if (defer != null)
        {
            int dmg = Mathf.CeilToInt(totalDmg);
            if (defer.health > 0)
            {
                // Caps the stored damage at the target's current health: 120 total damage against
                // 80 health stores 80. A target at 0 health leaves mDmg at its previous value.
                dmg = Mathf.Clamp(dmg, 0, (int)defer.health);
                mDmg = dmg;
            }
        }
        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        affectRound--;
        // With affectRound at 1, the first Tick brings it to 0 and deals the damage only if the
        // recorded actioner still has health. The next Tick brings it to -1 and sets lifeTime to 0
        // to end the buff.
        if (affectRound == 0 && (BattlePkm.GetPkmInTeam(mPlayerId, mTeamLeft, bagIndex).health > 0))
        {
            BattleDataMgr.Instance.sjWait = true;
            BattlePkm defer = Target();
            SkillDataInDB useData = SkillDataMgr.Instance.GetData(hashId);
            if (mDmg > 0)
            {
                BattleMsg.Log(string.Format(Localization.Get("k5049"), defer.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName(), mDmg));
                DmgInfo info = new DmgInfo { dmgAmount = mDmg };
                defer.ApplyDamage(info);
            }
        }
        if (affectRound < 0)
            lifeTime = 0;
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        lifeTime = 0;
        mDmg = 0;
        base.End(callback);
    }

    #region local data
    public override void LAffect()
    {
        int totalDmg = MonoSingleton<LBattleMgr>.Instance.lastTotalDmgs;
        LBattlePkm defer = LTarget();
        if (defer != null)
        {
            int dmg = Mathf.CeilToInt(totalDmg);
            if (defer.health > 0)
            {
                dmg = Mathf.Clamp(dmg, 0, (int)defer.health);
                mDmg = dmg;
            }
        }

        base.LAffect();
    }

    public override void LTick()
    {
        affectRound--;
        // Checks the buff's own playerId, teamLeft and inBagIndex rather than the fields that
        // Affect saves.
        if (affectRound == 0 && (MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, teamLeft, inBagIndex).health > 0))
        {
            BattleDataMgr.Instance.sjWait = true;
            LBattlePkm defer = LTarget();
            if (mDmg > 0)
            {
                BattleMsg.Log(string.Format(Localization.Get("k5049"), defer.pkmName, SkillDataMgr.Instance.GetData(hashId).GetName(), mDmg));
                // Sets health directly to current health minus mDmg instead of passing a DmgInfo
                // through ApplyDamage as Tick does.
                defer.SetHealth((int)(defer.health - mDmg));
            }
        }
        if (affectRound < 0)
            lifeTime = 0;
        base.LTick();
    }

    public override void LEnd()
    {
        mDmg = 0;
        lifeTime = 0;

        base.LEnd();
    }
    #endregion
}

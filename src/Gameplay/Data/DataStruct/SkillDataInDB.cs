/*
 * A serialized row of the skill table, holding power, PP, hit, target and side-effect settings;
 * its methods turn those settings into the random results of one use. The hit check compares
 * Random.value with BattleDataMgr's odds for dexRank plus the user's DEX stage, while the hit
 * count, the buff chance and the abnormal chance are rolled separately by their own calls. Buffs
 * are attached by the skill's own hashId, and abnormal states only where the target's
 * CanToAbnormalState allows them. Each effect method has one overload for BattlePkm and one for
 * LBattlePkm; only the BattlePkm buff overload passes a callback on.
 */
using System;
using UnityEngine;

/// <summary>
/// 技能表的一行 (the skill table row); its buff is the BattleBuffMgr buff with the same id
/// </summary>
[Serializable]
public class SkillDataInDB
{
    public int hashId;
    public string nameKey;
    public string descKey;
    public int attribute;
    public DamageType damageType;
    public int power;
    /// <summary> 最大PP </summary>
    public int times;
    public bool actionAtFirst;
    public int criticalRank;
    public bool forceCritical;
    /// <summary> 命中等级, read through BattleDataMgr.GetDexterityOdds with the user's DEX stage </summary>
    public int dexRank = 10;
    /// <summary>
    /// minHitTimes and maxHitTimes bound SetUpHitTimes; a max below the min counts as the min.
    /// </summary>
    public int minHitTimes = 1;
    public int maxHitTimes = 1;
    public AffectTarget damageTarget = AffectTarget.Enemy;
    public TargetSelectType buffSelect;
    public AffectTarget buffTarget;
    /// <summary> buff几率 (%) </summary>
    public int buffOdds;
    public AbnormalState abnormal;
    /// <summary> 异常几率 (%) </summary>
    public int abnormalOdds;
    public string fxName;

    public string GetName()
    {
        return Localization.Get(nameKey);
    }

    public string GetDesc()
    {
        return Localization.Get(descKey);
    }

    public string GetIconName()
    {
        return BattleAttributeUtil.GetIconName(attribute);
    }

    /// <summary>
    /// False for both a null and an empty fxName.
    /// </summary>
    public bool HasFx()
    {
        return !string.IsNullOrEmpty(fxName);
    }

    /// <summary>
    /// Copies only the id and the full PP from the table; every other SkillData field keeps its
    /// default.
    /// </summary>
    public SkillData GetSkillData()
    {
        SkillData sd = new SkillData();
        sd.hashId = hashId;
        sd.times = times;
        return sd;
    }

    /// <summary> 单体目标且场上不止一个候选时需要选择目标 </summary>
    public SelectTargetInfo GetSelectTargetInfo()
    {
        // For any target other than Enemy or Member, needSelect and selectLeft both stay false.
        SelectTargetInfo info = new SelectTargetInfo();
        if (damageTarget == AffectTarget.Enemy || damageTarget == AffectTarget.Member)
        {
            // Member picks from our side (ourFightElves), Enemy from enemyFightElves. A choice is
            // needed only with two or more candidates: with two enemies in the fight and an Enemy
            // target, needSelect is true and selectLeft is false.
            info.selectLeft = damageTarget == AffectTarget.Member;
            FightScenes fs = FightScenes.Instance;
            info.needSelect = (info.selectLeft ? fs.ourFightElves : fs.enemyFightElves).Count > 1;
        }
        return info;
    }

    public int SetUpHitTimes()
    {
        // The int Range excludes its upper end, hence the +1. For min 2 and max 5 it calls
        // Range(2, 6) and gives 2 to 5; for min 3 and max 1 the Max turns this into Range(3, 4),
        // which always gives 3.
        return UnityEngine.Random.Range(minHitTimes, Mathf.Max(minHitTimes, maxHitTimes) + 1);
    }

    public bool SetUpBuffResult()
    {
        // buffOdds is a percent: with 30, a roll passes when value * 100 is below 30. Zero or a
        // negative value never passes.
        return buffOdds > 0 && UnityEngine.Random.value * 100 < buffOdds;
    }

    public bool SetUpAbnormalResult()
    {
        // An abnormal of None never applies, whatever abnormalOdds says; otherwise the roll works
        // like the buff roll above.
        return abnormal != AbnormalState.None && UnityEngine.Random.value * 100 < abnormalOdds;
    }

    public bool SetUpHitResult(BattlePkm actioner)
    {
        // The rank read is dexRank plus the user's DEX stage, so dexRank 10 with DEX -1 reads rank
        // 9. Because the test is <=, odds of 1 always hit.
        return UnityEngine.Random.value <= BattleDataMgr.Instance.GetDexterityOdds(dexRank + actioner.GetModifyRanks().DEX);
    }

    public bool SetUpHitResult(LBattlePkm actioner)
    {
        // Same rank sum and test as the BattlePkm overload.
        return UnityEngine.Random.value <= BattleDataMgr.Instance.GetDexterityOdds(dexRank + actioner.GetModifyRanks().DEX);
    }

    public void AddBuffToPkm(BattlePkm pkm, Action callback)
    {
        // The buff id is the skill's own hashId; the callback is passed on to AttachBuff.
        pkm.AttachBuff(hashId, callback);
    }

    public void AddBuffToPkm(LBattlePkm pkm)
    {
        // The LBattlePkm side attaches the same buff id without a callback.
        pkm.AttachBuff(hashId);
    }

    public void SetPkmAbnState(BattlePkm pkm)
    {
        // The state is set only if the Pokemon can take it; otherwise the call does nothing.
        if (pkm.CanToAbnormalState(abnormal))
            pkm.SetAbnormalState(abnormal);
    }

    public void SetPkmAbnState(LBattlePkm pkm)
    {
        if (pkm.CanToAbnormalState(abnormal))
            pkm.SetAbnormalState(abnormal);
    }
}

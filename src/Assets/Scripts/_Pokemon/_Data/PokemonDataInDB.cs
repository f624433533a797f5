/*
 * Database record of one pokemon species: attributes, rarity, experience curve, evolution links,
 * base stats, text and image keys, and learnable skills. Evolution questions are answered through
 * the PokemonMgr and SuperEvolutionDataManager singletons. Those answers are combined into the
 * feed-fruit tip text. Other methods merge learnable skills across the evolve group, build a
 * random PokemonData at a given level and derive AI stats from the base stats.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class PokemonDataInDB
{
    public int hashId;
    public int battleAttribute;
    public int battleAttribute2;
    public PkmRare rare = PkmRare.Rare;
    public ExpRare expRare = ExpRare.D; // 几阶的经验升级 
    /// <summary> 此时的默认逻辑是性格中不带累加值的那个属性加成 </summary>
    public int expParam;
    public int evolved;// 进化过第几次
    public int evolveId;
    public int evolveLevel;
    public int evolveGroupId;
    public PokemonAbility racialAbility = new PokemonAbility();
    public PokemonAbility strugglingAbilityGetWhenDead = new PokemonAbility();
    public string nameKey;
    public string descKey;
    public string getWayKey;
    public string handBookId;
    public string height;
    public string weight;
    public string icon;
    public string image;
    public string imageBack;
    public int recommendTemper;
    public int defaultSkill;
    public List<ActiveLearnSkill> activeLearnSkill = new List<ActiveLearnSkill>();

    /// <summary> 获得最终进化形态的id ，若返回-1则不存在此形态 </summary>
    public int GetLastEvolvedId()
    {
        // -1 is the sentinel when the group has no last member.
        PokemonDataInDB lastEvolved = PokemonMgr.Instance.GetLastPokemonDataInDBByGroupId(evolveGroupId);
        if (lastEvolved == null)
            return -1;
        return lastEvolved.hashId;
    }
    /// <summary> 现在是否还能进化 </summary>
    public bool CanEvolved()
    {
        // An evolveId of zero or below means no next form; a positive id still counts only if
        // PokemonMgr has that entry.
        if (evolveId <= 0)
            return false;
        return PokemonMgr.Instance.GetPokemonDataInDB(evolveId) != null;
    }
    /// <summary> 是否已经是进化链中最终状态，返回false意味着这个精灵正在进行超级进化 </summary>
    public bool IsLastEvolved()
    {
        // evolved counts evolutions so far; reaching 3 is treated as the end of the chain.
        return evolved >= 3;
    }
    public bool IsSuperEvolved()
    {
        return SuperEvolutionDataManager.Instance.IsSuperEvolved(hashId);
    }
    public bool CanSuperEvolved()
    {
        return SuperEvolutionDataManager.Instance.CanSuperEvolved(hashId);
    }
    /// <summary> 进化已经结束 </summary>
    public bool IsEvolvedEnd()
    {
        // Both conditions are required: no valid next form and at least 3 evolutions.
        return !CanEvolved() && IsLastEvolved();
    }
    /// <summary> 是否已解锁 </summary>
    public bool UnlockedSuperEvolved()
    {
        // Unlock is checked against the group's final form rather than this entry, so every member
        // of the group gets the same answer; with no final form, -1 is passed.
        return SuperEvolutionDataManager.Instance.CanSuperEvolved(GetLastEvolvedId());
    }

    public string GetFeedFruitTips()
    {
        // All three flags are computed first. The result is then empty when already super evolved,
        // k227 when unlocked but evolution is unfinished, empty when unlocked and finished, and
        // k226 when not unlocked.
        bool isEvolvedEnd = this.IsEvolvedEnd();
        bool unlocked = this.UnlockedSuperEvolved();
        bool superEvolved = this.IsSuperEvolved();

        if (superEvolved)
        {
            return string.Empty;
        }
        else
        {
            if (unlocked)
            {
                if (!isEvolvedEnd)
                    return Localization.Get("k227");

                return string.Empty;
            }
            else // 未解锁
            {
                return Localization.Get("k226");
            }
        }
    }
    public int GetRecommendAbIndex()
    {
        // The recommended temper's stat check gives 0 for none or 1 to 5 for the boosted stat.
        return PokemonMgr.Instance.GetTemper(recommendTemper).GetRecommendAbIndex();
    }
    public List<ActiveLearnSkill> GetActiveLearnSkills()
    {
        List<ActiveLearnSkill> result = new List<ActiveLearnSkill>();
        Dictionary<int, int> activeSkillDic = new Dictionary<int, int>();

        // Skills from every member of the evolve group are merged, and the first entry for a skill
        // id wins. Default skills go in first with level 1. Example: member A has default skill
        // 10; member B learns 10 at level 20 and 11 at level 30; the result is {10: 1, 11: 30}.
        List<PokemonDataInDB> pokemonsInSameEvolveGroup = PokemonMgr.Instance.GetPokemonDataInDBsByGroupId(evolveGroupId);

        //remove same skill
        List<int> defaultSkillArray = new List<int>();
        for (int i = 0, size = pokemonsInSameEvolveGroup.Count; i < size; i++)
        {
            PokemonDataInDB pkmInDb = pokemonsInSameEvolveGroup[i];
            if (pkmInDb.defaultSkill > 0 && !defaultSkillArray.Contains(pkmInDb.defaultSkill))
            {
                defaultSkillArray.Add(pkmInDb.defaultSkill);
            }
        }
        for (int i = 0, size = defaultSkillArray.Count; i < size; i++)
        {
            int skillId = defaultSkillArray[i];

            if (activeSkillDic.ContainsKey(skillId))
            {
                continue;
            }
            activeSkillDic.Add(skillId, 1);
        }

        for (int i = 0, size = pokemonsInSameEvolveGroup.Count; i < size; i++)
        {
            PokemonDataInDB pkmInDb = pokemonsInSameEvolveGroup[i];
            List<ActiveLearnSkill> activeLearnSkillList = pkmInDb.activeLearnSkill;
            if (activeLearnSkillList == null)
                continue;
            for (int j = 0, jSize = activeLearnSkillList.Count; j < jSize; j++)
            {
                ActiveLearnSkill skillData = activeLearnSkillList[j];
                if (skillData == null)
                    continue;
                if (activeSkillDic.ContainsKey(skillData.skillId))
                {
                    continue;
                }
                activeSkillDic.Add(skillData.skillId, skillData.levelNeed);
            }
        }

        foreach (var pair in activeSkillDic)
        {
            result.Add(new ActiveLearnSkill() { levelNeed = pair.Value, skillId = pair.Key });
        }

        activeSkillDic.Clear();
        pokemonsInSameEvolveGroup.Clear();
        defaultSkillArray.Clear();
        return result;
    }
    public string GetDesc()
    {
        return Localization.Get(descKey);
    }
    public string GetName()
    {
        return Localization.Get(nameKey);
    }
    public string GetBattleAttributeIconName()
    {
        return BattleAttributeUtil.GetIconName(battleAttribute);
    }
    public string GetBattleAttribute2IconName()
    {
        return BattleAttributeUtil.GetIconName(battleAttribute2);
    }
    public PokemonData RandomPokemon(int lv)
    {
        PokemonData instance = new PokemonData();
        instance.hashId = hashId;
        // Integer range 0 to 24 gives one of the 25 temper values.
        instance.temper = UnityEngine.Random.Range(0, 25);
        instance.battleAttribute2 = battleAttribute2;
        instance.level = lv;
        instance.OnLoad();

        List<SkillData> skillList = instance.TryLearnNewSkill();
        // Equipped skills are refreshed only when learning at this level added something.
        if (skillList.Count > 0)
            instance.RefreshSkillEquiped(true);

        // HP and PP are reset last, so they cover the level and skills just set.
        instance.ResetHpAndPP();

        return instance;
    }

    /// <summary> 根据等级初始化个体值信息,提供给自定义战斗使用</summary>
    public PokemonAbility GetAIAbility(int level)
    {
        PokemonAbility result = new PokemonAbility();
        // Health is floor(base * 2 * level / 100) + level + 10; for base 80 at level 50 this gives
        // 80 + 50 + 10 = 140.
        result.health = Mathf.FloorToInt(racialAbility.health * 2 * level * 0.01f) + level + 10;

        Func<int, int, int> abilityCalcFunc = (r, lv) => // 种族值 ,lv
        {
            // Other stats are floor(base * 2 * level / 100 + 5); for base 80 at level 50 this
            // gives 85. No temper multiplier is applied here.
            return Mathf.FloorToInt((float)r * 2 * lv * (float)0.01 + 5);
        };

        result.attack = abilityCalcFunc(racialAbility.attack, level);
        result.defence = abilityCalcFunc(racialAbility.defence, level);
        result.specificAttack = abilityCalcFunc(racialAbility.specificAttack, level);
        result.specificDefence = abilityCalcFunc(racialAbility.specificDefence, level);
        result.speed = abilityCalcFunc(racialAbility.speed, level);
        return result;
    }
}

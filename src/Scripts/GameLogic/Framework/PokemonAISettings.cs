/*
 * Serializable AI opponent settings: equipped skills, a randomly chosen skill order, a random or
 * fixed level, and gold and item drop rules. GoldFall rolls a 0-1 chance and ItemFall a percent
 * chance, while ItemFall's static GetItem picks exactly one entry from a list by weight and stores
 * the rolled count on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PokemonAISettings
{
    public int hashId;
    public int pokemonId;
    public List<int> pokemonLv;
    public int attribute2;
    public List<int> skillEquiped;
    public List<int> skillOrder;
    public List<int> skillOrder1;
    public List<int> skillOrder2;
    public int recoverPP;
    public GoldFall goldFall;
    public List<ItemFall> itemFallList;
    public int itemFallType = 1;

    public List<SkillData> GetSkillEquiped()
    {
        List<SkillData> list = new List<SkillData>();
        // Ids missing from SkillDataMgr are skipped with a warning, so the result can be shorter
        // than skillEquiped; found ones are added as their Clone() results.
        for (int i = 0, cnt = skillEquiped.Count; i < cnt; i++)
        {
            SkillDataInDB dbData = SkillDataMgr.Instance.GetData(skillEquiped[i]);
            if (dbData != null)
            {
                list.Add(dbData.GetSkillData().Clone());
            }
            else
            {
                Debug.LogWarning("[Error] not find skill database, skillEquiped[" + i + "] = " + skillEquiped[i]);
            }
        }
        return list;
    }

    public List<int> GetSkillOrder()
    {
        List<int> order = new List<int>();
        List<List<int>> lsts = new List<List<int>>();
        // Only non-empty lists take part, each equally likely; e.g. with skillOrder1 empty the
        // other two get half each.
        if (skillOrder.Count > 0)
        {
            lsts.Add(skillOrder);
        }
        if (skillOrder1.Count > 0)
        {
            lsts.Add(skillOrder1);
        }
        if (skillOrder2.Count > 0)
        {
            lsts.Add(skillOrder2);
        }
        int count = lsts.Count;
        if (count > 0)
        {
            // Copied into a new list, so changing the result leaves the settings' lists unchanged;
            // if all are empty an empty list is returned.
            order.AddRange(lsts[UnityEngine.Random.Range(0, count)]);
        }
        else
        {
            Debug.LogWarning("[Error] 精灵AI的技能顺序没有？");
        }
        
        return order;
    }

    public int GetPokemonLv()
    {
        int count = pokemonLv.Count;
        if (count == 1)
        {
            return pokemonLv[0];
        }
        else if (count == 2)
        {
            // The int Random.Range excludes its upper bound, hence the +1: [10, 15] yields 10 to
            // 15 inclusive.
            return UnityEngine.Random.Range(pokemonLv[0], pokemonLv[1] + 1);
        }
        else
        {
            Debug.LogWarning("[Error] 长度必须为1或2");
        }

        // Any count other than 1 or 2 falls through to level 100.
        return 100;
    }

    public int GetMaxLv()
    {
        int count = pokemonLv.Count;
        if (count == 1)
        {
            return pokemonLv[0];
        }
        else if (count == 2)
        {
            return pokemonLv[1];
        }
        else
        {
            Debug.LogWarning("[Error] 长度必须为1或2");
        }

        return 100;
    }
}

/// <summary>
/// 掉落金币
/// </summary>
[Serializable]
public class GoldFall
{
    /// <summary>
    /// 掉落几率
    /// </summary>
    public float odds = 0f;
    /// <summary>
    /// 最小数量
    /// </summary>
    public int minCount = 1;
    /// <summary>
    /// 掉落的数量
    /// </summary>
    public int maxCount = 1;

    public GoldFall(float _odds, int _minCount, int _maxCount)
    {
        odds = _odds;
        minCount = _minCount;
        maxCount = _maxCount;
    }

    /// <summary>
    /// 掉落金币 > 0 时才掉落
    /// </summary>
    /// <returns></returns>
    public int GetGold()
    {
        int count = 0;
        if (UnityEngine.Random.value <= odds)
        {
            // The int Random.Range excludes maxCount unless both are equal: 2 and 5 give 2 to 4,
            // while the default 1 and 1 gives 1.
            count = UnityEngine.Random.Range(minCount, maxCount);
        }

        return count;
    }
}

[Serializable]
/// <summary>
/// 掉落道具
/// </summary>
public class ItemFall
{
    /// <summary>
    /// 掉落几率 单位 %
    /// </summary>
    public int odds = 0;

    /// <summary>
    /// 道具ID  ，0 则不掉落
    /// </summary>
    public int itemID = 0;

    /// <summary>
    /// 最小数量
    /// </summary>
    public int minCount;

    /// <summary>
    /// 掉落的数量
    /// </summary>
    public int maxCount;

    /// <summary>
    /// Scratch bounds written by the static GetItem on every call to mark this entry's slice of the
    /// roll.
    /// </summary>
    int tempValueMin;
    int tempValueMax;

    /// <summary>
    /// 当前这个掉落项实际掉落了多少件物品
    /// </summary>
    public int curRandomValue = 0;

    public ItemFall(int _odds, int _itemID, int _minCount, int _maxCount)
    {
        odds = _odds;
        itemID = _itemID;  
        minCount = _minCount;
        maxCount = _maxCount;
    }
    /// <summary>
    /// 从这个掉落项拿实际拿到的物品个数
    /// </summary>
    /// <returns></returns>
    public int GetItem()
    {
        int count = 0;
        // odds is a percent, so 25 drops on a Random.value of 0.25 or lower.
        if ( UnityEngine.Random.value <= odds / 100.0f)
        {
            count = UnityEngine.Random.Range(minCount, maxCount);
        }
        return count;
    }
        /// <summary>
    /// 掉落道具列表
    /// </summary>
    /// <param name="itemFallList"></param>
    public static ItemFall GetItem(List<ItemFall> itemFallList)
    {
        int sum = 0;
        for (int i = 0; i < itemFallList.Count; i++)
        {
            ItemFall a = itemFallList[i];
            // Gives each entry a consecutive range of width odds, e.g. odds 30, 50, 20 give 1-30,
            // 31-80 and 81-100; an entry with odds 0 gets a min above its max and is never chosen.
            a.tempValueMin = sum + 1;
            sum += a.odds;
            a.tempValueMax = sum;
        }
        // The upper bound sum + 1 makes sum reachable; an empty list leaves sum 0, Random.Range(1,
        // 1) returns 1 and no range matches, so null is returned.
        int rand = UnityEngine.Random.Range(1, sum + 1);
        for (int i = 0; i < itemFallList.Count; i++)
        {
            ItemFall a = itemFallList[i];
            if (rand >= a.tempValueMin && rand <= a.tempValueMax)
            {
                int randomValue = UnityEngine.Random.Range(a.minCount, a.maxCount);
                // The count is stored on the shared entry, so the caller reads curRandomValue from
                // the returned object; the next call overwrites it.
                a.curRandomValue = randomValue;
                return a;
            }
        }
        return null;
    }
}

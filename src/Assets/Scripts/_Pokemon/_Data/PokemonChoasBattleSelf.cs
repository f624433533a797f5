/*
 * Configures one pokemon for a chaos battle. Its level is either one fixed value or an inclusive
 * random range, and its moves come from one of three skill lists chosen at random. Each chosen id
 * is then resolved through SkillDataMgr into a cloned SkillData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class PokemonChoasBattleSelf
{
    public int hashId;
    //数据库中精灵的id
    public int pokemonId;
    //能配置多个等级，随机（战斗信息此时为一个列表）
    public List<int> pokemonLv;
    public List<int> skillEquiped1;
    public List<int> skillEquiped2;
    public List<int> skillEquiped3;

    /// <summary>
    /// The result can be shorter than the chosen list, because ids missing from the skill database
    /// are skipped with a warning instead of failing.
    /// </summary>
    public List<SkillData> GetSkillEquiped()
    {
        List<SkillData> result = new List<SkillData>();
        List<int> indexs = GetRandomSkillList();
        for (int i = 0, size = indexs.Count; i < size; i++)
        {
            SkillDataInDB dataInDB = SkillDataMgr.Instance.GetData(indexs[i]);
            if (dataInDB != null)
            {
                // A clone is added, so each call hands out its own SkillData objects.
                result.Add(dataInDB.GetSkillData().Clone());
            }
            else
            {
                Debug.LogWarning("[Error] not find skill database, skillEquiped[" + i + "] = " + indexs[i]);
            }
        }
        return result;
    }
    public int GetPokemonLv()
    {
        int lvCount = pokemonLv.Count;
        if (lvCount == 1)
        {
            return pokemonLv[0];
        }
        else if (lvCount == 2)
        {
            // Integer Random.Range excludes its max, so the +1 makes the range inclusive: [5, 10]
            // yields 5 through 10.
            return UnityEngine.Random.Range(pokemonLv[0], pokemonLv[1] + 1);
        }
        else
        {
            // Any other count, including an empty list, logs a warning and falls back to level
            // 100.
            Debug.LogWarning("[Error] 长度必须为1或2");
            return 100;
        }
    }
    public int GetMaxLv()
    {
        int lvCount = pokemonLv.Count;
        if (lvCount == 1)
        {
            return pokemonLv[0];
        }
        else if (lvCount == 2)
        {
            // With two entries the second is taken as the upper bound, matching the range
            // GetPokemonLv draws from.
            return pokemonLv[1];
        }
        else
        {
            Debug.LogWarning("[Error] 长度必须为1或2");
            return 100;
        }
    }
    private List<int> GetRandomSkillList()
    {
        // Integer Range(0, 3) returns 0, 1 or 2, giving each skill list an equal chance.
        int v = UnityEngine.Random.Range(0, 3);
        if (v == 0)
        {
            return skillEquiped1;
        }
        else if (v == 1)
        {
            return skillEquiped2;
        }
        else
        {
            return skillEquiped3;
        }
    }
}

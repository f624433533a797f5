/*
 * Computes six stats from the table's racial values for hashId, the individual and struggling
 * values passed in, the temper's per-stat multipliers and the level. HP uses its own formula with
 * no temper factor, and the other five stats share Get. If the manager, the table entry or the
 * temper is missing, a warning is logged and a default PokemonAbility is returned.
 */
using UnityEngine;

public static class CaculateAbility
{
    public static PokemonAbility Get(int hashId, int temper, int level, PokemonAbility individual, PokemonAbility struggling)
    {
        PokemonAbility result = new PokemonAbility();

        var mgr = PokemonMgr.Instance;
        if (mgr != null)
        {
            var pokemonDataInDB = mgr.GetPokemonDataInDB(hashId);
            if (pokemonDataInDB != null)
            {
                var t = mgr.GetTemper(temper);
                if (t != null)
                {
                    result = new PokemonAbility()
                    {
                        health = GetHP(pokemonDataInDB.racialAbility.health, individual.health,
                            struggling.health, level),
                        attack = Get(pokemonDataInDB.racialAbility.attack, individual.attack,
                            struggling.attack, t.attack, level),
                        defence = Get(pokemonDataInDB.racialAbility.defence,
                            individual.defence, struggling.defence, t.defence, level),
                        specificAttack = Get(
                            pokemonDataInDB.racialAbility.specificAttack,
                            individual.specificAttack, struggling.specificAttack,
                            t.specificAttack, level),
                        specificDefence = Get(
                            pokemonDataInDB.racialAbility.specificDefence,
                            individual.specificDefence,
                            struggling.specificDefence, t.specificDefence,
                            level),
                        speed = Get(pokemonDataInDB.racialAbility.speed,
                            individual.speed, struggling.speed, t.speed,
                            level)
                    };
                    return result;
                }
            }
        }
        Debug.LogWarning("[Error] 查找不到精灵表信息，忘记导入表格吗？，id = " + hashId);
        return result;
    }

    static int GetHP(int racial, int individual, int struggling, int level)
    {
        // Example: racial 100, individual 31, struggling 252 and level 50 give (200 + 31 + 63) ×
        // 0.5 = 147, plus 50 + 10, for 207 HP.
        return Mathf.FloorToInt((racial * 2 + individual + struggling * 0.25f) *
                                level * 0.01f) + level + 10;
    }

    static int Get(int racial, int individual, int struggling, float temper,
        int level)
    {
        // The +5 sits inside the temper product, so temper scales it too; with the same inputs and
        // temper 1.1, (147 + 5) × 1.1 = 167.2, which floors to 167.
        return Mathf.FloorToInt(
            ((racial * 2 + individual + struggling * 0.25f) * level * 0.01f + 5) *
            temper
        );
    }
}

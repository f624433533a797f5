/*
 * Spends the player's pooled auto-HP, auto-PP and status-cure charges on each Pokémon in the
 * party, unless none of them has HP left. Process stores the current game data in curData and
 * starts up to three coroutines per Pokémon. Each coroutine does all its work before its first
 * yield, so they run at once, in list order. Each one drains the shared counters on curData before
 * the next Pokémon is handled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoHPPPTool : MonoSingleton<AutoHPPPTool>
{
    private GameData curData;

    public void Process()
    {
        curData = DataManager.I.currData;
        var allPM = DataManager.I.currData.GetPokemons();
        if (IsAllDeath(allPM))
        {
            // 如果全部战斗精灵死亡
            return;
        }

        for (int i = 0; i < allPM.Count; i++)
        {
            PokemonData pd = allPM[i];
            if (curData.autoHPCount2 > 0)
            {
                StartCoroutine(UpHP(pd));
            }

            if (curData.autoPPCount2 > 0)
            {
                StartCoroutine(UpPP(pd));
            }

            if (curData.autoBUFFCount2 > 0)
            {
                StartCoroutine(UpBuff(pd));
            }
        }
    }

    /// <summary>
    /// Returns true for an empty list as well, so Process does nothing when there are no Pokémon.
    /// </summary>
    bool IsAllDeath(List<PokemonData> allPM)
    {
        var isAllDeath = true;
        foreach (PokemonData pm in allPM)
        {
            if (pm.hp > 0)
            {
                return false;
            }
        }
        return isAllDeath;
    }

    private IEnumerator UpBuff(PokemonData pd)
    {
        // Only Pokémon with an abnormal state are cured, and each cure costs one charge.
        if (pd.abnormal != AbnormalState.None)
        {
            pd.abnormal = AbnormalState.None;
            curData.autoBUFFCount2--;
        }

        yield return 1;
    }

    private IEnumerator UpHP(PokemonData pd)
    {
        // Missing HP is computed first; fainted Pokémon (hp 0) are skipped. For example, max 100
        // with hp 40 means 60 missing: a pool of 100 fully heals and leaves 40, while a pool of 30
        // raises hp to 70 and leaves 0.
        int notUpHp = (int)(pd.GetMaxHealth() - pd.hp);

        if (curData.autoHPCount2 >= notUpHp && pd.hp != 0)
        {
            pd.ResetHealth();
            curData.autoHPCount2 -= notUpHp;
        }
        else if (pd.hp != 0)
        {
            pd.hp += curData.autoHPCount2;
            curData.autoHPCount2 = 0;
        }

        yield return 1;
    }

    private IEnumerator UpPP(PokemonData pd)
    {
        // Refills skills in equip order. When the pool cannot cover a skill's missing PP, the
        // skill gets the remainder and the loop stops. For example, 5 missing with 3 in the pool
        // adds 3 and empties the pool.
        for (int j = 0; j < pd.skillEquiped.Count; j++)
        {
            SkillData sd = pd.skillEquiped[j];

            int notUpPP = (int)(sd.MaxTimes() - sd.Times());

            if (curData.autoPPCount2 >= notUpPP && pd.hp != 0)
            {
                sd.ChangTimes(notUpPP);
                curData.autoPPCount2 -= notUpPP;
            }
            else if (pd.hp != 0)
            {
                sd.ChangTimes((int)curData.autoPPCount2);
                curData.autoPPCount2 = 0;
                break;
            }
        }

        yield return 1;
    }
}

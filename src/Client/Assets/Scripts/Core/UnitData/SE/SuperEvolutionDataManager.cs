/*
 * Indexes the super evolution asset rows and answers lookups about them. Init loads both assets
 * from Resources and builds a dictionary keyed by origin ID, a list of open origin IDs and a list
 * of all result IDs. The lookup methods read those collections, so Init must run first.
 * GetSuperEvelutionPkm builds a result creature that carries the skills of a freshly rolled origin
 * creature, GetComposeData scans the recipe rows, and the static GetSuperEvolvablePkms filters the
 * current save's creatures.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SuperEvolutionDataManager : MonoSingleton<SuperEvolutionDataManager>
{
    private SuperEvolutionDataMGR dataMgr;
    private SuperEvolutionComposeData composeData;
    /// <summary>
    /// Keyed by pmOrginID; Dictionary.Add throws on a second row with the same origin ID, so each
    /// origin may appear only once.
    /// </summary>
    private Dictionary<int, SuperEvolution> dataDic = new Dictionary<int, SuperEvolution>();
    /// <summary>
    /// Result IDs of every row, whether open or not.
    /// </summary>
    private List<int> afterIds = new List<int>();
    /// <summary>
    /// Origin IDs only of rows whose isOpen is exactly 1.
    /// </summary>
    private List<int> beforeIds = new List<int>();
    public void Init()
    {
        // Each asset is loaded from Resources only if its field is still unset.
        if(dataMgr == null)
        {
            dataMgr = Resources.Load<SuperEvolutionDataMGR>("SuperEvolutionDataMGR");
        }
        if(composeData == null)
        {
            composeData = Resources.Load<SuperEvolutionComposeData>("SuperEvolutionComposeData");
        }
        List<SuperEvolution> temp = dataMgr.GetData();
        // A null row list leaves all three collections empty, so later lookups return null or
        // false.
        if(temp != null)
        {
            for(int i = 0,max = temp.Count; i < max; i++)
            {
                SuperEvolution se = temp[i];
                dataDic.Add(se.pmOrginID, se);
                if(se.isOpen == 1)
                {
                    beforeIds.Add(se.pmOrginID);
                }
                afterIds.Add(se.pmAfterID);
            }
        }
    }

    public SuperEvolution GetSuperEvolution(int pkmId)
    {
        // An unknown ID returns null rather than throwing.
        if(dataDic.ContainsKey(pkmId))
        {
            return dataDic[pkmId];
        }
        return null;
    }

    public bool IsSuperEvolved(int pkmId)
    {
        return afterIds.Contains(pkmId);
    }
    public bool CanSuperEvolved(int pkmId)
    {
        return beforeIds.Contains(pkmId);
    }

    public PokemonData GetSuperEvelutionPkm(int pkmId,int lv)
    {
        // Linear scan for the row whose result ID matches. Only the first match is used; if either
        // creature entry is missing, break ends the search and null is returned.
        foreach(var item in dataDic)
        {
            SuperEvolution data = item.Value;
            if(data.pmAfterID == pkmId)
            {
                PokemonDataInDB after = PokemonMgr.Instance.GetPokemonDataInDB(pkmId);
                PokemonDataInDB before = PokemonMgr.Instance.GetPokemonDataInDB(data.pmOrginID);
                if(after != null && before != null)
                {
                    // Both creatures are rolled at the same level and pkm1 only supplies skills.
                    // Equipped skills are tried first, then learned ones, each by hashId through
                    // TryLearnSkill.
                    PokemonData pkm1 = before.RandomPokemon(lv);
                    PokemonData pkm2 = after.RandomPokemon(lv);
                    for(int i = 0,max = pkm1.skillEquiped.Count; i < max; i++)
                    {
                        pkm2.TryLearnSkill(pkm1.skillEquiped[i].hashId);
                    }
                    for(int j = 0,max = pkm1.skillLearned.Count; j < max; j++)
                    {
                        pkm2.TryLearnSkill(pkm1.skillLearned[j].hashId);
                    }
                    return pkm2;
                }
                break;
            }
        }
        return null;
    }
    
    public SECompose GetComposeData(int itemID)
    {
        List<SECompose> temp = composeData.GetData();
        // Returns the first recipe whose composeItemID matches; no match logs a message and
        // returns null.
        for(int i = 0; i < temp.Count; i++)
        {
            SECompose se = temp[i];
            if (se.composeItemID == itemID)
            {
                return se;
            }
        }
        Debug.Log("找不到对应的进化道具");
        return null;
    }

    public static List<PokemonData> GetSuperEvolvablePkms()
    {
        List<PokemonData> temp = new List<PokemonData>();
        temp.AddRange(DataManager.I.currData.GetPokemons());
        SuperEvolutionDataManager se = MonoSingleton<SuperEvolutionDataManager>.Instance;
        // Walks backwards so RemoveAt does not shift entries not yet checked; the lookup uses the
        // creature's hashId against the origin-ID keys.
        for (int i = temp.Count - 1; i >= 0; i--)
        {
            var pd = temp[i];
            var sedata = se.GetSuperEvolution(pd.hashId);
            // A creature is kept only if all of these hold: a row exists, its level is at least
            // evoLevel, isOpen is not 0, feeding is allowed and its feed level is at max. For
            // example, level 39 against evoLevel 40 is dropped.
            if (sedata == null || pd.lv < sedata.evoLevel || sedata.isOpen == 0 || !MonoSingleton<PokemonFeedMgr>.Instance.CanFeed(pd.hashId) || !pd.IsMaxFeedLevel())
            {
                temp.RemoveAt(i);
            }
        }
        return temp;
    }


}

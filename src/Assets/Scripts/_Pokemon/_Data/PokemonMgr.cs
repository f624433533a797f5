/*
 * Serves as a lazily loaded ScriptableObject singleton holding the pokemon tables edited in its
 * serialized asset. Every lookup is a linear scan returning the first entry whose id matches, so
 * list order decides which duplicate wins. Area queries find the PokemonAreaSettings whose areaId
 * equals the GameAreaType cast to int and delegate to it, falling back to -1, 0, false or null
 * when no area matches. Evolution-chain queries collect database entries by evolveGroupId and sort
 * them with Comparisons.EvolveSortPkmDB.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 精灵环境数据
/// </summary>
public class PokemonMgr : ScriptableObject
{
    /// <summary>
    /// The lists are filled in the asset and only read here; pokemonTempers is indexed by position
    /// rather than by id.
    /// </summary>
    [SerializeField]
    private List<PokemonDataInDB> database = new List<PokemonDataInDB>();
    [SerializeField]
    private List<ExpSettings> expSettings = new List<ExpSettings>();
    [SerializeField]
    private List<PokemonTemper> pokemonTempers = new List<PokemonTemper>();
    [SerializeField]
    private List<PokemonAISettings> pokemonAISettings = new List<PokemonAISettings>();
    [SerializeField]
    private List<PokemonAreaSettings> pokemonAreaSettings = new List<PokemonAreaSettings>();
    [SerializeField]
    private List<FishingSettings> fishingSettings = new List<FishingSettings>();
    [SerializeField]
    private List<PokemonChoasBattleSelf> pokemonchoasbattleself = new List<PokemonChoasBattleSelf>();


    private static PokemonMgr _instance;

    /// <summary>
    /// Loads the Resources asset named PokemonMgr on first access and caches it; a null load is
    /// retried on the next access.
    /// </summary>
    public static PokemonMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<PokemonMgr>("PokemonMgr");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns a name only when the pokemon is in the database and SuperEvolutionDataManager
    /// reports it super-evolved: UltraRare gets the shenshou variant, any other rarity the putong
    /// one, otherwise an empty string.
    /// </summary>
    public string GetUFxName(int pkmId)// 改为贴图的名称
    {
        PokemonDataInDB data = GetPokemonDataInDB(pkmId);

        if (data != null)
        {
            if (SuperEvolutionDataManager.Instance.IsSuperEvolved(pkmId))
            {
                switch (data.rare)
                {
                    case PkmRare.UltraRare:
                        return "ufx_shenshou";
                    default:
                        return "ufx_putong";
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Same rules as GetUFxName, choosing between the bfx names.
    /// </summary>
    public string GetBFxName(int pkmId)// 改为贴图的名称
    {
        PokemonDataInDB data = GetPokemonDataInDB(pkmId);

        if (data != null)
        {
            if (SuperEvolutionDataManager.Instance.IsSuperEvolved(pkmId))
            {
                switch (data.rare)
                {
                    case PkmRare.UltraRare:
                        return "bfx_shenshou";
                    default:
                        return "bfx_putong";
                }
            }
        }
        return string.Empty;
    }


    /// <summary> 返回精灵数量 </summary>
    public int GetPokemonSize()
    {
        return database.Count;
    }

    /// <summary>
    /// Delegates to the first fishing setting for the area with the pole type; -1 means none is
    /// configured.
    /// </summary>
    public int GetFishingAIInArea(GameAreaType area,FishingPole.Enums poleType)
    {
        for (int i = 0, size = fishingSettings.Count; i < size; i++)
        {
            FishingSettings setting = fishingSettings[i];
            if (setting.areaId == (int)area)
            {
                return setting.GetAIId(poleType);
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the area's shared abnormalStateList, or null when any immunity resolves to None or
    /// the area is missing.
    /// </summary>
    public List<AbnormalState> SetImmuneState(GameAreaType area)
    {
        for (int i = 0, size = pokemonAreaSettings.Count; i < size; i++)
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == (int)area)
            {
                return setting.SetImmune();
            }
        }
        return null;
    }
    /// <summary>
    /// A missing area returns 0, which cannot be told apart from zero odds.
    /// </summary>
    public float GetOddsInArea(GameAreaType area)
    {
        for (int i = 0, size = pokemonAreaSettings.Count; i < size; i++)
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == (int)area)
            {
                return setting.GetOddsInArea();
            }
        }
        return 0;
    }

    /// <summary>
    /// isRare switches from the area's ordinary odds to the weight stored for its reserved tail.
    /// </summary>
    public float GetOddsInArea(GameAreaType area,bool isRare)
    {
        for (int i = 0, size = pokemonAreaSettings.Count; i < size; i++)
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == (int)area)
            {
                if(isRare)
                    return setting.GetRareElvesAppearProbability();
                else
                    return setting.GetOddsInArea();
            }
        }
        return 0;
    }

    public int GetPokemonAIInArea(GameAreaType area, int areaType = -100)
    {
        for (int i = 0, size = pokemonAreaSettings.Count; i < size; i++)
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == (int)area)
            {
                return setting.GetPokemonAIId(areaType);
            }
        }
        return -1;
    }
    /// <summary>
    /// With isRare set, areaType is checked only against the area's last entry instead of filtering
    /// the candidates.
    /// </summary>
    public int GetPokemonAIInArea(GameAreaType area,bool isRare = false ,int areaType = -100)
    {
        for (int i = 0, size = pokemonAreaSettings.Count; i < size; i++)
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == (int)area)
            {
                if(!isRare)
                    return setting.GetPokemonAIId(areaType);
                else
                    return setting.GetRareElvPkmId(areaType);
            }
        }
        return -1;
    }

    /// <summary>
    /// An unknown area gives a runaway rate of 0.
    /// </summary>
    public float ElvesRunWayRate(GameAreaType gArea, int truns)
    {
        for (int i  = 0, size = pokemonAreaSettings.Count; i < size;i++)
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == (int)gArea)
            {
                return setting.ElvesRunWayRate(truns);
            }
        }
        return 0;
    }

    /// <summary>
    /// True only when the area exists and its first dateOfEmergence value, 0 for an empty list,
    /// equals week.
    /// </summary>
    public bool IsCurrentWeek(GameAreaType areaType,int week)
    {
        for (int i = 0, size = pokemonAreaSettings.Count; i < size; i++ )
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == (int)areaType)
            {
                return setting.GetAssetsWeek() == week ? true : false;  
            }
        }
        return false;
    }

    /// <summary>
    /// Static shortcut through Instance; false for unknown ids and any rarity other than UltraRare.
    /// </summary>
    public static bool IsGod(int hashID)
    {
        PokemonDataInDB data = Instance.GetPokemonDataInDB(hashID);
        return data != null && data.rare == PkmRare.UltraRare;
    }

    /// <summary> 获得此地图中最高的AI pkm等级 </summary>
    public int GetMaxLvInArea(int areaId)
    {
        // Unlike the other area queries this takes a raw area id; a missing area logs a warning
        // and returns 100 as the level.
        for (int i = 0, size = pokemonAreaSettings.Count; i < size; i++)
        {
            PokemonAreaSettings setting = pokemonAreaSettings[i];
            if (setting.areaId == areaId)
            {
                return setting.GetMaxLvInArea();
            }
        }
        Debug.LogWarning("[Error] 查找不到这个区域的精灵分布设置");
        return 100;
    }
    /// <summary>
    /// Null when no AI setting has this hashId; the area's own GetMaxLvInArea skips such ids.
    /// </summary>
    public PokemonAISettings GetPokemonAISettings(int aiId)
    {
        for (int i = 0, size = pokemonAISettings.Count; i < size; i++)
        {
            PokemonAISettings setting = pokemonAISettings[i];
            if (setting.hashId == aiId)
            {
                return setting;
            }
        }
        return null;
    }

    public PokemonChoasBattleSelf GetPokemonChoasBattleSelfSettings(int aiId)
    {
        for (int i = 0, size = pokemonchoasbattleself.Count; i < size; i++)
        {
            PokemonChoasBattleSelf setting = pokemonchoasbattleself[i];
            if (setting.hashId == aiId)
            {
                return setting;
            }
        }
        return null;
    }

    public PokemonTemper GetTemper(int temper)
    {
        // Out-of-range tempers are clamped: with 25 tempers, -3 reads entry 0 and 40 reads entry
        // 24.
        return pokemonTempers[Mathf.Clamp(temper, 0, pokemonTempers.Count - 1)];
    }
    /// <summary>
    /// Uses the same clamp as GetTemper; GetTemperDesc below does likewise.
    /// </summary>
    public string GetTemperName(int temper)
    {
        return pokemonTempers[Mathf.Clamp(temper, 0, pokemonTempers.Count - 1)].GetName();
    }
    public string GetTemperDesc(int temper)
    {
        return pokemonTempers[Mathf.Clamp(temper, 0, pokemonTempers.Count - 1)].GetDesc();
    }
    public string[] GetPkmImages(params int[] pkmIds)
    {
        // Returns one slot per requested id in request order; ids missing from the database leave
        // their slot null, and a repeated id fills each of its slots.
        int aLength = pkmIds.Length;
        int bLength = database.Count;

        string[] images = new string[aLength];

        for (int i = 0; i < aLength; i++)
        {
            int pkmId = pkmIds[i];
            for (int j = 0; j < bLength; j++)
            {
                PokemonDataInDB dataInDB = database[j];
                if (dataInDB.hashId == pkmId)
                {
                    images[i] = dataInDB.image;
                    break;
                }
            }
        }
        return images;
    }
    public string GetPkmName(int pkmId)
    {
        // Unknown ids give an empty string rather than null, as in GetPkmHeadImage below.
        PokemonDataInDB dataInDB = GetPokemonDataInDB(pkmId);
        if (dataInDB == null)
        {
            return string.Empty;
        }
        return dataInDB.GetName();
    }
    public string GetPkmHeadImage(int pkmId)
    {
        PokemonDataInDB dataInDB = GetPokemonDataInDB(pkmId);
        if (dataInDB == null)
        {
            return string.Empty;
        }
        return dataInDB.image;
    }
    /// <summary> 数据库中的精灵 </summary>
    public PokemonDataInDB GetPokemonDataInDB(int id)
    {
        // Null when no entry has this hashId; most lookups in this class build on it.
        for (int i = 0, size = database.Count; i < size; i++)
        {
            PokemonDataInDB data = database[i];
            if (data.hashId == id)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary> 获得同一个进化链的精灵数据</summary>
    public EvolveGroup GetEvolveGroup(int groupId)
    {
        // Copies the hashIds of the sorted chain members into a new group; an unknown group id
        // gives a group with no members.
        EvolveGroup result = new EvolveGroup();
        result.groupId = groupId;
        List<PokemonDataInDB> listPkmInDb = GetPokemonDataInDBsByGroupId(groupId);
        for (int i = 0, size = listPkmInDb.Count; i < size; i++)
        {
            result.data.Add(listPkmInDb[i].hashId);
        }
        return result;
    }

    public List<PokemonDataInDB> GetPokemonDataInDBsByGroupId(int groupId)
    {
        List<PokemonDataInDB> result = new List<PokemonDataInDB>();
        for (int i = 0, size = database.Count; i < size; i++)
        {
            PokemonDataInDB dataInDB = database[i];
            // The Contains check skips an entry object listed twice, and sorting is skipped for
            // zero or one member.
            if (dataInDB.evolveGroupId == groupId && !result.Contains(dataInDB))
            {
                result.Add(dataInDB);
            }
        }
        if (result.Count > 1)
        {
            result.Sort(Comparisons.EvolveSortPkmDB);
        }
        return result;
    }

    /// <summary> 返回进化到最后的精灵数据 </summary>
    public PokemonDataInDB GetLastPokemonDataInDBByGroupId(int groupId)
    {
        // Returns the last entry in the sort order, or null for an empty group; a single member
        // comes back the same way.
        List<PokemonDataInDB> dataList = GetPokemonDataInDBsByGroupId(groupId);
        int resultLen = dataList.Count;

        if (resultLen == 1)
        {
            return dataList[0];
        }
        else if (resultLen > 1)
        {
            return dataList[resultLen - 1];
        }
        return null;
    }

    /// <summary> 返回含有此属性的精灵(借用属性不算) </summary>
    public List<PokemonDataInDB> GetPokemonDataInDBs(int attribute)
    {
        List<PokemonDataInDB> result = new List<PokemonDataInDB>();

        // Attribute 0 returns a copy of the whole database; otherwise an entry qualifies when
        // either battle attribute equals the value.
        if (attribute == 0)
        {
            result.AddRange(database);
        }
        else
        {
            for (int i = 0, size = database.Count; i < size; i++)
            {
                PokemonDataInDB data = database[i];
                if (data.battleAttribute == attribute
                    || data.battleAttribute2 == attribute)
                {
                    result.Add(data);
                }
            }
        }
        return result;
    }
    /// <summary> 升级时需要的经验,<paramref name="fromLv"/>源等级,<paramref name="toLv"/>目前等级 </summary>
    public int GetExp(ExpRare expRare, int fromLv, int toLv)
    {
        // Delegates to the first ExpSettings with this expRare; 0 experience when none is
        // configured.
        for (int i = 0, size = expSettings.Count; i < size; i++)
        {
            ExpSettings setting = expSettings[i];
            if (setting.expRare == expRare)
            {
                return setting.GetExp(fromLv, toLv);
            }
        }
        return 0;
    }
}

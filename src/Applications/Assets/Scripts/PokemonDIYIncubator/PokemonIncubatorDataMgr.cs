using System.Collections.Generic;
using System.Runtime;
using System.Xml.Serialization;
using LitJson;
using UnityEngine;

public class PokemonIncubatorDataMgr : ScriptableObject
{
    private static PokemonIncubatorDataMgr _instance = null;
    public static PokemonIncubatorDataMgr Instance
    {
        get
        {
#if UNITY_EDITOR
            if (_instance == null) _instance = Resources.Load<PokemonIncubatorDataMgr>("PokemonIncubatorDataMgr");
#else
            if (_instance == null) _instance = Resources.Load<PokemonIncubatorDataMgr>("PokemonIncubatorDataMgr");
#endif
            return _instance;
        }
    }

    public List<PokemonIncubatorData> database;

    public PokemonIncubatorData GetAwardData(int awardID)
    {
        PokemonIncubatorData data = null;
        for (int i = 0; i < database.Count; i++)
        {
            if (database[i].hashId == awardID)
            {
                data = database[i];
            }
        }

        return data;
    }

    public List<PokemonIncubatorData> GetAwardDataMgr()
    {
        return database;
    }
}

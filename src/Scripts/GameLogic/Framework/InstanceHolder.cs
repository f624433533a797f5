/*
 * Boots the game's long-lived services: Awake initializes the data managers, then creates one
 * GameObject per manager, marks most with DontDestroyOnLoad so they survive scene loads, and calls
 * Init on most of them. It also hooks the map's area-change callback and a player-step listener
 * that gives feed experience every 100 steps; the listener is removed in OnDestroy. Two static
 * helpers compare a version string or number with the inspector-set excelVer through the singleton
 * Instance.
 */
using UnityEngine;

public class InstanceHolder : MonoSingleton<InstanceHolder>
{
    public int excelVer = 0;

    public static bool IsSameExcelVer(string ver)
    {
        // Null or empty counts as a match; otherwise it is a plain string compare, so with
        // excelVer 2, "2" matches but "02" does not.
        if (string.IsNullOrEmpty(ver)) return true;
        return ver == Instance.excelVer.ToString();
    }

    public static bool IsVersion2()
    {
        return Instance.excelVer == 2;
    }

    void AfterMoveOneStep(object sender, InfoEventArgs info)
    {
        // The counter lives in the current save data rather than on this object; subtracting 100
        // instead of resetting keeps any surplus, e.g. 101 becomes 1.
        DataManager.I.currData.stepCounter100 += 1;
        if (DataManager.I.currData.stepCounter100 >= 100)
        {
            DataManager.I.currData.stepCounter100 -= 100;
            // Whatever GetPokemon(0) returns at that moment gets CalFeedExp(20); a null result
            // skips the reward while the 100 steps are still consumed.
            PokemonData data = DataManager.I.currData.GetPokemon(0);
            if(data!=null)
                data.CalFeedExp(20);
        }
    }

    void OnDestroy()
    {
        EventManager.RemoveEventListener("MOE_PLAYER_STEP", AfterMoveOneStep);
    }

    void Awake()
    {
        // These run before any manager is created, so every Init below comes after both of them.
        DataManager.I.Init();
        BattleDataMgr.Instance.Init();
        // AddComponent runs the new component's Awake immediately, so each Init below follows that
        // component's own Awake, and the order of these blocks is the order of initialization.
        new GameObject("OpenIABEventManager").AddComponent<OpenIABEventManager>();
        new GameObject("OpenIABHandler").AddComponent<OpenIABHandler>();
        new GameObject("GameCenterHandler").AddComponent<GameCenterHandler>();//GameCenter相关
        PokemonChoasBattleMgr pokemonChoasBattle = new GameObject("PokemonChoasBattleMgr").AddComponent<PokemonChoasBattleMgr>();
        DontDestroyOnLoad(pokemonChoasBattle.gameObject);
        pokemonChoasBattle.Init();

        BattleBuffMgr battleBuff = new GameObject("BattleBuffMgr").AddComponent<BattleBuffMgr>();
        DontDestroyOnLoad(battleBuff.gameObject);
        battleBuff.Init();
        AreaItemManager areaMgr = new GameObject("AreaItemManager").AddComponent<AreaItemManager>();
        DontDestroyOnLoad(areaMgr.gameObject);
        areaMgr.Init();

        PokemonFeedMgr pokemonFeedMgr = new GameObject("PokemonFeedMgr").AddComponent<PokemonFeedMgr>();
        DontDestroyOnLoad(pokemonFeedMgr.gameObject);
        pokemonFeedMgr.Init();
        SuperEvolutionDataManager superEvolutionMgr = new GameObject("SuperEvolutionDataManager").AddComponent<SuperEvolutionDataManager>();
        DontDestroyOnLoad(superEvolutionMgr.gameObject);
        superEvolutionMgr.Init();
        BornPointMgr bornPointMgr = new GameObject("BornPointMgr").AddComponent<BornPointMgr>();
        DontDestroyOnLoad(bornPointMgr.gameObject);
        bornPointMgr.Init();
        AudioManager audioMgr = new GameObject("AudioManager").AddComponent<AudioManager>();
        DontDestroyOnLoad(audioMgr.gameObject);
        audioMgr.Init();
        MissionManager missionMgr = new GameObject("MissionManager").AddComponent<MissionManager>();
        DontDestroyOnLoad(missionMgr.gameObject);
        missionMgr.Init();
        ItemMgr itemMgr = new GameObject("ItemMgr").AddComponent<ItemMgr>();
        DontDestroyOnLoad(itemMgr.gameObject);
        itemMgr.Init();
        TimeSpaceMgr timeSpaceMgr = new GameObject("TimeSpaceMgr").AddComponent<TimeSpaceMgr>();
        DontDestroyOnLoad(timeSpaceMgr.gameObject);
        timeSpaceMgr.Init();
        TileMapTipsMgr tileMapTips = new GameObject("TileMapTipsMgr").AddComponent<TileMapTipsMgr>();
        DontDestroyOnLoad(tileMapTips.gameObject);
        tileMapTips.Init();
        MallManager mallManager = new GameObject("MallManager").AddComponent<MallManager>();
        DontDestroyOnLoad(mallManager.gameObject);
        mallManager.Init();
        LotteryManager lotteyMgr = new GameObject("LotteryManager").AddComponent<LotteryManager>();
        DontDestroyOnLoad(lotteyMgr.gameObject);
        lotteyMgr.Init();
        WindLevelInfo windLvMgr = new GameObject("WindLevelInfo").AddComponent<WindLevelInfo>();
        DontDestroyOnLoad(windLvMgr.gameObject);
        windLvMgr.Init();
        ActivityManager actMgr = new GameObject("ActivityManager").AddComponent<ActivityManager>();
        DontDestroyOnLoad(actMgr.gameObject);
        actMgr.Init();

		DoorPlateManager doorPlateMgr=new GameObject("DoorPlateManager").AddComponent<DoorPlateManager>();
        DontDestroyOnLoad(doorPlateMgr.gameObject);
        doorPlateMgr.Init();
        ST_ExchangeManager stExMgr = new GameObject("ST_ExchangeManager").AddComponent<ST_ExchangeManager>();
        DontDestroyOnLoad(stExMgr.gameObject);
        stExMgr.Init();
        ExchangeFightDataMgr exFightDataMgr = new GameObject("ExchangeFightDataMgr").AddComponent<ExchangeFightDataMgr>();
        DontDestroyOnLoad(exFightDataMgr.gameObject);
        exFightDataMgr.Init();
        FightClubDataMgr fightCulpDataMgr = new GameObject("FightClubScriptMgr").AddComponent<FightClubDataMgr>();
        DontDestroyOnLoad(fightCulpDataMgr.gameObject);
        fightCulpDataMgr.Init();
        PokemonChoasBattleMgr choasBattleMgr = new GameObject("PokemonChoasBattleMgr").AddComponent<PokemonChoasBattleMgr>();
        DontDestroyOnLoad(choasBattleMgr.gameObject);
        choasBattleMgr.Init();

        // FunctionOpen goes on this holder's own GameObject rather than a new one, so it lives and
        // dies with the holder.
        FunctionOpen funOpen = gameObject.AddComponent<FunctionOpen>();
        funOpen.Init();

        // These components are only created and kept across scenes; no Init is called on them
        // here.
        TextureMgr texMgr = new GameObject("TextureMgr").AddComponent<TextureMgr>();
        DontDestroyOnLoad(texMgr.gameObject);
        BattleMgr batleMgr = new GameObject("BattleMgr").AddComponent<BattleMgr>();
        DontDestroyOnLoad(batleMgr.gameObject);
        LBattleMgr lbatleMgr = new GameObject("LBattleMgr").AddComponent<LBattleMgr>();
        DontDestroyOnLoad(lbatleMgr.gameObject);

        AutoHPPPTool autoHPPPTool = new GameObject("AutoHPPPTool").AddComponent<AutoHPPPTool>();
        DontDestroyOnLoad(autoHPPPTool.gameObject);

        NamiCaveDailyBattle.Init();

		FruitLandMgr fruitLandMgr = new GameObject("FruitLandMgr").AddComponent<FruitLandMgr>();
        DontDestroyOnLoad(fruitLandMgr.gameObject);
        fruitLandMgr.Init();

        // GetComponentInParent searches this object and its ancestors, so the holder must sit
        // under a MapManager in the hierarchy or mapMgr is null.
        MapManager mapMgr = base.GetComponentInParent<MapManager>();
        mapMgr.SetAreaChangeCB(AreaEventMgr.OnChange);

        // Registered last; OnDestroy removes the same handler, so a destroyed holder stops
        // counting steps.
        EventManager.AddEventListener("MOE_PLAYER_STEP", AfterMoveOneStep);
    }
}

/*
 * Holds one player's whole save state as public serialisable fields, together with the rules that
 * act on it: bag items, party and storage, dex flags, fruit-land timers, NPC and map-item records,
 * and currency. Gold, diamonds and game-center tickets live as encrypted strings v1–v3 under the
 * key e, and their plain int twins are only used while LoadKey moves values to a new key.
 * BeforeSave moves runtime state (HideValue counters, held equipment, missions, achievements,
 * player position) into plain fields, and AfterSave moves it back. AfterLoad restores a loaded
 * save and re-keys the currency, while AfterCreate sets up a new one. Equipment is tracked as bag
 * entries that a PokemonData returns from GetEquipItemData, so most item queries use
 * TryGetEquipTarget to tell held entries from free ones.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Serialisable so that the public fields, including the encrypted currency strings and the plain
/// counters filled by BeforeSave, can be written and read back as one object.
/// </summary>
[Serializable]
public class GameData
{
	//maxPokemonSize record how many pokemon you will carry.
	private const int MAX_POKEMON_SIZE = 6;

    /// <summary>
    /// 存檔版本
    /// </summary>
    private const int VERSION_1_0_0 = 0;
    /// <summary>
    /// Ceiling for every currency: each Change* method clamps to [0, MAXNUMBER], so ChangeGold(5)
    /// at 9999998 stores 9999999.
    /// </summary>
    public const int MAXNUMBER = 9999999;//最多9999999
    /// <summary>
    /// AfterCreate stamps new saves with this value, and Upgrade returns early for any save whose
    /// version is already at or above it.
    /// </summary>
    private const int VERSION_MAX = 1;

    /// <summary>
    /// bug版本
    /// </summary>
    private const int BUG_VERSION_1_0_0 = 0;
    /// <summary>
    /// Same scheme as VERSION_MAX, but for bugVer: AfterCreate sets it and FixBugs skips saves that
    /// already reach it.
    /// </summary>
    private const int BUG_VERSION_MAX = 1;

    //充值狀態記錄(2.6.0更新使用)
    public bool recharged = false;

    //數據加密修改key
    public string e;

    public bool event_10128;
    public bool event_k10098;

    //存檔版本 V2.6.0 更新使用
    public int version;

    //bug修復版本
    public int bugVer;
    
    /// <summary>
    /// Shared reader for the encrypted currency strings: it decrypts with key e and parses an int.
    /// A decrypt exception, an empty result or a parse failure each give 0 with a warning, so a
    /// value that cannot be read shows as a zero balance and the next Change* call re-encrypts
    /// starting from zero.
    /// </summary>
    private int GetNumberBase(string _v)
    {
        string decryptV = string.Empty;
        int num = 0;
        try
        {
            decryptV = DESUtils.Decrypt(_v, e);
        }
        catch(Exception ex)
        {
            decryptV = string.Empty;
            Debug.LogWarning(ex.Message);
        }
        if (!string.IsNullOrEmpty(decryptV))
        {
            try
            {
                num = Convert.ToInt32(decryptV);
            }
            catch(Exception ex)
            {
                num = 0;
                Debug.LogWarning(ex.Message);
            }
        }
        return num;
    }

    /// <summary>
    /// Gold is read through v1 each time and is never cached in a plain field.
    /// </summary>
    public int GetGold()
    {
        return GetNumberBase(v1);
    }
    /// <summary>
    /// Read, add, clamp, re-encrypt: with 100 gold and amount -250 the sum -150 is clamped to 0,
    /// and "0" is encrypted back into v1 under the current key.
    /// </summary>
    public void ChangeGold(int amount)
    {
        int currGold = GetGold();
        currGold = Mathf.Clamp(currGold + amount, 0, MAXNUMBER);
        v1 = DESUtils.Encrypt(currGold.ToString(), e);
    }

    /// <summary>
    /// Diamond balance, read through v2 the same way as gold.
    /// </summary>
    public int GetDiamond()
    {
        return GetNumberBase(v2);
    }
    /// <summary>
    /// Same read, clamp and re-encrypt cycle as ChangeGold, applied to v2.
    /// </summary>
    public void ChangeDiamond(int amount)
    {
        int currDiamond = GetDiamond();
        currDiamond = Mathf.Clamp(currDiamond + amount, 0, MAXNUMBER);
        v2 = DESUtils.Encrypt(currDiamond.ToString(), e);
    }

    //遊戲幣
    public int diamond = 0;
    //餅幹(金幣)
    public int gold = 0;
    /// <summary>
    /// Encrypted gold (v1) and diamond (v2) strings. A non-empty v2 is what tells LoadKey that an
    /// old save without a key still has currency to move under the new key.
    /// </summary>
    public string
        v1,
        v2;


    /// <summary>
    /// Game-center tickets, read through v3.
    /// </summary>
    public int GetGameCenterTicket()
    {
        return GetNumberBase(v3);
    }
    /// <summary>
    /// Same clamp-to-[0, MAXNUMBER] cycle as ChangeGold, applied to v3.
    /// </summary>
    public void ChangeGCTicket(int amount)
    {
        int currGS = GetGameCenterTicket();
        currGS = Mathf.Clamp(currGS + amount, 0, MAXNUMBER);
        v3 = DESUtils.Encrypt(currGS.ToString(), e);
    }

    //遊戲中心票票
    public int gamecenterTicket = 0;
    /// <summary>
    /// Encrypted ticket string, migrated together with v1 and v2 by CheckKey and ResetKey.
    /// </summary>
    public string v3;

    //時空挑戰剩餘
    public int timeSpaceInCount = 0;
    //道場挑戰剩餘
    public int FightClubCount = 0;


    //遊戲中心票票CD
    public string timeSpaceCDTime = "1";
    //道場挑戰剩餘時間
    public string FightClubTime = "0";

    //hp藥品次數
    public int autoHPCount = 0;
    //pp藥品次數
    public int autoPPCount = 0;
    //Buff藥品次數
    public int autoBUFFCount = 0;

    /// <summary>
    /// Runtime copies of the three auto-item counters. LoadAutoReset moves the plain ints into
    /// these and zeroes the ints, and SaveAutoReset copies them back just before saving.
    /// </summary>
    public HideValue autoHPCount2 = 0;
    public HideValue autoPPCount2 = 0;
    public HideValue autoBUFFCount2 = 0;

    public string fileName = null;

    public string nami_cd;
    /// <summary>
    /// fruitLand_cd is the timestamp of the last fruit-land update and fruitLand_auto is the
    /// deadline for automatic management. Both are parsed with DateTimeHelper.GetWorldDate and
    /// rewritten at the end of UpdateFruitLands.
    /// </summary>
    public string fruitLand_cd;
    public string fruitLand_auto;
    public int stepCounter100;

    public bool IsFirstPlayTutorial_Learner;
    public bool AnimalLockPaid;

    #region 成就系統 主要存檔對象爲achiPoint和achilist
    public int achiPoint = 0;
    /// <summary>
    /// Handed to AchievementTool by LoadAchievement as the same list object, and taken back from it
    /// by SaveAchievement.
    /// </summary>
    public List<AchievementTool.AchiData> achiDataList = new List<AchievementTool.AchiData>();
    public AchievementTool.AchiToolData toolData;
    public List<bool> achiBoxStateList = new List<bool>();
    #endregion

    public int exp = 0;
    /// <summary>
    /// Live experience value. The plain exp field holds it only between SaveExp and the next
    /// LoadExp.
    /// </summary>
    public HideValue exp2 = 0;

    /// <summary>
    /// Written by SaveDate at every save as local time in yyyy/MM/dd HH:mm:ss form.
    /// </summary>
    public string date;

    /// <summary>
    /// mapType and areaType are captured from TransferManager by SaveOtherData, but only while a
    /// PlayerControl exists.
    /// </summary>
    public MapAreaType mapType;
    public GameAreaType areaType;

    //Player Data
    public int x = 0;
    public int y = 0;
    public RoleDir direction = RoleDir.down;

    //characterType loads from GameProcess(a widget) 通过脚本（单例制度）
    public PlayerType mType = PlayerType.Undefined;

    public PlayState playState;

    public bool isInRun = false;
    public bool isInWater = false;
    /// <summary>
    /// 标记角色所在的世界, 0:表世界, 正数:里世界, 负数:暂时保留
    /// </summary>
    public int inLayer = 9;

    /// <summary>
    /// SaveOtherData updates its position only when both the live henchman and this record exist.
    /// </summary>
    public HenchmanLoadData henchmanData;

    /// <summary>
    /// Exchanged with MissionManager through out parameters on save and SetData on load; -1 until a
    /// story mission is set.
    /// </summary>
    public int targetStoryMissionId = -1;
    /// <summary>
    /// Set to true by UnlockResetBtnInPokemonMenu once the diamond balance is at least 100. The
    /// unlock itself does not change the balance.
    /// </summary>
    public bool allowResetAllHpAndPP;
    public bool allowOpenStoreInBag;

    public string playerName;
    public string rivalName;
    public FastTravelPoint quickRetuenPos;

    //捕获的神奇宝贝
    public List<PokemonData> pokemons = new List<PokemonData>();
    //收集的物品
    public List<ItemData> items = new List<ItemData>();
    //风城的爬塔楼层
    public int currentFloor_windCity = -1;
    //平板电脑的存储仓库
    public List<PokemonData> store = new List<PokemonData>();
    //任务队列
    public List<MissionData> missions = new List<MissionData>();
    //神奇宝贝图鉴
    public List<PokemonOpen> pokemonMap = new List<PokemonOpen>();

    //地图NPC
    public List<NPCLoadData> allNpcLoadData = new List<NPCLoadData>();
    //任务NPC(在地图中消失)
    public List<NPCLoadData> taskNpcLoadData = new List<NPCLoadData>();
    //地图物品(只有已收集的才会被记录消失)
    public List<ItemLoadData> itemLoadData = new List<ItemLoadData>();
    //地图NPC活动范围
    public List<NPCSavData> npcAreaPoints = new List<NPCSavData>();

    public List<MapActNode> mapActAreas = new List<MapActNode>();

    //是否通过了风城
    public bool isPassWindCity;
    //是否通过了水道迷宫
    public bool Compensation;
    //道场
    public FCLvdata FightClub;
    //是否通过了火城
    public bool isPassFireCity;

    //是否挑战了火系神兽
    public bool isChallangeFireCelestialMonster;

    //是否挑战了水系神兽
    public bool isChallangeWaterCelestialMonster;

    //是否挑战了草系神兽
    public bool isChallangeWoodCelestialMonster;

    //是否挑战了风系神兽
    public bool isChallangeWindCelestialMonster;

    //挑战神兽次数
    public int challangeCelestialMonsterCount;

    //是否挑战了钢系神兽
    public bool isChallangeMachineCelestialMonster;

    //是否挑战了电系神兽
    public bool isChallangeThunderCelestialMonster;

    //是否挑战了土系神兽
    public bool isChallangeSoilCelestialMonster;

    //是否挑战了格斗系神兽
    public bool isChallangeWrestleCelestialMonster;

    public int woodInspire;
    public int waterInspire;
    public int windInspire;

    public int fireInspire;

    public int machineInspire;

    public int thunderInspire;

    public int soilInspire;

    public int WrestleInspire;

    public int timeSpaceInspire;

    public bool canChallangeThunderCelestialMonster;

    //挑战成功次数
    public int challangeWaterCelestialMonsterCount = 1;
    public int successChallangeWaterCelestialMonsterCount = 1;

    public int PokemonChoasBattleVictoried;

    public string logBeginPlayGameTime;
    public int playHourCount;
    public int playMinuteCount;
    /// <summary>
    /// Start of the current play session. GetStrPlayTime sets it, and GetEndPlayTime measures
    /// elapsed minutes from it.
    /// </summary>
    private DateTime logTime = new DateTime();

    //世界光束
    public List<LMaskActNode> lmaskActNodes;

    public List<BrainGameData> brainGameData = new List<BrainGameData>();

    public bool isPassRemoveGame;


    /// <summary>
    /// Replaced at save time with MapManager's current restriction object.
    /// </summary>
    public AreaRestrict areaRestrict = new AreaRestrict();
    /// <summary>
    /// Rebuilt at every save from whichever of Yatk, Ydef and Yexp are not None.
    /// </summary>
    public List<RankTypeCount> listRTC = new List<RankTypeCount>();
    /// <summary>
    /// Set by ItemModifyRanksFunction to the small or big variant that matches the boost last
    /// applied.
    /// </summary>
    public RankTypeCount
        Yatk = RankTypeCount.None,
        Ydef = RankTypeCount.None,
        Yexp = RankTypeCount.None;

    //拿道具作用時會加一
    public int noEncountCount = 0;


    /// <summary>
    /// Counts and boost amounts stored as given by ItemModifyRanksFunction; nothing in this class
    /// decrements them.
    /// </summary>
    public int atkItemCount = 0;
    public int atksatkUp = 0;

    public int defItemCount = 0;
    public int defsdefUp = 0;

    public int expCount = 0;
    public float expUp = 0;

    /// <summary>
    /// Created with maxLayer 1 and reviveTimes 3 by CheckTimeSpaceData when missing, on both create
    /// and load.
    /// </summary>
    public TSLayerData tsLayerData;
    public int currentWeek;

    /// <summary>
    /// 可以移動背包的引導
    /// </summary>
    public bool isCanClickTiaoheJiqi;
    public bool isCanClickTiaoheBtn;

    //关卡
    public int guanqia;

    //副本
    public int CopyBossIndex = 0;

    public bool SelfWin = false;
    public bool isEnterInBtn = false;
    public int timeAtuoRuchang;
    public bool isTheFirstUseRuchang = true;
    public bool isUsePkmRentToFighting;
    public bool isSystemPkmRent = false;

    /// <summary>
    /// Snapshot of held equipment made by SaveEquipments. LoadEquipments replaces it with an empty
    /// list, so it only holds entries inside the saved data.
    /// </summary>
    public List<EquipHolder> eHolders = new List<EquipHolder>();

    //抽奖
    public bool isTheFirstLottery = true;
    public bool CoinLotteryForFree = true;
    public bool DiamondLotteryForFree = true;

    //种果
    public List<FruitLandData> landDatas = new List<FruitLandData>();
    /// <summary>
    /// Harvested items waiting to be collected. AddAutoPickItem merges entries by id, and
    /// AutoPickUpFruits empties the list into the bag.
    /// </summary>
    public List<ItemData> autoPicks = new List<ItemData>();

    //是否是第一次对某一只怪物战斗
    public List<int> isTheFirstToBattleWithMonsterList = new List<int>();

    //步数与物品领取限值
    public List<int> ItemhashId = new List<int>();
    public List<int> GiftID = new List<int>();
    public string CurrdataTime = string.Empty;
    public string CurrdataClick = string.Empty;
    public bool GiftReset = true;

    //是否是第一次进入调合装置
    public bool isTheFirstToInTiaohe = true;

    //贴纸
    public string pokemonRentIcon = string.Empty;
    public bool isFirstSetPokemonRentIcon = true;

    //记录副本内一次挑战中是否胜利
    public List<int> isPassToBattleInBossCopyList = new List<int>();

    //如意钩的使用
    public int ruchangCount = 10;
    public int pkmRentIndex;
    public PokemonData pkmRent;
    /// <summary>
    /// Page to star number. SetStarLevel keeps the lowest number seen for each page.
    /// </summary>
    public Dictionary<int, int> starLevel = new Dictionary<int, int>();    //副本星级
    public bool isTheFirstEnterFuben = true;  //是否是第一次进入副本
    /// <summary>
    /// Stores each unlocked index minus one, kept in ascending order by SetKaiqiList.
    /// </summary>
    public List<int> kaiqiSuoyinList = new List<int>();   //解锁的副本关卡list
    public Dictionary<int, int> changePkmIndex = new Dictionary<int, int>();
    /// <summary>
    /// Snapshot of the party taken by ResetPokemonBag(false) and restored by ResetPokemonBag(true).
    /// </summary>
    public List<PokemonData> pokemonRentList = new List<PokemonData>();
    public bool isTheFirstSetPkmRent = true;
	
	public bool isOpenQuickEnter;

    //祭坛
    public int celeBattleRuchangCount = 20;
    public int celeBattleIndex;
    public int celeBattleTimeToAutoRuchangCount;
    /// <summary>
    /// Only the presence of a key counts; the stored value is always true.
    /// </summary>
    public Dictionary<int, bool> isCeleBattleWin = new Dictionary<int, bool>();
    public Dictionary<int,bool> isCeleBattleFirstWin = new Dictionary<int, bool>();

    public bool isResetCeleBattle;
    public int celeBattleDay;
    public bool isUseCeleStone = true;

	/// <summary>
	/// Does nothing: a new save needs AfterCreate and a deserialised one needs AfterLoad before the
	/// currency and HideValue fields are usable.
	/// </summary>
	public GameData()
	{
	}

    /// <summary>
    /// Merges into the first pending entry with the same id, or appends a new entry.
    /// AddAutoPickItem(7, 2) followed by AddAutoPickItem(7, 3) leaves one entry for 7 with amount
    /// 5.
    /// </summary>
    public void AddAutoPickItem(int itemId, int amount)
    {
        for (int i = 0, max = autoPicks.Count; i < max; i ++)
        {
            ItemData itemData = autoPicks[i];
            if (itemData.hashId == itemId)
            {
                itemData.amount += amount;
                return;
            }
        }
        autoPicks.Add(new ItemData() { hashId = itemId, amount = amount });
    }

    /// <summary>
    /// Returns false only for an empty list. A non-empty list returns true even when every entry is
    /// skipped because its item definition is missing. Each valid entry goes through
    /// UpdateItemAmount, which merges stacks and runs the badge check, before any award popup is
    /// shown.
    /// </summary>
    public bool AddItemsAndPlayTips(List<ItemData> list)
    {
        int size = list.Count;
        if (size == 0)
        {
            return false;
        }

        for (int i = 0; i < size; i ++)
        {
            ItemData itemData = list[i];
            Item item = itemData.Get();
            if (item == null)
            {
                continue;
            }

            UpdateItemAmount(itemData.hashId, itemData.amount);
            // The bag is already updated at this point, so a missing GetAwardsManager only skips
            // the popup, not the item.
            if (GetAwardsManager.Instance == null)
            {
                continue;
            }

            GetAwardsManager.Instance.SetAwardsItem(itemData.amount, item.database.icon, item.GetName(), 0);
        }
        return true;
    }

    //检测是否有可拾取的果实
    public bool AutoPickUpFruits()
    {
        // The pending list is copied and cleared before the items are added, so entries skipped
        // inside AddItemsAndPlayTips are dropped rather than kept for later.
        var list = new List<ItemData>();
        list.AddRange(autoPicks);
        autoPicks.Clear();
        return AddItemsAndPlayTips(list);
    }

    /// <summary>
    /// Seconds left until the auto-management deadline, or 0 once it has passed. An empty deadline
    /// is rewritten to "0" in the field itself before parsing.
    /// </summary>
    private double GetAutoPickRemain()
    {
        if (string.IsNullOrEmpty(fruitLand_auto))
        {
            fruitLand_auto = "0";
        }
        var target = DateTimeHelper.GetWorldDate(fruitLand_auto);
        if (DateTime.Compare(DateTime.Now, target) >= 0)
        {
            return 0;
        }
        var ts = target - DateTime.Now;
        return ts.TotalSeconds;
    }

    /// <summary>
    /// Splits the remaining seconds by repeated subtraction. 90061.5 s gives 1 day (leaving
    /// 3661.5), 1 hour (leaving 61.5), 1 minute (leaving 1.5) and 1 second, which are passed to the
    /// localized format k233.
    /// </summary>
    public string GetAutoPickRemainString()
    {
        double total = GetAutoPickRemain();
        int day = 0, hour = 0, minute = 0, second = 0;
        while (total >= 1 * 60 * 60 * 24)
        {
            total -= 1 * 60 * 60 * 24;
            day ++;
        }
        while (total >= 1 * 60 * 60)
        {
            total -= 1 * 60 * 60;
            hour ++;
        }
        while (total >= 1 * 60)
        {
            total -= 1 * 60;
            minute ++;
        }
        second = (int)total;
        return Localization.Format("k233", day, hour, minute, second);
    }

    /// <summary>
    /// timeStamp is the current world time. On the first call both empty fields take that value, so
    /// the land offset is 0 and no automatic time is granted. addAuto is only used when it has
    /// exactly four entries: days, hours, minutes and seconds.
    /// </summary>
    public void UpdateFruitLands(string timeStamp, int[] addAuto)
    {
        //第一次更新時給予0補償
        if (string.IsNullOrEmpty(fruitLand_auto))
        {
            fruitLand_auto = timeStamp;
        }
        if (string.IsNullOrEmpty(fruitLand_cd))
        {
            fruitLand_cd = timeStamp;
        }

        var t1 = DateTimeHelper.GetWorldDate(timeStamp);
        var t2 = DateTimeHelper.GetWorldDate(fruitLand_cd);
        var a1 = DateTimeHelper.GetWorldDate(fruitLand_auto);

        if (addAuto != null && addAuto.Length == 4)
        {
            // If the deadline has already passed, the extension starts from now. Otherwise it
            // stacks on the time left, so a deadline 2 h ahead plus {0,3,0,0} becomes 5 h ahead,
            // while a passed deadline plus {1,0,0,0} becomes now + 1 day.
            if (DateTime.Compare(a1, t1) < 0)
            {
                a1 = t1;
            }
            a1 = a1.AddDays(addAuto[0]).AddHours(addAuto[1]).AddMinutes(addAuto[2]).AddSeconds(addAuto[3]);
        }

        // Automatic management counts as active while the current time is still before the
        // deadline.
        bool bAuto = DateTime.Compare(t1, a1) < 0;
        // Seconds since the previous update, which each land receives along with the auto flag.
        var offset = (long)(t1 - t2).TotalSeconds;
        for (int i = 0, max = landDatas.Count; i < max; i ++)
        {
            landDatas[i].OnUpdate(bAuto, offset);
        }

        // Storing now as the last-update time makes the next call's offset count only from this
        // call.
        fruitLand_cd = timeStamp;
        fruitLand_auto = DateTimeHelper.GetTimeStamp(a1);
        Debug.LogWarning("[Info] 獲取世界時間:" + t1.ToString() + "\n自動管理截止時間:" + a1.ToString());
    }

    /// <summary>
    /// Linear search by land id; returns null when no land has that id.
    /// </summary>
    public FruitLandData GetFruitLandData(int landId)
    {
        for (int i = 0, max = landDatas.Count; i < max; i ++)
        {
            FruitLandData flData = landDatas[i];
            if (flData.hashId == landId)
            {
                return flData;
            }
        }
        return null;
    }

    //检测
    public static bool AllowShowAd()
    {
        return !Recharged();
    }
    /// <summary>
    /// False when DataManager.I or its current save is null, otherwise the save's recharged flag.
    /// </summary>
    public static bool Recharged()
    {
        return DataManager.I != null && DataManager.I.currData != null && DataManager.I.currData.recharged;
    }

    /// <summary>
    /// Creates the list on first use, because the field has no initializer. Returns the first node
    /// for the area, or null.
    /// </summary>
    public LMaskActNode GetLMaskActNode(int area)
    {
        if (lmaskActNodes == null)
        {
            lmaskActNodes = new List<LMaskActNode>();
        }
        foreach (LMaskActNode node in lmaskActNodes)
        {
            if (area == node.areaType)
            {
                return node;
            }
        }
        return null;
    }
    /// <summary>
    /// Appends a new node without checking for an existing one for the same area. The list must
    /// already exist, and GetLMaskActNode creates it.
    /// </summary>
    public LMaskActNode AddLMaskActNode(int area, bool isAct, float s, float p)
    {
        LMaskActNode node = new LMaskActNode();
        node.areaType = area;
        node.isActLMask = isAct;
        node.lmScale = s;
        node.lmPow = p;
        lmaskActNodes.Add(node);
        return node;
    }
    /// <summary>
    /// Does nothing for areas without a node. Otherwise it passes the node's stored flag to
    /// LightMaskCtrl.
    /// </summary>
    public void CheckLightMask(int area)
    {
        LMaskActNode node = GetLMaskActNode(area);
        if (node == null)
        {
            return;
        }
        LightMaskCtrl.Instance.Show(node.isActLMask, area);
    }

    /// <summary>
    /// Sets up a brand-new save. Version stamps go to their maxima so Upgrade and FixBugs skip it,
    /// and the time-space and fight-club records get defaults. The key e is the first eight
    /// characters of an MD5 hash of the device identifier, or of a fixed string when there is no
    /// identifier, with a fixed fallback if that is still empty.
    /// </summary>
    public void AfterCreate()
    {
        bugVer = BUG_VERSION_MAX;
        version = VERSION_MAX;
        CheckTimeSpaceData();
        CheckFightClub();

        if (string.IsNullOrEmpty(e))
        {
            if (string.IsNullOrEmpty(SystemInfo.deviceUniqueIdentifier))
            {
                e = MD5Hash.Get("10086").Substring(0, 8);
            }
            else
            {
                e = MD5Hash.Get(SystemInfo.deviceUniqueIdentifier).Substring(0, 8);
            }
            if (string.IsNullOrEmpty(e))
            {
                e = "XXXXXXXX";
            }
        }

        // All three currencies start as encrypted zero, so any values in the plain gold, diamond
        // or ticket fields do not carry into a new save.
        v1 = DESUtils.Encrypt("0", e);
        v2 = DESUtils.Encrypt("0", e);
        v3 = DESUtils.Encrypt("0", e);

        //载入有加密数据
        LoadExp();
        LoadAutoReset();

        //強制各個版本數據到目前數據
        FruitLandMgr.Upgrade_2_6_0(this);
    }

    /// <summary>
    /// Sets the count directly, with no range check.
    /// </summary>
    public void SetNoEncountCount(int val)
    {
        noEncountCount = val;
    }
    /// <summary>
    /// Values below 1 are ignored, so this can only raise the count.
    /// </summary>
    public void AddNoEncountCount(int val)
    {
        if (val < 1)
        {
            return;
        }
        noEncountCount += val;
    }

    /// <summary>
    /// An abilityUp of 30 selects the small attack or defence variant, and any other value selects
    /// the big one. For experience, abilityUp 1 stores expUp 1.5 with SmallExp, and any other value
    /// is stored as given with BigExp. Other RankType values change nothing.
    /// </summary>
    public void ItemModifyRanksFunction(RankType ranks, int count, int abilityUp)
    {
        if (ranks == RankType.AtkSatk)
        {
            atkItemCount = count;
            atksatkUp = abilityUp;
            Yatk = abilityUp == 30 ? RankTypeCount.SmallAtkSatk : RankTypeCount.BigAtkSatk;
        }
        else if (ranks == RankType.DefSdef)
        {
            defItemCount = count;
            defsdefUp = abilityUp;
            Ydef = abilityUp == 30 ? RankTypeCount.SmallDefSdef : RankTypeCount.BigDefSdef;
        }
        else if (ranks == RankType.exp)
        {
            expCount = count;
            if (abilityUp == 1)
            {
                expUp = abilityUp + 0.5f;
                Yexp = RankTypeCount.SmallExp;
            }
            else
            {
                expUp = abilityUp;
                Yexp = RankTypeCount.BigExp;
            }
        }
    }

    /// <summary>
    /// Ignored when val is below 1 or the count is already 0. When the count reaches 0 or below, it
    /// is clamped to 0 and player control is locked until the k150000 confirmation box is closed.
    /// For example, count 3 with val 5 ends at 0 and shows the box.
    /// </summary>
    public void SubNoEncountCount(int val)
    {
        if (val < 1 || noEncountCount <= 0)
        {
            return;
        }
        noEncountCount -= val;
        if (noEncountCount <= 0)
        {
            noEncountCount = 0;
            GameUIControl.Instance.NotAllowControl();
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k150000"), () =>
            {
                GameUIControl.Instance.AllowControl();
            });
        }
    }

    /// <summary>
    /// TM_Water reports isPassRemoveGame. Areas not listed always report false.
    /// </summary>
    public bool GetPassState(MapAreaType type)
    {
        switch (type)
        {
            case MapAreaType.TM_Water:
                return isPassRemoveGame;
            case MapAreaType.TM_Wind:
                return isPassWindCity;
            case MapAreaType.TM_Fire:
                return isPassFireCity;
            default:
                return false;
        }
    }

    /// <summary>
    /// The reverse loop removes empty or negative stacks without skipping entries. items is then
    /// reassigned to whatever Item.Split returns and sorted when it holds more than one entry.
    /// </summary>
    public void RefreshItemsInBag()
    {
        for (int i = items.Count - 1; i >= 0; i --)
        {
            if (items[i].amount <= 0)
            {
                items.RemoveAt(i);
            }
        }
        items = Item.Split(items);
        if (items.Count > 1)
        {
            items.Sort(Comparisons.SortItemData);
        }
    }

    /// <summary>
    /// Rejects an entry object already in the bag, and an entry some party or storage pokemon holds
    /// as equipment. On success it refreshes the bag and runs the badge check for the item id.
    /// </summary>
    public bool AddItem(ItemData itemData)
    {
        if (items.Contains(itemData))
        {
            return false;
        }
        if (TryGetEquipTarget(itemData) != null)
        {
            return false;
        }
        items.Add(itemData);
        RefreshItemsInBag();
        AchievementTool.Instance.GetBadge(itemData.hashId);//企鵝成就檢測
        return true;
    }

    /// <summary>
    /// Only free entries are removed. An entry that is in the bag but held as equipment stays, and
    /// the method returns false.
    /// </summary>
    public bool RemoveItem(ItemData itemData)
    {
        if (items.Contains(itemData))
        {
            if (TryGetEquipTarget(itemData) == null)
            {
                items.Remove(itemData);
                return true;
            }
            return false;
        }

        return false;
    }

    /// <summary>
    /// Keeps going after a failure and logs a warning for each entry that could not be removed.
    /// </summary>
    public void RemoveItems(List<ItemData> itemDatas)
    {
        for (int i = 0, max = itemDatas.Count; i < max; i ++)
        {
            ItemData itemData = itemDatas[i];
            if (!RemoveItem(itemData))
            {
                Debug.LogWarning("[Error] 删除物品失败, id = " + itemData.hashId);
            }
        }
    }
    /// <summary>
    /// GetItems(itemId) includes held entries, so every held stack of this id fails removal and
    /// logs a warning, while free stacks are removed.
    /// </summary>
    public void RemoveItems(int itemId)
    {
        RemoveItems(GetItems(itemId));
    }


    /// <summary>
    /// Totals every positive stack per id into new ItemData objects, so the result is separate from
    /// the bag. Only items usable in battle are returned: when pokemonBall is true only PokemonBall
    /// items, otherwise every other battle item. Every positive entry is counted, including ones
    /// held as equipment.
    /// </summary>
    public List<ItemData> GetItemsInBattle(bool pokemonBall)
    {
        RefreshItemsInBag();
        List<ItemData> reList = new List<ItemData>();
        Dictionary<int, int> tmpDict = new Dictionary<int, int>();
        for (int i = 0, max = items.Count; i < max; i ++)
        {
            ItemData itemData = items[i];
            if (itemData.amount <= 0)
            {
                continue;
            }
            if (!tmpDict.ContainsKey(itemData.hashId))
            {
                tmpDict.Add(itemData.hashId, itemData.amount);
            }
            else
            {
                tmpDict[itemData.hashId] += itemData.amount;
            }
        }

        ItemMgr mgr = MonoSingleton<ItemMgr>.Instance;
        foreach(KeyValuePair<int, int> kv in tmpDict)
        {
            Item item = mgr.GetItem(kv.Key);
            if (item == null || !item.database.useAbleInBattle)
            {
                continue;
            }
            PokemonBall pb = item as PokemonBall;
            if (pb != null)
            {
                if (pokemonBall)
                {
                    reList.Add(new ItemData() { hashId = kv.Key, amount = kv.Value });
                }
            }
            else
            {
                if (!pokemonBall)
                {
                    reList.Add(new ItemData() { hashId = kv.Key, amount = kv.Value });
                }
            }
        }

        return reList;
    }

    /// <summary>
    /// Returns a new list holding the same ItemData objects, so changing an entry's amount does
    /// change the bag.
    /// </summary>
    public List<ItemData> GetItems()
    {
        RefreshItemsInBag();
        List<ItemData> tmpList = new List<ItemData>();
        tmpList.AddRange(items);
        return tmpList;
    }

    /// <summary>
    /// Filters the refreshed bag by the type each entry reports.
    /// </summary>
    public List<ItemData> GetItems(ItemType type)
    {
        RefreshItemsInBag();
        List<ItemData> reItems = new List<ItemData>();
        for (int i = 0, max = items.Count; i < max; i ++)
        {
            ItemData itemData = items[i];
            if (itemData.GetItemType() == type)
            {
                reItems.Add(itemData);
            }
        }
        return reItems;
    }

    /// <summary>
    /// Returns every entry with the id, whether free or held as equipment.
    /// </summary>
    public List<ItemData> GetItems(int itemId)
    {
        RefreshItemsInBag();
        List<ItemData> reItems = new List<ItemData>();
        for (int i = 0, max = items.Count; i < max; i++)
        {
            ItemData itemData = items[i];
            if (itemData.hashId == itemId)
            {
                reItems.Add(itemData);
            }
        }
        return reItems;
    }

    /// <summary>
    /// Built from ItemMgr's item definitions, not from the bag. It gives distinct ids with the HP
    /// medicines first, then the PP medicines.
    /// </summary>
    public List<int> GetHPAndPPItemIds()
    {
        List<int> itemIds = new List<int>();
        List<HPMedicine> hpMedicines = MonoSingleton<ItemMgr>.Instance.GetItems<HPMedicine>();
        for (int i = 0, max = hpMedicines.Count; i < max; i ++)
        {
            int hashId = hpMedicines[i].database.hashId;
            if (!itemIds.Contains(hashId))
            {
                itemIds.Add(hashId);
            }
        }

        List<PPMedicine> ppMedicines = MonoSingleton<ItemMgr>.Instance.GetItems<PPMedicine>();
        for (int i = 0, max = ppMedicines.Count; i < max; i++)
        {
            int hashId = ppMedicines[i].database.hashId;
            if (!itemIds.Contains(hashId))
            {
                itemIds.Add(hashId);
            }
        }
        return itemIds;
    }

    /// <summary>
    /// Returns bag entries whose id is in itemIds, in bag order.
    /// </summary>
    public List<ItemData> GetItems(List<int> itemIds)
    {
        RefreshItemsInBag();
        List<ItemData> reItems = new List<ItemData>();
        for (int i = 0, max = items.Count; i < max; i ++)
        {
            ItemData itemData = items[i];
            if (itemIds.Contains(itemData.hashId))
            {
                reItems.Add(itemData);
            }
        }
        return reItems;
    }

    /// <summary>
    /// Groups results by temper-card id in the order Item.GetAllIds gives. Each GetItems call
    /// refreshes the bag again.
    /// </summary>
    public List<ItemData> GetTemperItems()
    {
        RefreshItemsInBag();
        List<int> tcIds = Item.GetAllIds<TemperCard>();
        List<ItemData> reItems = new List<ItemData>();
        for (int i = 0, max = tcIds.Count; i < max; i ++)
        {
            reItems.AddRange(GetItems(tcIds[i]));
        }
        return reItems;
    }

    //获取全部果实道具
    public List<ItemData> GetFeedFruitItems()
    {
        RefreshItemsInBag();
        List<int> tcIds = Item.GetAllIds<FeedFruit>();
        List<ItemData> reItems = new List<ItemData>();
        for (int i = 0, max = tcIds.Count; i < max; i++)
        {
            reItems.AddRange(GetItems(tcIds[i]));
        }
        return reItems;
    }

    /// <summary>
    /// True as soon as any bag entry, held or free, resolves to a TemperCard.
    /// </summary>
    public bool HasTemperItems()
    {
        RefreshItemsInBag();
        for (int i = 0, max = items.Count; i < max; i ++)
        {
            ItemData itemData = items[i];
            Item item = itemData.Get();
            if (item != null)
            {
                if (item is TemperCard)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts held entries as well. Since the refresh removes empty stacks, any remaining entry
    /// means the item is present.
    /// </summary>
    public bool HasItem(int itemId)
    {
        return GetItems(itemId).Count > 0;
    }

    /// <summary>
    /// Sums amounts straight from the list without refreshing it. Held stacks are skipped unless
    /// includeEquipedItems is true.
    /// </summary>
    public int GetItemAmount(int itemId, bool includeEquipedItems = false)
    {
        int amount = 0;
        for (int i = 0, max = items.Count; i < max; i++)
        {
            ItemData itemData = items[i];
            if (itemData.hashId == itemId)
            {
                if (includeEquipedItems)
                {
                    amount += itemData.amount;
                }
                else if(TryGetEquipTarget(itemData) == null)
                {
                    amount += itemData.amount;
                }
            }
        }
        return amount;
    }

    /// <summary>
    /// Changes the free total of one item id and returns the new free total. Stacks held as
    /// equipment are dropped from the working list first, so they are never counted or removed.
    /// </summary>
    public int UpdateItemAmount(int itemId, int change)
    {
        int sumAmount = 0;

        List<ItemData> itemDatas = GetItems(itemId);
        for (int i = itemDatas.Count - 1; i >= 0; i -- )
        {
            ItemData itemData = itemDatas[i];
            if (TryGetEquipTarget(itemData) != null)
            {
                itemDatas.RemoveAt(i);
            }
            else
            {
                sumAmount += itemData.amount;
            }
        }

        // A positive change appends a new stack and lets the refresh merge or sort it. A negative
        // change that would go below zero only logs a warning, leaving the bag untouched and
        // returning the old total.
        if (sumAmount > 0)
        {
            if (change > 0)
            {
                items.Add(new ItemData() { hashId = itemId, amount = change });
                RefreshItemsInBag();
                sumAmount += change;
            }
            else if (change < 0)
            {
                if (sumAmount + change < 0)
                {
                    Debug.LogWarning("[Error] 物品不足，跳过处理");
                }
                else
                {
                    sumAmount += change;
                    // For example, free stacks of 3 and 4 with change -5 give a total of 2. Both
                    // stacks are removed and one stack of 2 is added; at exactly 0 nothing is
                    // added back.
                    for (int i = itemDatas.Count - 1; i >= 0; i--)
                    {
                        items.Remove(itemDatas[i]);
                    }
                    if (sumAmount > 0)
                    {
                        items.Add(new ItemData() { hashId = itemId, amount = sumAmount });
                        RefreshItemsInBag();
                    }
                }
            }
        }
        else
        {
            // With no free stock, only positive changes apply; a negative change returns 0 and
            // changes nothing.
            if (change > 0)
            {
                items.Add(new ItemData() { hashId = itemId, amount = change });
                RefreshItemsInBag();
                sumAmount = change;
            }
        }
        // The badge check runs for every positive change, even when the bag was changed through
        // the first branch.
        if (change > 0)
        {
            AchievementTool.Instance.GetBadge(itemId);
        }
        return sumAmount;
    }

    #region 存档 & 载入
    /// <summary>
    /// listRTC is always rebuilt. Position, map, area, movement, henchman, NPC points and area
    /// restriction are only captured while a PlayerControl exists, so saving without one keeps the
    /// values stored earlier.
    /// </summary>
    private void SaveOtherData()
    {
        PlayerControl pControl = PlayerControl.Instance;
        TransferManager trans = TransferManager.Instance;
        listRTC = new List<RankTypeCount>();
        if (Yatk != RankTypeCount.None)
        {
            listRTC.Add(Yatk);
        }
        if (Ydef != RankTypeCount.None)
        {
            listRTC.Add(Ydef);
        }
        if (Yexp != RankTypeCount.None)
        {
            listRTC.Add(Yexp);
        }

        if (pControl != null)
        {
            x = pControl.tX;
            y = pControl.tY;
            direction = pControl.roleDir;
            
            playState = pControl.playState;
            
            mapType = trans.currMapArea;
            areaType = trans.currGameArea;
            
            isInRun = pControl.bRun;
            isInWater = pControl.bSwim;
            inLayer = pControl.inLayer;

            if (pControl.henchman != null && henchmanData != null)
            {
                henchmanData.x = pControl.henchman.tX;
                henchmanData.y = pControl.henchman.tY;
                henchmanData.dir = pControl.henchman.roleDir;
            }

            // Replaces the whole list with the NPC points of the current map and area only.
            npcAreaPoints = RoleManager.Instance.GetAreaNPCPoints(trans.currMapArea, trans.currGameArea);
            areaRestrict = MapManager.Instance.areaRestrict;
            MapManager.Instance.SaveMutObj();
        }
    }
    /// <summary>
    /// The out parameters overwrite both missions and targetStoryMissionId with MissionManager's
    /// current data.
    /// </summary>
    private void SaveMissions()
    {
        MonoSingleton<MissionManager>.Instance.GetData(out missions, out targetStoryMissionId);
    }
    private void LoadMissions()
    {
        MonoSingleton<MissionManager>.Instance.SetData(missions, targetStoryMissionId);
    }

    /// <summary>
    /// The tool gets the same list object as this save, then loads toolData, and the achievement
    /// list is refreshed from that list.
    /// </summary>
    private void LoadAchievement()
    {
        AchievementTool ac = MonoSingleton<AchievementTool>.Instance;
        ac.achiDataList = achiDataList;
        ac.LoadData(toolData);
        AchievementMan.Instance.CloneAndRefreshAchiList(achiDataList);
    }
    private void SaveAchievement()
    {
        AchievementTool ac = MonoSingleton<AchievementTool>.Instance;
        toolData = ac.SaveData();
        achiDataList = ac.achiDataList;
    }

    /// <summary>
    /// Calls OnSave on each party pokemon, then each stored one. LoadPkm reverses this in the same
    /// order.
    /// </summary>
    private void SavePkm()
    {
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            pokemons[i].OnSave();
        }
        for (int i = 0, max = store.Count; i < max; i ++)
        {
            store[i].OnSave();
        }
    }
    private void LoadPkm()
    {
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            pokemons[i].OnLoad();
        }
        for (int i = 0, max = store.Count; i < max; i ++)
        {
            store[i].OnLoad();
        }
    }

    private void SaveDate()
    {
        date = string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToLocalTime());
    }
    private void SaveExp()
    {
        exp = (int)exp2;
    }
    /// <summary>
    /// Copies exp into exp2 and zeroes exp. It must follow SaveExp or a fresh load, because two
    /// calls in a row would set exp2 to 0.
    /// </summary>
    private void LoadExp()
    {
        exp2 = exp;
        exp = 0;
    }
    private void SaveAutoReset()
    {
        autoHPCount = (int)autoHPCount2;
        autoPPCount = (int)autoPPCount2;
        autoBUFFCount = (int)autoBUFFCount2;
    }
    /// <summary>
    /// Same move-and-zero rule as LoadExp, for the three auto counters. Calling it twice without
    /// SaveAutoReset in between would zero them.
    /// </summary>
    private void LoadAutoReset()
    {
        autoHPCount2 = autoHPCount;
        autoPPCount2 = autoPPCount;
        autoBUFFCount2 = autoBUFFCount;
        autoHPCount = 0;
        autoPPCount = 0;
        autoBUFFCount = 0;
    }

    /// <summary>
    /// Undoes the parts of BeforeSave that change runtime state: equipment goes back on the
    /// pokemon, OnLoad runs, and the HideValue counters are refilled. Missions and achievements
    /// were only copied out, so they are not reloaded here.
    /// </summary>
    public void AfterSave()
    {
        LoadEquipments();

        LoadPkm();
        LoadExp();
        LoadAutoReset();
    }
    /// <summary>
    /// Must be paired with AfterSave. SaveEquipments takes held items out of the bag and unequips
    /// them, so the saved bag holds only free stacks, and eHolders records who held what.
    /// GetEndPlayTime adds the session time to the totals and restarts the session clock.
    /// </summary>
    public void BeforeSave()
    {
        SaveAutoReset();
        SaveDate();
        SaveExp();
        SavePkm();
        SaveMissions();
        GetEndPlayTime();
        SaveEquipments();
        SaveOtherData();
        SaveAchievement();
    }
    /// <summary>
    /// Order matters. LoadEquipments needs the party and storage indices exactly as saved. LoadKey
    /// must run before any currency read. The HideValue fields are filled from the plain values
    /// just loaded, and GetStrPlayTime starts timing a new session.
    /// </summary>
    public void AfterLoad()
    {
        CheckTimeSpaceData();
        CheckFightClub();
        LoadEquipments();
        LoadKey();
        Upgrade();
        FixBugs();
        GetStrPlayTime();
        LoadAchievement();
        LoadPkm();
        LoadExp();
        LoadAutoReset();
        LoadMissions();
    }
    #endregion

    #region 加密处理
    /// <summary>
    /// Fixed key made of the first eight characters of MD5Hash of a constant string. Decrypt uses
    /// the key's ASCII bytes as the DES key and IV, and DES needs exactly 8 bytes.
    /// </summary>
    private string GetKey()
    {
        return MD5Hash.Get("10086").Substring(0, 8);
    }
    /// <summary>
    /// Sets e to the fixed key and encrypts the plain gold, diamond and ticket fields under it.
    /// Those fields must already hold the right values, either from CheckKey or from the loaded
    /// data.
    /// </summary>
    private void ResetKey()
    {
        e = GetKey();
        v1 = DESUtils.Encrypt(gold.ToString(), e);
        v2 = DESUtils.Encrypt(diamond.ToString(), e);
        v3 = DESUtils.Encrypt(gamecenterTicket.ToString(), e);
    }
    /// <summary>
    /// Decrypts v1–v3 with this class's Decrypt under the current e into the plain fields. If any
    /// step throws, all three plain fields get 60000, 3000 and 1000 and the method returns true.
    /// </summary>
    private bool CheckKey()
    {
        bool upgrade = false;
        try
        {
            gold = Convert.ToInt32(Decrypt(v1, e));
            diamond = Convert.ToInt32(Decrypt(v2, e));
            gamecenterTicket = Convert.ToInt32(Decrypt(v3, e));
        }
        catch(Exception ex)
        {
            upgrade = true;
            Debug.LogWarning(ex.Message);
        }
        if (upgrade)
        {
            gold = 60000;
            diamond = 3000;
            gamecenterTicket = 1000;
        }
        return upgrade;
    }
    /// <summary>
    /// Brings every loaded save to the fixed key, so e equals GetKey() afterwards. A save with a
    /// different key is decrypted under its old key and then re-encrypted. A save without a key
    /// first derives the same key AfterCreate would use, and only uses it to read old values when
    /// v2 is present. Otherwise the deserialised plain fields are encrypted as they are.
    /// </summary>
    private void LoadKey()
    {
        if (!string.IsNullOrEmpty(e))
        {
            if (e != GetKey())
            {
                CheckKey();
                ResetKey();
            }
        }
        else
        {
            if (string.IsNullOrEmpty(SystemInfo.deviceUniqueIdentifier))
            {
                e = GetKey();
            }
            else
            {
                e = MD5Hash.Get(SystemInfo.deviceUniqueIdentifier).Substring(0, 8);
            }
            if (string.IsNullOrEmpty(e))
            {
                e = "XXXXXXXX";
            }
            if (!string.IsNullOrEmpty(v2))
            {
                CheckKey();
            }
            ResetKey();
        }
    }
    /// <summary>
    /// Reads input as pairs of hex digits (for example "0A1B" gives bytes 0x0A and 0x1B), and an
    /// odd last character is dropped. It then decrypts with DES using the key's ASCII bytes as both
    /// key and IV, under the provider's default CBC mode and PKCS7 padding. Bad hex, a key that is
    /// not 8 bytes or bad padding all throw, and CheckKey catches these.
    /// </summary>
    private string Decrypt(string input, string key)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        byte[] dec = new byte[input.Length / 2];
        for (int i = 0; i < input.Length / 2; i++)
        {
            dec[i] = Convert.ToByte(input.Substring(i * 2, 2), 16);
        }
        des.Key = Encoding.ASCII.GetBytes(key);
        des.IV = Encoding.ASCII.GetBytes(key);
        MemoryStream memory = new MemoryStream();
        CryptoStream stream = new CryptoStream(memory, des.CreateDecryptor(), CryptoStreamMode.Write);
        stream.Write(dec, 0, dec.Length);
        stream.FlushFinalBlock();
        // The plain text is decoded with Encoding.Default, which depends on the platform.
        return Encoding.Default.GetString(memory.ToArray());
    }
    #endregion

    #region 更新 & 檢查
    /// <summary>
    /// Only stamps bugVer to the current maximum; there are no repair steps for older values.
    /// </summary>
    private void FixBugs()
    {
        if (bugVer >= BUG_VERSION_MAX)
        {
            return;
        }
        bugVer = BUG_VERSION_MAX;
    }

    //版本升级
    private void Upgrade()
    {
        Debug.Log("version "+version);
        Debug.Log("VERSION_MAX "+VERSION_MAX);
        if (version >= VERSION_MAX)
        {
            return;
        }

        version = VERSION_MAX;
    }

    private void CheckTimeSpaceData()
    {
        if (tsLayerData == null)
        {
            tsLayerData = new TSLayerData();
            tsLayerData.maxLayer = 1;
            tsLayerData.reviveTimes = 3;
        }
    }
    /// <summary>
    /// Creates the fight-club record at maxLayer 1 and inLV 1 only when it is missing, so existing
    /// progress is kept.
    /// </summary>
    private void CheckFightClub()
    {
        if (FightClub == null)
        {
            FightClub = new FCLvdata();
            FightClub.maxLayer = 1;
            FightClub.inLV = 1;
        }
    }

    /// <summary>
    /// Records each holder by position: party slot 2 holding item 501 becomes {index=2,
    /// store=false, equip=501}. The holder's bag entry is then removed and the item unequipped.
    /// Party and storage order must not change before LoadEquipments, because it looks holders up
    /// by these indices.
    /// </summary>
    private void SaveEquipments()
    {
        eHolders = new List<EquipHolder>();
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            PokemonData pd = pokemons[i];
            if (pd.itemId > 0)
            {
                EquipHolder eh = new EquipHolder();
                eh.index = i;
                eh.store = false;
                eh.equip = pd.itemId;
                eHolders.Add(eh);
            }
            ItemData eid = pd.GetEquipItemData();
            if (items.Contains(eid))
            {
                items.Remove(eid);
            }
            pokemons[i].UnEquipItem();
        }
        for (int i = 0, max = store.Count; i < max; i ++)
        {
            PokemonData pd = store[i];
            if (pd.itemId > 0)
            {
                EquipHolder eh = new EquipHolder();
                eh.index = i;
                eh.store = true;
                eh.equip = pd.itemId;
                eHolders.Add(eh);
            }
            ItemData eid = pd.GetEquipItemData();
            if (items.Contains(eid))
            {
                items.Remove(eid);
            }
            store[i].UnEquipItem();
        }
    }
    /// <summary>
    /// Restores each itemId by index and puts the held entry back into the bag. An index outside
    /// the current party or storage would throw. The holder list is then emptied so a second call
    /// restores nothing twice.
    /// </summary>
    private void LoadEquipments()
    {
        if (eHolders != null)
        {
            for (int i = 0, max = eHolders.Count; i < max; i++)
            {
                EquipHolder eh = eHolders[i];
                if (eh.store)
                {
                    PokemonData pd = store[eh.index];
                    pd.itemId = eh.equip;
                    items.Add(pd.GetEquipItemData());
                }
                else
                {
                    PokemonData pd = pokemons[eh.index];
                    pd.itemId = eh.equip;
                    items.Add(pd.GetEquipItemData());
                }
            }
        }
        eHolders = new List<EquipHolder>();
        RefreshItemsInBag();
    }

    /// <summary>
    /// Matches by == against each pokemon's equip entry, checking the party before storage. Returns
    /// null for a free entry, and the item methods above treat a non-null result as "held, not
    /// free".
    /// </summary>
    public PokemonData TryGetEquipTarget(ItemData itemData)
    {
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            PokemonData pData = pokemons[i];
            if (pData.GetEquipItemData() == itemData)
            {
                return pData;
            }
        }
        for (int i = 0, max = store.Count; i < max; i++)
        {
            PokemonData pData = store[i];
            if (pData.GetEquipItemData() == itemData)
            {
                return pData;
            }
        }
        return null;
    }
    #endregion

    /// <summary>
    /// The same object already in party or storage is rejected. A new capture joins the party while
    /// it has fewer than six members, otherwise it goes to storage. Either way its dex flag is set
    /// to 2, and every catch mission in state 2 is told the species id.
    /// </summary>
    public bool CapturePokemon(PokemonData target)
    {
        if (!pokemons.Contains(target) && !store.Contains(target))
        {
            AchievementTool.Instance.CatchPM(target);//企鵝成就檢測
            target.TryLearnNewSkill();
            if (pokemons.Count < 6)
            {
                pokemons.Add(target);
            }
            else
            {
                store.Add(target);
            }
            // GetPokemonOpen creates a missing entry, so a dex record always exists to set.
            PokemonOpen po = GetPokemonOpen(target.hashId);
            if (po.flag != 2)
            {
                po.flag = 2;
            }

            List<CatchMission> catchMissions = MonoSingleton<MissionManager>.Instance.GetMissions<CatchMission>();
            for (int i = 0; i < catchMissions.Count; i++)
            {
                if (catchMissions[i].state == 2)
                {
                    MonoSingleton<MissionManager>.Instance.SendParam(new MonsterID()
                    {
                        hashId = catchMissions[i].hashId,
                        monsterId = target.hashId
                    });
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the species' dex record, appending a new one with flag 0 when missing, so lookups
    /// alone make pokemonMap grow. Flag 1 is set by MeetPokemon and flag 2 marks a species held in
    /// party or storage.
    /// </summary>
    public PokemonOpen GetPokemonOpen(int pkmId)
    {
        for (int i = 0, max = pokemonMap.Count; i < max; i ++)
        {
            PokemonOpen po = pokemonMap[i];
            if (po.hashId == pkmId)
            {
                return po;
            }
        }
        PokemonOpen newOne = new PokemonOpen() { hashId = pkmId, flag = 0 };
        pokemonMap.Add(newOne);
        return newOne;
    }
    /// <summary>
    /// Static, and reads DataManager.I.currData, so a save must be loaded before it is called.
    /// </summary>
    public static void MeetPokemonInBattle(List<BattlePkm> pkms)
    {
        GameData gData = DataManager.I.currData;
        for (int i = 0, max = pkms.Count; i < max; i ++)
        {
            gData.MeetPokemon(pkms[i].hashId);
        }
    }
    /// <summary>
    /// Raises the flag to 2 if the species is in party or storage, otherwise from 0 to 1. It never
    /// lowers an existing flag.
    /// </summary>
    public void MeetPokemon(int hashId)
    {
        PokemonOpen po = GetPokemonOpen(hashId);
        if (po.flag != 2)
        {
            for (int i = 0, max = pokemons.Count; i < max; i ++)
            {
                PokemonData pData = pokemons[i];
                if (pData.hashId == hashId)
                {
                    po.flag = 2;
                    break;
                }
            }
        }
        if (po.flag != 2)
        {
            for (int i = 0, max = store.Count; i < max; i ++)
            {
                PokemonData pData = store[i];
                if (pData.hashId == hashId)
                {
                    po.flag = 2;
                    break;
                }
            }
        }
        if (po.flag == 0)
        {
            po.flag = 1;
        }
    }

    /// <summary>
    /// Icon names in party order, one per member.
    /// </summary>
    public List<string> GetPokemonIconNames()
    {
        List<string> reNames = new List<string>();
        for (int i = 0, max = pokemons.Count; i < max; i++)
        {
            reNames.Add(pokemons[i].GetDatabase().icon);
        }
        return reNames;
    }

    //捕获的神奇宝贝队伍操作
    public int GetPkmAmountInBag(int pkmId)
    {
        int amount = 0;
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            if (pokemons[i].hashId == pkmId)
            {
                amount ++;
            }
        }
        return amount;
    }
    /// <summary>
    /// True for an empty party, since no member fails the check.
    /// </summary>
    public bool IsFullHpAndPP()
    {
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            if (!pokemons[i].IsFullHpAndPP())
            {
                return false;
            }
        }
        return true;
    }
    public void ResetAllHpAndPP()
    {
        for (int i = 0, max = pokemons.Count; i < max; i++)
        {
            pokemons[i].ResetHpAndPP();
        }
    }
    private void UnEquipStorePkmsItem()
    {
        for (int i = 0, max = store.Count; i < max; i ++)
        {
            store[i].UnEquipItem();
        }
    }
    /// <summary>
    /// Returns false for negative indices, an out-of-range start or equal indices. An end index at
    /// or past the count moves the start member to the end: [A,B,C] with 0 and 5 gives [B,C,A].
    /// Otherwise the two are swapped by RemoveAt and Insert at the same positions: [A,B,C] with 0
    /// and 2 goes through [A,B,A] to [C,B,A].
    /// </summary>
    public bool SwapPokemonsInBag (  int startIndex  , int endIndex  ) 
    {

        int num = this.pokemons.Count;

        if (  startIndex >=  0 && endIndex >=  0 && startIndex < num && startIndex != endIndex) 
        {

            if (endIndex >= num) 
            {

                PokemonData pokemonData = this.pokemons[startIndex];

                this.pokemons.Remove(pokemonData);

                this.pokemons.Add(pokemonData);

                return true;

            }

            if (endIndex < num) 
            {

                PokemonData pokemonData2 = this.pokemons[startIndex];

                PokemonData pokemonData3 = this.pokemons[endIndex];

                if (startIndex > endIndex) 
                {

                    this.pokemons.RemoveAt(startIndex);

                    this.pokemons.Insert(startIndex, pokemonData3);

                    this.pokemons.RemoveAt(endIndex);

                    this.pokemons.Insert(endIndex, pokemonData2);

                } 
                else 
                {

                    this.pokemons.RemoveAt(endIndex);

                    this.pokemons.Insert(endIndex, pokemonData2);

                    this.pokemons.RemoveAt(startIndex);

                    this.pokemons.Insert(startIndex, pokemonData3);

                }

                return true;

            }

        }

        return false;

    }
    /// <summary>
    /// True for an empty party as well as one where every member has 0 hp or less.
    /// </summary>
    public bool IsAllHealthEmpty()
    {
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            if (pokemons[i].hp > 0)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Shallow copy, so reordering the result does not change the party but changing a member does.
    /// </summary>
    public List<PokemonData> GetPokemons()
    {
        List<PokemonData> reList = new List<PokemonData>();
        reList.AddRange(pokemons);
        return reList;
    }
    public bool BagRemovePokemon(PokemonData pd)
    {
        if (pokemons.Contains(pd))
        {
            return pokemons.Remove(pd);
        }
        return false;
    }
    //神奇宝贝队伍判断
    public bool IsHavePkm(int id)
    {    	
		foreach(PokemonData data in pokemons)
    	{
    		if(data.hashId == id)
    			return true;
    	}
    	
    	foreach(PokemonData data in store)
		{
			if(data.hashId == id)
			{
				return true;
			}
		}

        return false;
    }

    /// <summary>
    /// Each owned pokemon can satisfy only one requested id. So ids {25,25} need two owned members
    /// of species 25, and an empty array returns true. Removing from hashIds and breaking at once
    /// keeps the inner foreach from continuing over a changed list.
    /// </summary>
    public bool IsHavePkms(int[] ids)
    {
        List<int> hashIds = new List<int>();
        hashIds.AddRange(ids);
        foreach (PokemonData data in pokemons)
        {
            foreach (int id in hashIds)
            {
                if (data.hashId == id)
                {
                    hashIds.Remove(id);
                    break;
                }
            }
        }
        foreach (PokemonData data in store)
        {
            foreach (int id in hashIds)
            {
                if (data.hashId == id)
                {
                    hashIds.Remove(id);
                    break;
                }
            }
        }
        return hashIds.Count <= 0;
    }

    //神奇宝贝队伍基本操作
    public PokemonData GetPokemon(int index)
    {
        if (index < 0 || index >= pokemons.Count)
        {
            return null;
        }
        return pokemons[index];
    }
    public int GetPokemonSize()
    {
        return pokemons.Count;
    }
    public int GetPokemonNotDeadedSize()
    {
        int amount = 0;
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            if (pokemons[i].hp > 0)
            {
                amount ++;
            }
        }
        return amount;
    }

    /// <summary>
    /// True only when the party size equals MAX_POKEMON_SIZE.
    /// </summary>
    public bool IsFullPokemonInBag()
    {
        return pokemons.Count == MAX_POKEMON_SIZE;
    }
    public bool IsAllowToResetAllHpAndPPInPokemonMenu()
    {
        return allowResetAllHpAndPP;
    }
    /// <summary>
    /// Only checks that the diamond balance is at least 100; it does not change the balance.
    /// </summary>
    public bool UnlockResetBtnInPokemonMenu()
    {
        if (GetDiamond() < 100)
        {
            return false;
        }
        allowResetAllHpAndPP = true;
        return true;
    }

    public bool IsPassWindCity()
    {
        return isPassWindCity;
    }
    public void SetIsPassWindCity(bool isPass)
    {
        isPassWindCity = isPass;
    }

    /// <summary>
    /// 从store的队伍中删除指定神奇宝贝
    /// </summary>
    public void DeletePokemonInStore(PokemonData pd)
    {
        if (store.Contains(pd))
        {
            store.Remove(pd);
        }
    }
    /// <summary>
    /// 从pokemons的队伍中删除指定神奇宝贝
    /// </summary>
    public void DeletePokemonsInBp(PokemonData pd)
    {
        if (pokemons.Contains(pd))
        {
            pokemons.Remove(pd);
        }
    }
    /// <summary>
    /// The pokemon is unequipped before the move and placed at the front of storage.
    /// </summary>
    public bool PutPokemonInStore(int index)
    {
        PokemonData pd = GetPokemon(index);
        if (pd != null)
        {
            pd.UnEquipItem();
            pokemons.RemoveAt(index);
            store.Insert(0, pd);
            return true;
        }    	
        return false;
    }
    /// <summary>
    /// The incoming storage entry is read before the party slot is replaced, and removed from
    /// storage before the outgoing member is inserted at the front. That order keeps storeIndex
    /// pointing at the right entry.
    /// </summary>
    public bool SwapPokemonFromStore(int pokemonIndex, int storeIndex)
    {
        PokemonData pd = GetPokemon(pokemonIndex);
        if (pd != null)
        {
            if (storeIndex >= 0 && storeIndex < store.Count)
            {
                pd.UnEquipItem();
                pokemons.RemoveAt(pokemonIndex);
                pokemons.Insert(pokemonIndex, store[storeIndex]);
                store.RemoveAt(storeIndex);
                store.Insert(0, pd);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Only moves the pokemon when it is in storage and the party has room.
    /// </summary>
    public bool TakePokemonFromStore(PokemonData pd)
    {
        if (store.Contains(pd))
        {
            if (pokemons.Count < MAX_POKEMON_SIZE)
            {
                pokemons.Add(pd);
                store.Remove(pd);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds an empty string for unknown species so that icon positions still line up with storage
    /// indices.
    /// </summary>
    public List<string> GetIconNamesInStore()
    {
        List<string> iconNames = new List<string>();
        PokemonDataInDB data = null;
        for (int i = 0, max = store.Count; i < max; i ++)
        {
            data = store[i].GetDatabase();
            if (data != null)
            {
                iconNames.Add(data.icon);
            }
            else
            {
                iconNames.Add(string.Empty);
                Debug.LogWarning("[Error] not find pokemon in database, id = " + store[i].hashId);
            }
        }
        return iconNames;
    }
    /// <summary>
    /// Uses PokemonData's default comparison to order storage.
    /// </summary>
    public void SortStoreList()
    {
        store.Sort();
    }
    public List<PokemonData> GetStore()
    {
        List<PokemonData> reList = new List<PokemonData>();
        reList.AddRange(store);
        return reList;
    }
    public int GetStoreSize()
    {
        return store.Count;
    }
    public bool IsAllowToOpenStoreInBagInPokemonMenu()
    {
        return allowOpenStoreInBag;
    }
    public bool UnlockStoreBtnInPokemonMenu()
    {
        if (GetDiamond() < 100)
        {
            return false;
        }
        allowOpenStoreInBag = true;
        return true;
    }

    //神奇宝贝图鉴
    public int GetPokemonOpenInFlagOwned()
    {
        RefreshPkmOpF();
        int amount = 0;
        for (int i = 0, max = pokemonMap.Count; i < max; i ++)
        {
            if (pokemonMap[i].flag == 2)
            {
                amount ++;
            }
        }
        return amount;
    }
    /// <summary>
    /// Counts species with flag 1 or 2.
    /// </summary>
    public int GetPokemonOpenInFlagUnLocked()
    {
        RefreshPkmOpF();
        int amount = 0;
        for(int i = 0, max = pokemonMap.Count; i < max; i ++)
        {
            if (pokemonMap[i].flag > 0)
            {
                amount ++;
            }
        }
        return amount;
    }

    /// <summary>
    /// Sets flag 2 for every species in party and storage, creating dex entries where they are
    /// missing.
    /// </summary>
    private void RefreshPkmOpF()
    {
        for (int i = 0, max = pokemons.Count; i < max; i ++)
        {
            GetPokemonOpen(pokemons[i].hashId).flag = 2;
        }
        for (int i = 0, max = store.Count; i < max; i ++)
        {
            GetPokemonOpen(store[i].hashId).flag = 2;
        }
    }
    
    /// <summary>
    /// 处理任务型NPC的移除记录
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public NPCLoadData GetTaskNPCLoadData(string key)
    {
        for (int i = 0, max = taskNpcLoadData.Count; i < max; i++)
        {
            var data = taskNpcLoadData[i];
            if (data.key == key)
            {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Keyed by key only. A different object with an existing key replaces the old record and moves
    /// to the end of the list; passing the same object again changes nothing.
    /// </summary>
    public void SetTaskNPCLoadData(NPCLoadData npc)
    {
        var temp = GetTaskNPCLoadData(npc.key);
        if (temp == null)
        {
            taskNpcLoadData.Add(npc);
        }
        else
        {
            if (temp != npc)
            {
                taskNpcLoadData.Remove(temp);
                taskNpcLoadData.Add(npc);
            }
        }
    }

    /// <summary>
    /// 处理聊天型NPC的消失记录
    /// </summary>
    public NPCLoadData GetNPCLoadData(string key, GameAreaType area)
    {
        for (int i = 0, max = allNpcLoadData.Count; i < max; i++)
        {
            var data = allNpcLoadData[i];
            if (data.key == key && data.areaType == area)
            {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Uses the current game area from TransferManager.
    /// </summary>
    public NPCLoadData GetNPCLoadData(string key)
    {
        return GetNPCLoadData(key, TransferManager.Instance.currGameArea);
    }
    /// <summary>
    /// Same replace-or-add rule as SetTaskNPCLoadData, matched by key and the record's own area.
    /// </summary>
    public void SetNPCLoadData(NPCLoadData npc)
    {
        var temp = GetNPCLoadData(npc.key, npc.areaType);
        if (temp == null)
        {
            allNpcLoadData.Add(npc);
        }
        else
        {
            if (temp != npc)
            {
                allNpcLoadData.Remove(temp);
                allNpcLoadData.Add(npc);
            }
        }
    }
    
    /// <summary>
    /// 处理物品的消失记录
    /// </summary>
    public ItemLoadData GetItemLoadData(int hashId)
    {
        return GetItemLoadData(hashId, TransferManager.Instance.currMapArea, TransferManager.Instance.currGameArea);
    }
    /// <summary>
    /// Records are unique per item id, map and area, and only collected map items get one.
    /// </summary>
    public ItemLoadData GetItemLoadData(int hashId, MapAreaType mapType, GameAreaType areaType)
    {
        for (int i = 0, max = itemLoadData.Count; i < max; i++)
        {
            var data = itemLoadData[i];
            if (data.hashId == hashId && data.mapType == mapType && data.areaType == areaType)
            {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Replace-or-add matched by id, map and area; a replaced record moves to the end of the list.
    /// </summary>
    public void SetItemLoadData(ItemLoadData item)
    {
        var temp = GetItemLoadData(item.hashId, item.mapType, item.areaType);
        if (temp == null)
        {
            itemLoadData.Add(item);
        }
        else
        {
            if (temp != item)
            {
                itemLoadData.Remove(temp);
                itemLoadData.Add(item);
            }
        }
    }

    /// <summary>
    /// Any type other than Boy, Undefined included, gets the girl icon.
    /// </summary>
    public string GetPlayerIconName()
    {
        return mType == PlayerType.Boy ? "icon_Leadboy" : "icon_Leadgirl";
    }
    public string GetRivalIconName()
    {
        return "icon_Rival";
    }

    //游戏时长
    public void GetStrPlayTime()
    {
        DateTime tmpDt = DateTime.Now;
        logTime = tmpDt;

    }
    /// <summary>
    /// Elapsed minutes are truncated and added as hours and minutes, and the clock restarts so the
    /// next call counts only new time. For example, 135 minutes on top of 0 h 50 m adds 2 h and
    /// makes the minutes 65, which normalises to 3 h 5 m. A negative elapsed time is taken off the
    /// minutes.
    /// </summary>
    public void GetEndPlayTime()
    {
        DateTime tmpDt1 = DateTime.Now;
        //标准时区时间，只要前期标准，后期算差值无偏差
        System.TimeSpan ts1 = new System.TimeSpan(tmpDt1.Ticks);//结束
        System.TimeSpan ts2 = new System.TimeSpan(logTime.Ticks);//开始
        System.TimeSpan ts3 = ts1.Subtract(ts2);

        int useTime = (int)ts3.TotalMinutes;
        if (useTime > 0)
        {
            playHourCount = playHourCount + useTime / 60;
            playMinuteCount = playMinuteCount + useTime % 60;
        }
        else
        {
            playMinuteCount = playMinuteCount + useTime;
        }
        if (playMinuteCount > 60)
        {
            playHourCount = playHourCount + playMinuteCount / 60;
            playMinuteCount = playMinuteCount % 60;
        }
        GetStrPlayTime();
    }
    #region 一鍵存檔
    /// <summary>
    /// Flattens a summary into int32 values, moving index on four bytes per value as the size
    /// formula assumes. The header holds 8 values (the recharged flag as 1 or 0, version, bugVer,
    /// exp, gold, diamond, tickets, achiPoint) followed by the pokemon count. Each pokemon takes 17
    /// values and ends with its party index, or -1 for storage. Then come the item count and one id
    /// and total pair per distinct item id.
    /// </summary>
    public byte[] ToByteArr(out int size)
    {
        int amount = items.Count;
        
        var dict = new Dictionary<int, int>();
        for (int i = 0; i < amount; i ++)
        {
            ItemData itemData = items[i];
            if (dict.ContainsKey(itemData.hashId))
            {
                dict[itemData.hashId] += itemData.amount;
            }
            else
            {
                dict.Add(itemData.hashId, itemData.amount);
            }
        }

        // Sized by stack count, but only distinct ids are written. For example, 3 pokemon and 5
        // stacks of 3 ids give 36+204+4+40 = 284 bytes, of which 268 are written, so the last 16
        // bytes stay zero.
        size = 9 * 4 + (pokemons.Count + store.Count) * 4 * 17 + 4 + amount * 4 * 2;

        var reByte = new byte[size];
        int index = 0;
        index = ByteTool.PushInt32ToByteArr(reByte, index, recharged ? 1 : 0);
        index = ByteTool.PushInt32ToByteArr(reByte, index, version);
        index = ByteTool.PushInt32ToByteArr(reByte, index, bugVer);
        index = ByteTool.PushInt32ToByteArr(reByte, index, (int)exp2);
        index = ByteTool.PushInt32ToByteArr(reByte, index, GetGold());
        index = ByteTool.PushInt32ToByteArr(reByte, index, GetDiamond());
        index = ByteTool.PushInt32ToByteArr(reByte, index, GetGameCenterTicket());
        index = ByteTool.PushInt32ToByteArr(reByte, index, achiPoint);

        amount = pokemons.Count + store.Count;
        index = ByteTool.PushInt32ToByteArr(reByte, index, amount);

        amount = pokemons.Count;
        for (int i = 0; i < amount; i ++)
        {
            var pd = pokemons[i];
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.hashId);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.temper);
            index = ByteTool.PushInt32ToByteArr(reByte, index, (int)pd.lv);
            index = ByteTool.PushInt32ToByteArr(reByte, index, (int)pd.exp);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.health);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.attack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.defence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.specificAttack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.specificDefence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.speed);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.health);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.attack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.defence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.specificAttack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.specificDefence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.speed);
            index = ByteTool.PushInt32ToByteArr(reByte, index, i);
        }

        amount = store.Count;
        for (int i = 0; i < amount; i ++)
        {
            var pd = store[i];
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.hashId);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.temper);
            index = ByteTool.PushInt32ToByteArr(reByte, index, (int)pd.lv);
            index = ByteTool.PushInt32ToByteArr(reByte, index, (int)pd.exp);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.health);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.attack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.defence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.specificAttack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.specificDefence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.struggling.speed);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.health);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.attack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.defence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.specificAttack);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.specificDefence);
            index = ByteTool.PushInt32ToByteArr(reByte, index, pd.individual.speed);
            index = ByteTool.PushInt32ToByteArr(reByte, index, -1);
        }

        amount = dict.Count;
        index = ByteTool.PushInt32ToByteArr(reByte, index, amount);
        foreach (KeyValuePair<int, int> kv in dict)
        {
            index = ByteTool.PushInt32ToByteArr(reByte, index, kv.Key);
            index = ByteTool.PushInt32ToByteArr(reByte, index, kv.Value);
        }

        return reByte;
    }
    #endregion
    /// <summary>
    /// Returns true only the first time an id is asked about, and records it, so calling it also
    /// counts as the first battle.
    /// </summary>
    public bool isTheFirstToBattleWithMonster(int id)
    {
        for(int i = 0; i < isTheFirstToBattleWithMonsterList.Count; i ++)
        {
            if (isTheFirstToBattleWithMonsterList[i].Equals(id))
            {
                return false;
            }
        }
        isTheFirstToBattleWithMonsterList.Add(id);
        return true;
    }

    //副本星级记录
    public void SetStarLevel(int curPage, int num)
    {
        //结算界面的点击而已星数量会是1，2，3，selectPage的星数量应该是0，1，2
        if (!starLevel.ContainsKey(curPage))
        {
            starLevel.Add(curPage, num);
        }
        else
        {
            int star = 0;
            if (starLevel.TryGetValue(curPage, out star))
            {
                if (num < star)
                {
                    starLevel.Remove(curPage);
                    starLevel.Add(curPage, num);
                }
            }
        }
    }
    /// <summary>
    /// Pages never recorded report 0.
    /// </summary>
    public int GetStarLevel(int curPage)
    {
        int num = 0;
        if (starLevel.TryGetValue(curPage, out num))
        {
            return num;
        }
        else
            return 0;
    }
    /// <summary>
    /// The list holds index minus one, so suoyin 5 matches a stored 4. Inside the loop suoyinShiJi
    /// is the same on every pass.
    /// </summary>
    bool KaiqiSuoyinIsIn(int suoyin)
    {
        for (int i=0;i<kaiqiSuoyinList.Count;i++)
        {
            //+1之后的索引值与关卡数相等
            int suoyinShiJi = suoyin - 1;
            if(kaiqiSuoyinList[i].Equals(suoyinShiJi))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Adds suoyin-1 when missing, then bubble sorts the list in ascending order. With [4,1],
    /// suoyin 3 adds 2 and gives [1,2,4].
    /// </summary>
    public void SetKaiqiList(int suoyin)
    {
        //曾经并没有存储此suoyin,此时suoyin值为0
        if (!KaiqiSuoyinIsIn(suoyin))
        {
            kaiqiSuoyinList.Add(suoyin-1);
        }

        if (kaiqiSuoyinList.Count <= 1)
        {
            return;
        }

        for(int i = 0; i < kaiqiSuoyinList.Count; i ++)
        {
            for(int j = 0; j < kaiqiSuoyinList.Count - 1; j ++)
            {
                if (kaiqiSuoyinList[j] > kaiqiSuoyinList[j+1])
                {
                    int temp = kaiqiSuoyinList[j];
                    kaiqiSuoyinList[j] = kaiqiSuoyinList[j + 1];
                    kaiqiSuoyinList[j + 1] = temp;
                }
            }
        }
    }
    //2到19
    public int GetKaiqiList(int page)
    {
        return kaiqiSuoyinList.IndexOf(page);
    }
    
	/// <summary>
	/// Adds the given pokemon while the party has fewer than six members; storage is not used.
	/// </summary>
	public bool TakePokemonFromRentOtherPlayer(PokemonData pd)
    {
		if (pokemons.Count < 6)
        {
			pokemons.Add(pd);
			return true;
		}    	
		return false;
	}

    /// <summary>
    /// Replaces the party member at index, which must be an existing slot or RemoveAt throws.
    /// </summary>
    public void ChangeNetPokemons(int index, PokemonData pd)
    {
        pokemons.RemoveAt(index);
        pokemons.Insert(index, pd);
    }
    /// <summary>
    /// Keeps one mapping per index, replacing any earlier value.
    /// </summary>
    public void ToChangePkmIndex(int index, int pkmIdIndex)
    {
        if (changePkmIndex.ContainsKey(index))
        {
            changePkmIndex.Remove(index);
        }
        changePkmIndex.Add(index, pkmIdIndex);
    }

    public List<PokemonData> GetPkmList()
    {
        List<PokemonData> reList = new List<PokemonData>();
        reList.AddRange(pokemonRentList);
        return reList;
    }
    /// <summary>
    /// With false, copies the current party into pokemonRentList. With true, the party becomes a
    /// copy of that snapshot and both the snapshot and changePkmIndex are cleared, so a false call
    /// must come first or the party becomes empty.
    /// </summary>
    public void ResetPokemonBag(bool isTrue)
    {
        if (isTrue)
        {
            pokemons = GetPkmList();
            changePkmIndex.Clear();
            pokemonRentList.Clear();
        }
        else
        {
            pokemonRentList = GetPokemons();
        }
    }

    //祭坛胜利记录
    public void SetCeleBattleWin(int index)
    {
        if (!isCeleBattleWin.ContainsKey(index))
        {
            isCeleBattleWin.Add(index, true);
        }
    }
    public bool GetCeleBattleWin(int index)
    {
        return isCeleBattleWin.ContainsKey(index);
    }
    public void SetCeleBattleFirstWin(int index)
    {
        if (!isCeleBattleFirstWin.ContainsKey(index))
        {
            isCeleBattleFirstWin.Add(index, true);
        }
    }
    /// <summary>
    /// True while the index has not been recorded by SetCeleBattleFirstWin, and false after.
    /// </summary>
    public bool GetCeleBattleFirstWin(int index)
    {
        return !isCeleBattleFirstWin.ContainsKey(index);
    }
}

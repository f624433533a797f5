using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks the counters behind each achievement category, raises a tip when a counter reaches an
/// achievement's totalNum, and writes its state into DataManager's current save on every check.
/// </summary>
public class AchievementTool : MonoSingleton<AchievementTool>
{

    #region 字段
    [HideInInspector]
    public int pmTypeNum;
    [HideInInspector]
    public List<string> pmType;

    [HideInInspector]
    public int pmAttrNum;
    [HideInInspector]
    public List<int> pmAttr;

    [HideInInspector]
    public int superNum;
    [HideInInspector]
    public int highNum;
    [HideInInspector]
    public int ultraNum;
    [HideInInspector]
    //传说宝可梦（本质问题）
    public List<int> superList;
    [HideInInspector]
    public List<int> highList;

    [HideInInspector]
    public int Timespacenum;
    [HideInInspector]
    public int PkmBrawlnum;
    [HideInInspector]
    public int Treefruit;
    [HideInInspector]
    public int TreePkmCount;
    [HideInInspector]
    public int TreeSeeds;

    [HideInInspector]
    public int evolutionNum;
    [HideInInspector]
    //有进化的宝可梦
    public List<PokemonData> evoPMList;

    [HideInInspector]
    public int fullLevelNum;

    [HideInInspector]
    public int maxLevelOne;

    [HideInInspector]
    public int fishPMNum;
    [HideInInspector]
    public int fishPMEvoNum;
    [HideInInspector]
    public int fishPMSuperNum;

    [HideInInspector]
    public int boxNum;

    [HideInInspector]
    public int badgeNum;

    [HideInInspector]
    public int npcNum;

    [HideInInspector]
    public int mainMissionNum;
    [HideInInspector]
    public int branchMissionNum;
    #endregion
    /// <summary>
    /// 成就保存进度的临时总表
    /// </summary>
    [HideInInspector]
    public List<AchiData> achiDataList = new List<AchiData>();
    private DataManager dataMgr;
    private List<Achievement> itemInfoList = new List<Achievement>();

    //成就提示记录标签
    [HideInInspector]
    public bool isLoadTip;
    private void Awake()
    {
        dataMgr = DataManager.I;
        pmType = new List<string>();
        pmAttr = new List<int>();
        superList = new List<int>();
        highList = new List<int>();

        evoPMList = new List<PokemonData>();

        // Plain assignment, so these replace any handler already set on Mission rather than adding
        // to it.
        Mission.mainEnd = CompleteMainMission;
        Mission.sideEnd = CompleteBranchMission;
    }

    #region 成就检查
    /// <summary>
    /// 检查捕获的宝可梦种|每获得一只新的宝可梦就会执行，若为新品种则增加数量
    /// </summary>
    private void CheckPMNum(PokemonData pmData)
    {
        PokemonDataInDB pmInDB = pmData.GetDatabase();
        if (pmInDB == null)
            return;

        // Species are counted per evolve group, so an evolution of a species already recorded does
        // not add to pmTypeNum.
        int id = pmInDB.evolveGroupId;
        for (int i = 0; i < pmType.Count; i++)
        {
            // pmType holds hashIds as strings, so every entry must parse as an int or int.Parse
            // throws. Entries with no database record are skipped rather than matched.
            pmInDB = PokemonMgr.Instance.GetPokemonDataInDB(int.Parse(pmType[i]));
            if (pmInDB == null)
                continue;
            if (pmInDB.evolveGroupId == id)
                return;
        }
        // pmType stores this Pokemon's own hashId, not the group id, while the loop above matches
        // by group.
        if (pmType.IndexOf(pmData.hashId.ToString()) == -1)
        {
            pmType.Add(pmData.hashId.ToString());
            pmTypeNum++;

            ProcessAchi(AchievementMan.Instance.pmNumList, pmTypeNum);
        }
    }
    /// <summary>
    /// 检查捕获的宝可梦属性的数量|每获得一只新的宝可梦属性会执行，如果是新属性则增加数量
    /// </summary>
    private void CheckPMAttr(PokemonData pmData)
    {
        var attr = pmData.GetDatabase().battleAttribute;
        // Counts distinct battleAttribute values. A value already in pmAttr leaves pmAttrNum
        // unchanged.
        if (pmAttr.IndexOf(attr) == -1)
        {
            pmAttr.Add(attr);
            pmAttrNum++;

            ProcessAchi(AchievementMan.Instance.parNumList, pmAttrNum);
        }
    }
    /// <summary>
    /// 检查捕获的稀少与超稀有的宝可梦的数量|每获得一只新的宝可梦都会执行，如果是稀有或超稀有的则增加数量
    /// </summary>
    private void CheckPMRare(PokemonData pmData)
    {
        PkmRare pmRare = pmData.GetDatabase().rare;
        int pmId = pmData.hashId;
        // Only HighRare and SuperRare are tracked here, each deduplicated by hashId in its own
        // list. Any other rarity falls through without change.
        switch (pmRare)      //宝可梦的稀有度
        {
            case PkmRare.HighRare:
                if (highList.IndexOf(pmId) == -1)
                {
                    highNum++;
                    highList.Add(pmId);

                    ProcessAchi(AchievementMan.Instance.highList, highNum);
                }
                break;
            case PkmRare.SuperRare:
                if (superList.IndexOf(pmId) == -1)
                {
                    superNum++;
                    superList.Add(pmId);

                    ProcessAchi(AchievementMan.Instance.superList, superNum);
                }
                break;
        }
    }
    /// <summary>
    /// U级梦检查
    /// </summary>
    private void CheckPMUltra(PokemonData pmData)
    {
        // Unlike the rare lists, no id list is kept here, so ultraNum rises on every call with an
        // UltraRare Pokemon.
        if (pmData.GetDatabase().rare == PkmRare.UltraRare)
        {
            ultraNum++;

            ProcessAchi(AchievementMan.Instance.ultraList, ultraNum);
        }
    }
    /// <summary>
    /// 检查等级
    /// </summary>
    private void CheckPMLevel(PokemonData pmData)
    {
        int level = (int)pmData.lv;
        // maxLevelOne is a high-water mark, so a tip check only runs when a new highest level is
        // reached.
        if (level > maxLevelOne)
        {
            maxLevelOne = level;

            ProcessAchi(AchievementMan.Instance.levelList, maxLevelOne);

        }
    }
    /// <summary>
    /// 检查达到最高等级的宝可梦的数量
    /// </summary>
    private void CheckPMFullLevel(PokemonData pmData)
    {
        int level = (int)pmData.lv;

        // Counts every call with a level of 100 or more. No id list is kept here.
        if (level >= 100)
        {
            fullLevelNum++;

            ProcessAchi(AchievementMan.Instance.fullLevelList, fullLevelNum);
        }
    }
    #endregion

    #region 成就事件动作
    public void FishPM(int aiId)
    {

        var pmMgr = PokemonMgr.Instance;
        var pmAi = pmMgr.GetPokemonAISettings(aiId);
        var pmInDba = pmMgr.GetPokemonDataInDB(pmAi.pokemonId);

        // Each fishing counter only ever goes from 0 to 1, so these achievements can fire only on
        // the first matching catch.
        if (fishPMNum == 0)
        {
            fishPMNum++;

            ProcessAchi(AchievementMan.Instance.fishPMList, fishPMNum);
        }

        var evolved = pmInDba.evolved;
        // Only an evolved value above 1 counts for the evolved-fish achievement.
        if (evolved > 1 && fishPMEvoNum == 0)
        {
            fishPMEvoNum++;

            ProcessAchi(AchievementMan.Instance.fishEvoPMList, fishPMEvoNum);
        }
        if (pmInDba.rare == PkmRare.SuperRare && fishPMSuperNum == 0)
        {
            fishPMSuperNum++;

            ProcessAchi(AchievementMan.Instance.fishSuperPM, fishPMSuperNum);
        }
    }

    /// <summary>
    /// 时空通关后获取成就
    /// </summary>
    public void CatchTimeSpace()
    {
        // Overwritten from the save's maxLayer rather than incremented, so progress follows the
        // deepest layer reached.
        Timespacenum = DataManager.I.currData.tsLayerData.maxLayer;
        ProcessAchi(AchievementMan.Instance.timeSpaceList, Timespacenum);
    }

    public void CatchPkmBrawl()
    {
        // Copied from the save's victory count, not counted here.
        PkmBrawlnum = DataManager.I.currData.PokemonChoasBattleVictoried;
        ProcessAchi(AchievementMan.Instance.PkmBrawlList, PkmBrawlnum);
    }

    public void CatchFruitTree()
    {
        Debug.Log("FruitTree");
        Treefruit++;
        ProcessAchi(AchievementMan.Instance.fruiltTreeList, Treefruit);
    }


    public void CatchPkmTree()
    {
        Debug.Log("PkmTree");
        TreePkmCount++;

        ProcessAchi(AchievementMan.Instance.PkmTreeList, TreePkmCount);
    }

    public void CatchSeedsTree()
    {
        Debug.Log("SeedsTree");
        TreeSeeds++;

        ProcessAchi(AchievementMan.Instance.seedsTreeList, TreeSeeds);
    }

    /// <summary>
    /// 捕获宝可梦
    /// </summary>
    public void CatchPM(PokemonData pmData)
    {
        CheckPMNum(pmData);
        CheckPMAttr(pmData);
        CheckPMRare(pmData);
        CheckPMUltra(pmData);
        CheckPMLevel(pmData);
        CheckPMFullLevel(pmData);
    }

    private void ProcessAchi(List<Achievement> list1, int num)
    {
        // The save is refreshed before any tip check, so the counter change persists even when
        // nothing is unlocked. The lists go in by reference, so later edits to them also show in
        // the saved object.
        DataManager.I.currData.toolData = SaveData();

        foreach (var achiItem in list1)
        {
            // For an achievement with no record yet, this is a default record with every flag
            // false. It is not added to achiDataList.
            var achiData = GetAchiDataByID(achiItem.hashID);

            if(achiData.isGet)
            {
                continue;
            }

            // Skips until the threshold is met. For example, totalNum 10 is skipped at num 9 and
            // passes at num 10.
            if (achiItem.totalNum > num)
            {
                continue;
            }

            if (achiData.isTip)
            {
                continue;
            }

            if (achiData.isShow)
            {
                continue;
            }

            // Marked as tipped before it is stored, so later counter rises do not queue the same
            // tip again.
            achiItem.isTip = true;
            AddAchiData(achiItem);
            LoadTipUI(achiItem);

            // The main panel's mark is refreshed only while it exists and is active.
            if (Panel_Main.Instance != null)
            {
                if (Panel_Main.Instance.isActiveAndEnabled)
                {
                    Panel_Main.Instance.SetAchiMarkState();
                }
            }
        }

    }

    /// <summary>
    /// 宝可梦进化
    /// </summary>
    public void EvolutionPM(PokemonData pmData)
    {
        CheckPMNum(pmData);
        CheckPMAttr(pmData);
        CheckPMRare(pmData);
    }

    /// <summary>
    /// 宝可梦升级
    /// </summary>
    public void UpLevelPM(PokemonData pmData)
    {
        CheckPMNum(pmData);
        CheckPMAttr(pmData);
        CheckPMRare(pmData);
        CheckPMLevel(pmData);
        CheckPMFullLevel(pmData);

    }

    /// <summary>
    /// 完成支线任务
    /// </summary>
    public void CompleteBranchMission()
    {
        branchMissionNum++;

        ProcessAchi(AchievementMan.Instance.bracnchList, branchMissionNum);
    }

    /// <summary>
    /// 完成主线任务
    /// </summary>
    public void CompleteMainMission()
    {
        mainMissionNum++;

        ProcessAchi(AchievementMan.Instance.mainList, mainMissionNum);
    }
    /// <summary>
    /// 获得道馆徽章
    /// </summary>
    public void GetBadge(int item_id)
    {
        // Item ids that count as badges. The same ids appear in ChooseAchievementType and must be
        // kept in step.
        List<int> idList = new List<int> { 3029, 3030, 3031, 3032, 3100,3102, 3103 ,3162};
        if (idList.IndexOf(item_id) != -1)
        {
            badgeNum++;

            ProcessAchi(AchievementMan.Instance.badgeList, badgeNum);
        }
    }
    /// <summary>
    /// 打开宝箱
    /// </summary>
    public void GetBox()
    {
        boxNum++;
        ProcessAchi(AchievementMan.Instance.boxList, boxNum);

    }
    /// <summary>
    /// 打败NPC
    /// </summary>
    public void GetNPC()
    {
        npcNum++;

        ProcessAchi(AchievementMan.Instance.npcList, npcNum);
    }

    public void AddAchiData(Achievement achiItem)
    {
        // Updates the record with the same hashID if there is one. Otherwise it appends a new
        // record, so each id appears at most once.
        for (int i = 0; i < achiDataList.Count; i++)
        {
            if (achiDataList[i].hashID == achiItem.hashID)
            {
                achiDataList[i].isGet = achiItem.isGet;
                achiDataList[i].isTip = achiItem.isTip;
                achiDataList[i].curNum = achiItem.curNum;

                return;
            }
        }

        AchiData data = new AchiData
        {
            hashID = achiItem.hashID,
            isGet = achiItem.isGet,
            isTip = achiItem.isTip,
            curNum = achiItem.curNum,
        };
        achiDataList.Add(data);
    }

    public AchiData GetAchiDataByID(int achiID)
    {
        foreach (var achiData in achiDataList)
        {
            if(achiData.hashID == achiID)
            {
                return achiData;
            }
        }

        // A throwaway default that achiDataList does not keep. Writing to it does not persist.
        return new AchiData() { hashID = achiID};
    }

    /// <summary>
    /// 加载成就提示表
    /// </summary>
    private void LoadTipUI(Achievement item)
    {
        itemInfoList.Add(item);
        // Items are queued, and only one DelayShow coroutine is started while isLoadTip is true.
        // Tips raised meanwhile join the same list that DelayShow hands to the tip panel.
        if (!isLoadTip)
        {
            isLoadTip = true;
            StartCoroutine(DelayShow());
        }
    }

    /// <summary>
    /// 根据不同的达成条件把achievement里的totalnum和tool的同类数字进行计算，获取当前数字进度
    /// </summary>
    public int ChooseAchievementType(Achievement achievement)
    {
        int curnNum = 0;
        switch (achievement.pmType)
        {
            case AchiDetailsType.pmNum:
                curnNum = AchievementTool.Instance.pmTypeNum;
                break;
            case AchiDetailsType.parNum:
                curnNum = AchievementTool.Instance.pmAttrNum;
                break;
            case AchiDetailsType.high:
                curnNum = AchievementTool.Instance.highNum;
                break;
            case AchiDetailsType.super:
                curnNum = AchievementTool.Instance.superNum;
                break;
            case AchiDetailsType.ultra:
                curnNum = AchievementTool.Instance.ultraNum;
                break;
            case AchiDetailsType.level:
                curnNum = AchievementTool.Instance.maxLevelOne;
                break;
            case AchiDetailsType.evolutionNum:
                curnNum = AchievementTool.Instance.evolutionNum;
                break;
            case AchiDetailsType.fullLevel:
                curnNum = AchievementTool.Instance.fullLevelNum;
                break;
            case AchiDetailsType.badgeNum:
                //徽章手动判定
                int[] idarray = { 3029, 3030, 3031, 3032, 3100,3102, 3103 ,3162};

                int badgeTempNum = 0;
                for (int i = 0; i < 8; i++)
                {
                    bool isHaveItem = HaveItem(idarray[i]);
                    if (isHaveItem)
                    {
                        badgeTempNum++;
                    }
                }
                AchievementTool.Instance.badgeNum = badgeTempNum;
                curnNum = AchievementTool.Instance.badgeNum;
                break;
            case AchiDetailsType.pmFish:
                curnNum = AchievementTool.Instance.fishPMNum;
                break;
            case AchiDetailsType.pmFishEvo:
                curnNum = AchievementTool.Instance.fishPMEvoNum;
                break;
            case AchiDetailsType.pmFishSuper:
                curnNum = AchievementTool.Instance.fishPMSuperNum;
                break;
            case AchiDetailsType.box:
                curnNum = AchievementTool.Instance.boxNum;
                break;
            case AchiDetailsType.npc:
                curnNum = AchievementTool.Instance.npcNum;
                break;
            case AchiDetailsType.mainMission:
                // This achievement reads one mission's state instead of the main-mission counter.
                // Progress is 1 when mission 1089 has state 3 or higher, and 0 when it is lower or
                // not in the list.
                if (achievement.hashID == 5065)
                {
                    var missionList = DataManager.I.currData.missions;
                    int listCount = missionList.Count;
                    for (int i = 0; i < listCount; i++)
                    {
                        var missionItem = missionList[i];
                        if (missionItem.hashId == 1089)
                        {
                            if (missionItem.state >= 3)
                            {
                                curnNum = 1;
                            }
                            else
                            {
                                curnNum = 0;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    curnNum = AchievementTool.Instance.mainMissionNum;
                }

                break;
            case AchiDetailsType.branchMission:
                curnNum = AchievementTool.Instance.branchMissionNum;
                break;
            case AchiDetailsType.temporal:
                curnNum = AchievementTool.Instance.Timespacenum;
                break;
            case AchiDetailsType.Fruittrees:
                curnNum = AchievementTool.Instance.Treefruit;
                break;
            case AchiDetailsType.FruitPkm:
                curnNum = AchievementTool.Instance.TreePkmCount;
                break;
            case AchiDetailsType.TreeSeeds:
                curnNum = AchievementTool.Instance.TreeSeeds;
                break;
            case AchiDetailsType.PkmBrawl:
                curnNum = AchievementTool.Instance.PkmBrawlnum;
                break;

            default:
                break;
        }
        return curnNum;
    }

    /// <summary>
    /// 通过id查看背包是否有物品(徽章算法所需)
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private bool HaveItem(int id)
    {
        // Only a positive amount counts as owning the item.
        return dataMgr.currData.GetItemAmount(id, false) > 0;
    }

    /// <summary>
    /// 检查是否有成就
    /// </summary>
    public bool CheckAchievementState(List<List<Achievement>> list)
    {
        bool state = false;

        int listCount = list.Count;
        for (int i = 0; i < listCount; i++)
        {
            var itemList = list[i];
            for (int j = 0; j < itemList.Count; j++)
            {
                var num = AchievementTool.Instance.ChooseAchievementType(itemList[j]);

                if (num >= itemList[j].totalNum && !itemList[j].isGet)
                {
                    if (itemList[j].isShow == 1)
                    {
                        state = true;
                    }
                }
            }
        }
        return state;
    }

    private System.Collections.IEnumerator DelayShow()
    {
        // Polls every 2 seconds until the control panel is active and neither the tutorial nor the
        // capture tip is open. It then loads the tip panel once and stops.
        while (true)
        {
            if (Panel_Control.Instance != null && Panel_Control.Instance.isActiveAndEnabled)
            {
                if (UIOperationTutorial.Instance == null && UICapturedTip.Instance == null)
                {
                    GameUIControl.Instance.LoadUINP(GameUIType.Panel_AchievementTip, (gu) =>
                    {
                        UiAchievementTip tipUI = gu.GetComponent<UiAchievementTip>();
                        if (tipUI != null)
                        {
                            tipUI.Show(itemInfoList);
                        }
                    });

                    break;
                }
            }

            yield return (new WaitForSeconds(2));
        }
    }
    #endregion

    #region 读取数据

    /// <summary>
    /// 保存数据
    /// </summary>
    public AchiToolData SaveData()
    {
        AchiToolData atd = new AchiToolData
        {
            pmTypeNum = pmTypeNum,
            pmType = pmType,
            pmAttrNum = pmAttrNum,
            pmAttr = pmAttr,
            superNum = superNum,
            highNum = highNum,
            ultraNum = ultraNum,
            superList = superList,
            highList = highList,
            evolutionNum = evolutionNum,
            evoPMList = evoPMList,
            fullLevelNum = fullLevelNum,
            maxLevelOne = maxLevelOne,
            badgeNum = badgeNum,
            boxNum = boxNum,
            npcNum = npcNum,
            fishPMNum = fishPMNum,
            fishPMEvoNum = fishPMEvoNum,
            fishPMSuperNum = fishPMSuperNum,
            mainMissionNum = mainMissionNum,
            branchMissionNum = branchMissionNum,
            timespcae = Timespacenum,
            pkmBrawl= PkmBrawlnum,
            Treefruit = Treefruit,
            TreeSeed = TreeSeeds,
            TreePkm = TreePkmCount
        };
        return atd;
    }

    public void LoadData(AchiToolData atd)
    {
        pmTypeNum = atd.pmTypeNum;
        // The saved lists replace the ones created in Awake. They must be non-null, or later
        // IndexOf and Add calls throw.
        pmType = atd.pmType;
        pmAttrNum = atd.pmAttrNum;
        pmAttr = atd.pmAttr;
        superNum = atd.superNum;
        highNum = atd.highNum;
        ultraNum = atd.ultraNum;
        superList = atd.superList;
        highList = atd.highList;
        evolutionNum = atd.evolutionNum;
        evoPMList = atd.evoPMList;
        fullLevelNum = atd.fullLevelNum;
        maxLevelOne = atd.maxLevelOne;
        badgeNum = atd.badgeNum;
        boxNum = atd.boxNum;
        npcNum = atd.npcNum;
        fishPMNum = atd.fishPMNum;
        fishPMEvoNum = atd.fishPMEvoNum;
        fishPMSuperNum = atd.fishPMSuperNum;
        mainMissionNum = atd.mainMissionNum;
        branchMissionNum = atd.branchMissionNum;
        Timespacenum = atd.timespcae;
        PkmBrawlnum = atd.pkmBrawl;
        Treefruit= atd.Treefruit;
        TreePkmCount= atd.TreePkm;
        TreeSeeds= atd.TreeSeed;
    }



    /// <summary>
    /// Snapshot of every counter and list, written to the save by ProcessAchi through SaveData.
    /// </summary>
    [Serializable]
    public class AchiToolData
    {
        public int pmTypeNum;
        public List<string> pmType;

        public int pmAttrNum;
        public List<int> pmAttr;

        public int superNum;
        public int highNum;
        public int ultraNum;
        public List<int> superList;
        public List<int> highList;

        public int evolutionNum;
        public List<PokemonData> evoPMList;

        public int fullLevelNum;

        public int maxLevelOne;

        public int fishPMNum;
        public int fishPMEvoNum;
        public int fishPMSuperNum;

        public int boxNum;
        public int Treefruit;
        public int TreePkm;
        public int TreeSeed;

        public int badgeNum;

        public int npcNum;

        public int timespcae;
        public int pkmBrawl;
        public int mainMissionNum;
        public int branchMissionNum;
    }

    [Serializable]
    public class AchiData
    {
        public bool isGet = false;
        public bool isTip = false;
        public int hashID;
        public int curNum;
        /// <summary>
        /// A bool here, while CheckAchievementState compares Achievement.isShow to 1.
        /// </summary>
        public bool isShow;
    }
    #endregion

}

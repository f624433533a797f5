/*
 * Loads an asset of achievement definitions once as a lazy singleton, then merges saved progress
 * into new copies of those definitions. Instance loads the asset and passes the current save data
 * to CloneAndRefreshAchiList. That method copies each definition, matches progress by hashID, then
 * calls FilterPmType to rebuild the category lists from the copies. Progress is written to the
 * copies, not to the serialized definitions, and lookups read the copies.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class AchievementMan : ScriptableObject
{
    /// <summary>
    /// Stays null if the asset load fails, so the next access tries to load it again.
    /// </summary>
    private static AchievementMan _instance;
    /**"宝可主" */
    public List<List<Achievement>> pmList;
    public List<Achievement> pmNumList;
    public List<Achievement> parNumList;
    public List<Achievement> highList;
    public List<Achievement> superList;
    public List<Achievement> ultraList;
    public List<Achievement> levelList;
    public List<Achievement> fullLevelList;
    public List<Achievement> fruiltTreeList;
    public List<Achievement> seedsTreeList;
    /**"宝可梦"果实树 */
    public List<Achievement> PkmTreeList;
    /**"时间空间"层数 */
    public List<Achievement> timeSpaceList;
    /**"全能遭遇战"战胜数量 */
    public List<Achievement> PkmBrawlList;

    /**"事件"*/
    public List<List<Achievement>> eventList;
    public List<Achievement> fishPMList;
    public List<Achievement> fishEvoPMList;
    public List<Achievement> fishSuperPM;
    public List<Achievement> boxList;

    /**"战斗"*/
    public List<List<Achievement>> fightList;
    public List<Achievement> npcList;
    public List<Achievement> badgeList;

    /**"任务"*/
    public List<List<Achievement>> missionList;
    public List<Achievement> mainList;
    public List<Achievement> bracnchList;

    /// <summary>
    /// Authored definitions saved with the asset; AddAchi appends here.
    /// </summary>
    [SerializeField]
    private List<Achievement> achiList = new List<Achievement>();
    /// <summary>
    /// Null until CloneAndRefreshAchiList first runs; AllList and GetAchiByHashID read this list.
    /// </summary>
    private List<Achievement> cloneAchilist;

    public AchievementMan() { }

    public static AchievementMan Instance
    {
        get
        {
            // Resources.Load returns null when no asset named "AchievementMan" is in a Resources
            // folder; then nothing is refreshed and null is returned.
            if (_instance == null)
            {
                _instance = Resources.Load<AchievementMan>("AchievementMan");
                if (_instance != null)
                {  
                    // DataManager.I.currData must already be loaded when Instance is first read.
                    _instance.CloneAndRefreshAchiList(DataManager.I.currData.achiDataList);
                }
            }

            return _instance;
        }
    }

    public void CloneAndRefreshAchiList(List<AchievementTool.AchiData> achiDataList)
    {
        cloneAchilist = new List<Achievement>();

        // A local copy lets GetAchiData remove matched records without shrinking the save data's
        // own list.
        var cloneAchiDataList = new List<AchievementTool.AchiData>();
        for (int i = 0; i < achiDataList.Count; i++)
        {
            cloneAchiDataList.Add(achiDataList[i]);
        }

        for (int i = 0; i < achiList.Count; i++)
        {
            Achievement achi = achiList[i];
            Achievement cloneAchi = new Achievement();
            cloneAchi.CloneSelf(achi);

            // Matched records are removed, so each saved record is used at most once. For example,
            // if two definitions share hashID 7, only the first gets the saved progress and the
            // second keeps its cloned values.
            AchievementTool.AchiData achiData = GetAchiData(cloneAchi.hashID, cloneAchiDataList);
            // With no saved record, isGet, isTip and curNum keep whatever CloneSelf gave them.
            if(achiData != null)
            {
                cloneAchi.isGet = achiData.isGet;
                cloneAchi.isTip = achiData.isTip;
                cloneAchi.curNum = achiData.curNum;
            }

            cloneAchilist.Add(cloneAchi);
        }

        // Every refresh creates new category lists, so any list reference taken before the refresh
        // no longer matches the copies.
        FilterPmType();
    }

    private AchievementTool.AchiData GetAchiData(int hashID, List<AchievementTool.AchiData> cloneAchiDataList)
    {
        for (int i = 0; i < cloneAchiDataList.Count; i++)
        {
            AchievementTool.AchiData cloneAchiData = cloneAchiDataList[i];
            if(cloneAchiData.hashID == hashID)
            {
                // Removing the match also shortens the search for the definitions that follow.
                cloneAchiDataList.RemoveAt(i);

                return cloneAchiData;
            }
        }

        return null;
    }

    private void FilterPmType()
    {
        pmNumList = GetAchisByPMType(AchiDetailsType.pmNum);
        parNumList = GetAchisByPMType(AchiDetailsType.parNum);
        highList = GetAchisByPMType(AchiDetailsType.high);
        superList = GetAchisByPMType(AchiDetailsType.super);
        ultraList = GetAchisByPMType(AchiDetailsType.ultra);
        levelList = GetAchisByPMType(AchiDetailsType.level);
        fullLevelList = GetAchisByPMType(AchiDetailsType.fullLevel);
        // Each group's inner lists keep the order written here, so an index into pmList,
        // fightList, missionList or eventList depends on this order.
        pmList = new List<List<Achievement>> { pmNumList, parNumList, highList, superList, ultraList, levelList, fullLevelList };

        npcList = GetAchisByPMType(AchiDetailsType.npc);
        badgeList = GetAchisByPMType(AchiDetailsType.badgeNum);
        timeSpaceList = GetAchisByPMType(AchiDetailsType.temporal);
        PkmBrawlList = GetAchisByPMType(AchiDetailsType.PkmBrawl);
        fightList = new List<List<Achievement>> { npcList, badgeList,timeSpaceList,PkmBrawlList};

        mainList = GetAchisByPMType(AchiDetailsType.mainMission);
        bracnchList = GetAchisByPMType(AchiDetailsType.branchMission);
        missionList = new List<List<Achievement>> { mainList, bracnchList };

        fishPMList = GetAchisByPMType(AchiDetailsType.pmFish);
        fishEvoPMList = GetAchisByPMType(AchiDetailsType.pmFishEvo);
        fishSuperPM = GetAchisByPMType(AchiDetailsType.pmFishSuper);
        boxList = GetAchisByPMType(AchiDetailsType.box);
        fruiltTreeList = GetAchisByPMType(AchiDetailsType.Fruittrees);
        seedsTreeList = GetAchisByPMType(AchiDetailsType.TreeSeeds);
        PkmTreeList = GetAchisByPMType(AchiDetailsType.FruitPkm);
        eventList = new List<List<Achievement>> { fishPMList, fishEvoPMList, fishSuperPM, boxList, fruiltTreeList ,seedsTreeList, PkmTreeList};
    }

    public List<Achievement> AllList()
    {
        return cloneAchilist;
    }

    /// <summary>
    /// The local achiList hides the field. This filters the copies, not the definitions, and keeps
    /// their order; a type not requested in FilterPmType appears only in AllList.
    /// </summary>
    private List<Achievement> GetAchisByPMType(AchiDetailsType _type)
    {
        List<Achievement> achiList = new List<Achievement>();
        for (int i = 0; i < cloneAchilist.Count; i++)
        {
            if(cloneAchilist[i].pmType == _type)
            {
                achiList.Add(cloneAchilist[i]);
            }
        }

        return achiList;
    }

    /// <summary>
    /// Linear search of the copies that returns the first match, or null if none matches.
    /// </summary>
    public Achievement GetAchiByHashID(int hashID)
    {
        foreach (var achiItem in cloneAchilist)
        {
            if (achiItem.hashID == hashID)
            {
                return achiItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Only the definitions change here; the copies and category lists show the new entry after the
    /// next CloneAndRefreshAchiList.
    /// </summary>
    public void AddAchi(Achievement achi)
    {
        achiList.Add(achi);
    }
}

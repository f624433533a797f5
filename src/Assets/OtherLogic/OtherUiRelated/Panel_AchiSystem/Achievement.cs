using System;
using System.Collections.Generic;

// One achievement (a row of AchievementMan): what it counts up to, its awards, and the player's progress.
[Serializable]
public class Achievement
{
    public int hashID;
    public AchiDetailsType pmType;
    public int totalNum;
    public int curNum;
    public bool isGet;
    public bool isTip;
    /// <summary>1: listed in the achievement panel, 0: hidden.</summary>
    public int isShow;
    public string awardIcon;
    public string awardName;
    public string content;
    public List<int> awardIDList = new List<int>();
    public List<int> amountList = new List<int>();

    public void CloneSelf(Achievement other)
    {
        hashID = other.hashID;
        pmType = other.pmType;
        totalNum = other.totalNum;
        curNum = other.curNum;
        isGet = other.isGet;
        isTip = other.isTip;
        isShow = other.isShow;
        awardIcon = other.awardIcon;
        awardName = other.awardName;
        content = other.content;
        awardIDList = new List<int>(other.awardIDList);
        amountList = new List<int>(other.amountList);
    }
}

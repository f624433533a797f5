/*
 * Serializable data for interactive map objects: each area groups objects by map and game area,
 * and each object holds its default tile, state, display settings and event entries for
 * MutableObjControl.
 */
using System.Collections.Generic;

[System.Serializable]
public class MutableObjData
{
    public MapAreaType mapArea;
    public List<MutableObjArea> areaDatas;
}

[System.Serializable]
public class MutableObjArea
{
    public MapAreaType mapArea;
    public GameAreaType gameArea;
    public List<MutableObjBase> mutObjList;
}

[System.Serializable]
public class MutableObjBase
{
    public MutObjType mType;
    public int defX;
    public int defY;
    public int taskID;          // 任务id
    public int itemID;
    public int amount;
    public int idInArea;        // 在该游戏区域内的id
    public int showType;        // 0表示正常显示，1表示高亮任务
    public int mState;
    public bool bTrigger;
    public string defShow;
    public bool flipX;
    public bool flipY;
    public string assetType;
    public float depthOffset;
    public List<MOEventData> eventDatas;

    public string GetShowImgName()
    {
        // Task objects build the sprite name from showType, so showType 0 gives "Task1"; other
        // types use defShow, or an empty string when it is unset.
        if (mType == MutObjType.Task)
            return "Task" + (showType + 1);
        else if (!string.IsNullOrEmpty(defShow))
            return defShow;
        else
            return string.Empty;
    }
}

[System.Serializable]
public class MOEventData
{
    /// <summary>
    /// An entry runs only while the object's state equals handleState.
    /// </summary>
    public int handleState;
    public string mType;
    public MOEventHandleType handleType;
    public MoHandleType actionType;
    public string handleData;
    public int toState;         // 到什么状态
    public bool showAction;
}

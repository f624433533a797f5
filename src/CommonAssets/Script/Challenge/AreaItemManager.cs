/*
 * Holds area definitions in a ScriptableObject asset loaded from Resources as "AreaDataMgr".
 * AreaItemManager loads it once in Init and forwards type lookups to it, so Init must run before
 * any lookup. AreaItem builds a display name by localizing nameKey and filling in the player or
 * rival name.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class AreaItem
{
    public string Id;
    public GameAreaType type = GameAreaType.Undefined;
    public string nameKey;
    const string PlayerNameKey = "#1#";
    const string RivalNameKey = "#2#";
    public  string GetAreaName()
    {
        string str = Localization.Get(nameKey);
        // Only one placeholder is replaced: if both appear, only the player name one is filled in.
        if (str.Contains(PlayerNameKey))
        {
            str = str.Replace(PlayerNameKey, DataManager.I.currData.playerName);
        }
        else if (str.Contains(RivalNameKey))
        {
            str = str.Replace(RivalNameKey, DataManager.I.currData.rivalName);
        }
        return str;
    }

}
public class AreaItemManager : MonoSingleton<AreaItemManager>
{
    AreaDataMgr dataMgr;
    public GameAreaType AlreadyShow{ get;  private set; }

    public void Init()
    {
        if (dataMgr == null)
        {
            dataMgr = Resources.Load<AreaDataMgr>("AreaDataMgr");
        }
    }

    public AreaItem GetAreItem(GameAreaType type)
    {
        return dataMgr.GetAreItem(type);
    }
    
    public bool IsExistArea(GameAreaType type)
    {
        return dataMgr.IsExistArea(type);
    }

    public string GetAreaName(GameAreaType type)
    {
       return dataMgr.GetAreaName(type,AlreadyShow);
    }
}
public class AreaDataMgr : ScriptableObject
{
    [SerializeField]
    List<AreaItem> itemList;

    /// <summary>
    /// Linear search that returns the first entry with the given type, or null when none matches.
    /// </summary>
    public AreaItem GetAreItem(GameAreaType type)
    {
        foreach(AreaItem item in itemList)
        {
            if(item.type==type)
            {
                return item;
            }
        }
        return null;
    }
    
    /// <summary>
    /// 根据type 解析出本地化区域名称
    /// </summary>
    public string GetAreaName(GameAreaType type, GameAreaType altype)
    {
        // Returns the localized name of the first entry with the given type, or an empty string
        // when none matches.
        foreach (AreaItem item in itemList)
        {
            if (item.type == type)
            {
                altype = type;
                return item.GetAreaName();
            }
        }
        return string.Empty;
    }
    
    /// <summary>
    /// 是否存在指定区域
    /// </summary>
    public bool IsExistArea(GameAreaType type)
    {
        foreach (AreaItem item in itemList)
        {
            if (item.type == type)
            {
                return true;
            }
        }
        return false;
    }
}

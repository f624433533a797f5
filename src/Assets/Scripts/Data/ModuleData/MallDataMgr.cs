/*
 * Asset-backed shop table with linear-scan lookups by group, item id or hash id. Lookups return
 * the stored Mall instances directly, so changes made by callers persist in the loaded asset.
 * Single lookups return null on no match, and list lookups return an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
public class MallDataMgr : ScriptableObject
{
    [SerializeField]
    private List<Mall> mallList;

    /// <summary>
    /// Builds a new list on each call, keeping the table's order; an empty list means no entries in
    /// that group.
    /// </summary>
    public List<Mall> GetMallsByGroup(Mall.GroupType type)
    {

        List<Mall> result = new List<Mall>();
        for (int i = 0, count = mallList.Count; i < count; i++)
        {
            if (mallList[i].group == type)
            {
                result.Add(mallList[i]);
            }
        }
        return result;
    }
    /// <summary>
    /// When several entries share an item id, only the first in table order is returned; use
    /// GetMallsByItemId to get all of them.
    /// </summary>
    public Mall GetMallByItemId(int itemId)
    {
        for (int i = 0, count = mallList.Count; i < count; i++)
        {
            Mall mall = mallList[i];
            if (mall.itemId == itemId)
            {
                return mall;
            }
        }
        return null;
    }
    /// <summary>
    /// Collects every entry for the item, in table order.
    /// </summary>
    public List<Mall> GetMallsByItemId(int itemId)
    {
        List<Mall> result = new List<Mall>();
        for (int i = 0, count = mallList.Count; i < count; i++)
        {
            Mall mall = mallList[i];
            if (mall.itemId == itemId)
            {
                result.Add(mall);
            }
        }

        return result;
    }
    /// <summary>
    /// 商品
    /// </summary>
    /// <param name="mallId">商城Id</param>
    public Mall GetMallByHashId(int mallId)
    {
        for (int i = 0, count = mallList.Count; i < count; i++)
        {
            Mall mall = mallList[i];
            if (mall.hashId == mallId)
            {
                return mall;
            }
        }
        return null;
    }
}

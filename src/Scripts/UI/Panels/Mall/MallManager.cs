/*
 * Keeps the MallDataMgr asset loaded from Resources and answers mall queries from it; Init must
 * run before either query, because both read dataMgr directly.
 */
using System.Collections.Generic;
using UnityEngine;

// The mall's goods: the MallDataMgr table (Resources "MallDataMgr") and the items it sells.
public class MallManager : MonoSingleton<MallManager>
{
    private MallDataMgr dataMgr;

    public void Init()
    {
        if (dataMgr == null)
        {
            dataMgr = Resources.Load<MallDataMgr>("MallDataMgr");
        }
    }

    public List<Item> GetItemsByGroup(Mall.GroupType type)
    {
        List<Item> result = new List<Item>();
        List<Mall> malls = dataMgr.GetMallsByGroup(type);
        for (int i = 0; i < malls.Count; i++)
        {
            Item item = malls[i].GetItem();
            // A row whose GetItem gives null is left out, so the list can be shorter than the
            // group.
            if (item != null)
            {
                result.Add(item);
            }
        }
        return result;
    }

    public Mall GetMallByItemId(int itemId)
    {
        return dataMgr.GetMallByItemId(itemId);
    }
}

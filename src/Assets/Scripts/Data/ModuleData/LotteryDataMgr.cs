/*
 * Asset-backed table of lottery boxes; lookups hand out clones so callers cannot alter the stored
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class LotteryDataMgr : ScriptableObject
{
    [SerializeField]
    private List<Lottery_box> boxlist;

    /// <summary>
    /// Returns a clone of the first box with this id, or null when none matches.
    /// </summary>
    public Lottery_box GetBox(int id)
    {
        int count = boxlist.Count;
        for (int i = 0; i < count; i++)
        {
            if (boxlist[i].id == id)
                return boxlist[i].Clone();
        }
        return null;
    }
}

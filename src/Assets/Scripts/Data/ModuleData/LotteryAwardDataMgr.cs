/*
 * Asset-backed table of lottery prizes, filtered by prize pool id on request.
 */
using UnityEngine;
using System.Collections.Generic;
public class LotteryAwardDataMgr : ScriptableObject
{
    [SerializeField]
    private List<LotteryAward> awardList;

    /// <summary>
    /// Linear scan; collects the stored instances themselves, not clones, so edits to the result
    /// change the asset data; returns an empty list when nothing matches.
    /// </summary>
    public List<LotteryAward> GetLotteryAward(int boxAwardId)
    {
        int count = awardList.Count;
        List<LotteryAward> result = new List<LotteryAward>();
        for (int i = 0; i < count; i++)
        {
            if (awardList[i].boxAwardId == boxAwardId)
                result.Add(awardList[i]);
        }
        return result;
    }
}

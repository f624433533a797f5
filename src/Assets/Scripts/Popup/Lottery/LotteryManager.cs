using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton entry point for lottery data; Init loads both data assets from Resources once, and it
/// must run before GetBox or GetLotteryAward.
/// </summary>
public class LotteryManager : MonoSingleton<LotteryManager> {
    private LotteryDataMgr dataMgr;
    private LotteryAwardDataMgr awardDataMgr;

    public void Init()
    {
        if (dataMgr == null)
        {
            dataMgr = Resources.Load<LotteryDataMgr>("LotteryDataMgr");
        }
        if (awardDataMgr == null)
        {
            awardDataMgr = Resources.Load<LotteryAwardDataMgr>("LotteryAwardDataMgr");
        }
    }

    /// <summary>
    /// Returns a clone, or null for an unknown id.
    /// </summary>
    public Lottery_box GetBox(int id)
    {
        return dataMgr.GetBox(id);
    }
    /// <summary>
    /// Returns the shared award instances for the pool, or an empty list.
    /// </summary>
    public List<LotteryAward> GetLotteryAward(int boxAwardId) 
    {
        return awardDataMgr.GetLotteryAward(boxAwardId);
    }
}

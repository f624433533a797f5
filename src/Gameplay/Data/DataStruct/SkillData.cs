/*
 * Tracks one skill's remaining uses against a maximum read from SkillDataMgr by hashId. The
 * maximum is cached in a private field on first need. Every change to times is clamped to the
 * range 0 to MaxTimes.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillData
{
    /// <summary>
    /// 攻击标识ID，与攻击库中的HashId一致
    /// </summary>
    public int hashId;

    /// <summary>
    /// 剩余使用次数
    /// </summary>
    public int times;

    /// <summary>
    /// 最大使用次数缓存
    /// </summary>
    int maxTimes;

    public SkillDataInDB GetDatabase()
    {
        return SkillDataMgr.Instance.GetData(hashId);
    }

    /// <summary>
    /// 回满攻击次数
    /// </summary>
    public void ResetTimes()
    {
        times = MaxTimes();
    }

    /// <summary>
    /// 是否已达最大次数上限
    /// </summary>
    public bool IsMaxTimes()
    {
        return this.times == MaxTimes();
    }

    /// <summary>
    /// 当前剩余PP
    /// </summary>
    public int Times()
    {
        return this.times;
    }

    /// <summary>
    /// 卡片最大PP值
    /// </summary>
    public int MaxTimes()
    {
        // A cached value of 0 or less counts as not loaded, so the first call queries the
        // database. If the database maximum itself is 0, the lookup repeats on every call.
        if (maxTimes <= 0)
        {
            maxTimes = GetDatabase().times;
        }
        return maxTimes;
    }

    /// <summary>
    /// 改变次数
    /// </summary>
    /// <param name="amount"></param>
    public int ChangTimes(int amount)
    {
        if (amount != 0)
        {
            // Example: times 3, max 10 and amount -5 give -2, which is clamped to 0. An amount of
            // 0 skips the clamp and returns times unchanged.
            times = Mathf.Clamp(times + amount, 0, MaxTimes());
        }
        return times;
    }

    /// <summary>
    /// 设置次数
    /// </summary>
    /// <param name="toTimes"></param>
    public int SetTimes(int toTimes)
    {
        times = Mathf.Clamp(toTimes, 0, MaxTimes());
        return times;
    }

    public SkillData Clone()
    {
        var skd = new SkillData();
        // Only hashId and times are copied. The clone's cached maximum starts at 0 and is reloaded
        // from the database when first needed.
        skd.hashId = this.hashId;
        skd.times = this.times;
        return skd;
    }

    public override string ToString()
    {
        // Formats as remaining/maximum, for example "7/10".
        return string.Format("{0}/{1}", Times(), MaxTimes());
    }

}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗胜利后被击败精灵的掉落 (Resources "BattlePMFallAward")
/// </summary>
public class BattlePMFallAward : ScriptableObject
{
    [SerializeField]
    private List<PMFallAward> awards = new List<PMFallAward>();

    private static BattlePMFallAward _instance;
    private static List<int> fallIds = new List<int>();
    private static List<int> fallAmounts = new List<int>();

    public static BattlePMFallAward Instance
    {
        get
        {
            if (_instance == null)
                _instance = Resources.Load<BattlePMFallAward>("BattlePMFallAward");
            return _instance;
        }
    }

    /// <summary> 按几率抽取被击败的敌方精灵的掉落 </summary>
    public static void GetPMAward(BattleResult result, List<BattlePkm> enemies)
    {
        Roll(enemies, true);
    }

    private static void Roll(List<BattlePkm> enemies, bool deadOnly)
    {
        fallIds.Clear();
        fallAmounts.Clear();
        foreach (BattlePkm pkm in enemies)
        {
            if (deadOnly && !pkm.deaded)
                continue;
            foreach (PMFallAward a in Instance.awards)
            {
                if (a.pkmId == pkm.hashId && UnityEngine.Random.Range(0, 100) < a.odds)
                {
                    fallIds.Add(a.awardId);
                    fallAmounts.Add(a.amount);
                }
            }
        }
    }

    /// <summary> 发放抽到的掉落并弹出奖励提示 </summary>
    public static void PMFallAwards(BattleResult result)
    {
        MissionManager mgr = MonoSingleton<MissionManager>.Instance;
        mgr.ApplyAwards(fallIds, fallAmounts);
        for (int i = 0; i < fallIds.Count; i++)
        {
            MissionAward award = mgr.GetAward(fallIds[i]);
            if (award != null)
                MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(fallAmounts[i], award.icon, Localization.Get(award.titleKey));
        }
        result.awardIds.AddRange(fallIds);
        result.awardAmounts.AddRange(fallAmounts);
    }

    /// <summary> 副本胜利: 按几率获得本关(GameData.guanqia)的奖励, 与扫荡相同 </summary>
    public static void CopyBossFallAwards(List<BattlePkm> selfPkms)
    {
        GameData data = DataManager.I.currData;
        CopyBossData boss = CopyBossDataMgr.Instance.GetAwardDataMgr()[data.guanqia];
        for (int i = 0; i < boss.addAwardIdList.Count; i++)
        {
            if (UnityEngine.Random.Range(0, 100) > boss.awardGailvList[i])
                continue;
            int id = boss.addAwardIdList[i];
            int count = boss.awardCountList[i];
            if (id == 4001)
                data.ChangeGold(count);
            else if (id == 4002)
                data.exp2 += count;
            else
                data.UpdateItemAmount(id, count);
            MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(count, boss.awardIconList[i], boss.awardNameList[i]);
        }
    }

    /// <summary> 挑战神兽失败: 按几率抽取神兽的掉落 </summary>
    public static void GetGodPMAward(BattleResult result, List<BattlePkm> enemies)
    {
        Roll(enemies, false);
    }

    public static void GodPMFallAwards(BattleResult result, List<BattlePkm> enemies)
    {
        PMFallAwards(result);
    }
}

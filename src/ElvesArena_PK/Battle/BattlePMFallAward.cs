/*
 * Rolls battle drops into two shared parallel lists and later pays them out. GetPMAward (defeated
 * enemies only) or GetGodPMAward (all enemies) must run before PMFallAwards or GodPMFallAwards,
 * which credit gold or items to the current save, queue award popups and append the lists to the
 * BattleResult. Each roll clears the previous one. CopyBossFallAwards works on its own, rolling
 * the current stage's award table directly into the save.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗胜利后被击败精灵的掉落: 金币与道具, 按敌方精灵的AI设定 (PokemonAISettings.goldFall / itemFallList)
/// </summary>
public static class BattlePMFallAward
{
    const int GoldId = 4001;

    /// <summary>
    /// Kept index-aligned: only Add appends, always to both lists together.
    /// </summary>
    private static List<int> fallIds = new List<int>();
    private static List<int> fallAmounts = new List<int>();

    /// <summary> 按几率抽取被击败的敌方精灵的掉落 </summary>
    public static void GetPMAward(BattleResult result, List<BattlePkm> enemies)
    {
        Roll(enemies, true);
    }

    // itemFallType 1: each item rolls its own odds; otherwise one item is drawn by the odds as weights
    private static void Roll(List<BattlePkm> enemies, bool deadOnly)
    {
        fallIds.Clear();
        fallAmounts.Clear();
        foreach (BattlePkm pkm in enemies)
        {
            PokemonAISettings ai = PokemonMgr.Instance.GetPokemonAISettings(pkm.pmAiSettingID);
            // Enemies without AI settings give nothing; with deadOnly, enemies still alive are
            // skipped too.
            if (ai == null || (deadOnly && !pkm.deaded))
                continue;
            if (ai.goldFall != null)
                Add(GoldId, ai.goldFall.GetGold());
            if (ai.itemFallList == null || ai.itemFallList.Count == 0)
                continue;
            if (ai.itemFallType == 1)
            {
                foreach (ItemFall f in ai.itemFallList)
                    Add(f.itemID, f.GetItem());
            }
            else
            {
                // A null draw means this enemy drops no item, though its gold above still counts.
                ItemFall f = ItemFall.GetItem(ai.itemFallList);
                if (f != null)
                    Add(f.itemID, f.curRandomValue);
            }
        }
    }

    private static void Add(int id, int amount)
    {
        // A zero id or a non-positive amount is dropped, so a roll that yields 0 adds no entry.
        if (id == 0 || amount <= 0)
            return;
        fallIds.Add(id);
        fallAmounts.Add(amount);
    }

    /// <summary> 发放抽到的掉落并弹出奖励提示 </summary>
    public static void PMFallAwards(BattleResult result)
    {
        GameData data = DataManager.I.currData;
        for (int i = 0; i < fallIds.Count; i++)
        {
            // Gold goes through ChangeGold and a coin popup rather than into the item store.
            if (fallIds[i] == GoldId)
            {
                data.ChangeGold(fallAmounts[i]);
                MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(fallAmounts[i], "icon_Resource_jinbi", Localization.Get("k80001"));
                continue;
            }
            data.UpdateItemAmount(fallIds[i], fallAmounts[i]);
            Item item = MonoSingleton<ItemMgr>.Instance.GetItem(fallIds[i]);
            if (item != null)
                MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(fallAmounts[i], item.database.icon, item.GetName(), fallIds[i]);
        }
        // The lists are not cleared here; they are cleared only by the next roll.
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
            // Random.Range on ints returns 0..99, so a rate of 30 passes for 30 of the 100 values;
            // 100 or more always passes, 0 or less never does.
            if (UnityEngine.Random.Range(0, 100) >= boss.awardGailvList[i])
                continue;
            int id = boss.addAwardIdList[i];
            int count = boss.awardCountList[i];
            if (id == GoldId)
                data.ChangeGold(count);
            else if (id == 4002)
                data.exp2 += count;
            else
                data.UpdateItemAmount(id, count);
            // A popup is queued for every award that passed its roll, using the table's own icon
            // and name.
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

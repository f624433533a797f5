/*
 * Applies one fertilizer to the player's fruit land from the backpack. ApplyUsingInPanel first
 * checks the land: if none is found it closes the backpack and opens dialog 6007, and a locked
 * land shows a tip. Otherwise it shows a waiting tip and calls FruitLandMgr.OnUpdate, and the real
 * work happens in the callback. The callback stops on a network error, an empty land or a land
 * already fertilized. Otherwise it applies the effect chosen by type, marks the land fertilized
 * and consumes one fertilizer.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class Fertilizer : Item
{
    public enum Type
    {
        Ripener            = 0,
        Humectant          = 1,
        BigAndRipeFruits   = 2,
        Preservative       = 3
    }
    public Type type;

    public override void ApplyUsingInPanel(int useAmount)
    {
        FruitLandData data;
        FruitLandMgr.FindFruitLandData(out data);
        if (data == null)
        {
            Debug.Log("landData == null");
            GameUIControl.Instance.DeletePanel(GameUIType.Panel_Backpack);
            UISingleton<Panel_Money>.Instance.Show(false, 0);
            Panel_Main.Instance.TryFolding(true);
            MonoSingleton<UIDialogMenu>.Instance.Open(6007);
            return;
        }
        if (!data.unlocked)
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k230"));
            return;
        }
        Action<bool> callback = networkError =>
        {
            GameUIControl.Instance.ShowTips(false, string.Empty);
            if (networkError) return;
            if (data.state == FruitLandData.State.Nothing)
            {
                MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k247"));
                return;
            }
            if (data.usedFertilizer)
            {
                MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k248"));
                return;
            } 
            switch (type)
            {
                case Type.Ripener:
                    // A Ripener used outside the Planting state changes nothing, yet it still
                    // marks the land fertilized and is consumed.
                    switch (data.state)
                    {
                        case FruitLandData.State.Planting:
                            data.MakePlantTimeScale3P4();
                            break;
                    }
                    break;
                case Type.Humectant:
                    data.lockHumidity = true;
                    break;
                case Type.BigAndRipeFruits:
                    List<int> fruitIDs = new List<int>()
                    {
                        3850, 3851, 3852, 3853, 3854, 3855
                    };
                    List<ItemData> fruits = new List<ItemData>();
                    // The copy holds the same ItemData objects as data.fruits, so filtering the
                    // copy leaves the land's list intact while the amount changes below reach the
                    // land.
                    fruits.AddRange(data.fruits);
                    for (int i = fruits.Count - 1; i >= 0; --i)
                    {
                        if (!fruitIDs.Contains(fruits[i].hashId))
                        {
                            fruits.RemoveAt(i);
                        }
                    }
                    // With no matching fruit, nothing grows, but the fertilizer is still used up.
                    int fruitsCount = fruits.Count;
                    if (fruitsCount == 1)
                    {
                        fruits[0].amount += 2;
                    }
                    else if (fruitsCount > 1)
                    {
                        // The two random picks may hit the same fruit, giving it +2, or two
                        // fruits, +1 each; either way the total grows by 2, as in the single-fruit
                        // case.
                        fruits[UnityEngine.Random.Range(0, fruitsCount)].amount += 1;
                        fruits[UnityEngine.Random.Range(0, fruitsCount)].amount += 1;
                    }
                    break;
                case Type.Preservative:
                    data.rottenRemain[0] += 3;
                    break;
            }
            data.usedFertilizer = true;
            // With the backpack open, it is refreshed with 1; otherwise the item's amount is
            // lowered by one directly by hashId.
            if (Panel_Backpack.Instance != null)
            {
                Panel_Backpack.Instance.Refresh(1);
            }
            else DataManager.I.currData.UpdateItemAmount(database.hashId, -1);
            return;
        };
        GameUIControl.Instance.ShowTips(true, Localization.Get("k900024"));
        FruitLandMgr.OnUpdate(callback);
    }
}

/*
 * Stores an owned item as just its hashId and amount. The methods resolve the full Item through
 * ItemMgr and find the equipping PokemonData through DataManager's current data.
 */
using System;

[Serializable]
public class ItemData
{
    /// <summary>
    /// 物品标识ID，与物品库中的HashId一致
    /// </summary>
    public int hashId;

    /// <summary>
    /// 物品数量
    /// </summary>
    public int amount;

    /// <summary>
    /// 装备此物品的精灵，若为null则说明无精灵装备
    /// </summary>
    public PokemonData GetEquipTarget()
    {
        return DataManager.I.currData.TryGetEquipTarget(this);
    }

    /// <summary>
    /// 获取与此物品数据对应的物品类
    /// </summary>
    public Item Get()
    {
        return MonoSingleton<ItemMgr>.Instance.GetItem(hashId);
    }

    public ItemType GetItemType()
    {
        // GetItemType and GetItemIconName call Get on every use and read from the item's database
        // entry.
        return Get().database.itemType;
    }

    public string GetItemIconName()
    {
        return Get().database.icon;
    }
}

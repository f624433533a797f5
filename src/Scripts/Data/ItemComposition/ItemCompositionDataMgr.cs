/*
 * Serves crafting recipe data from a ScriptableObject asset to UI callers. InitList must run first
 * to take the recipe list from the serialized ItemCompositionMgr. Every getter then walks that
 * list in order, so element i of each returned list or array describes the same recipe, list[i].
 * Item details are resolved through ItemMgr; GetItems groups result items by type, and GetInData
 * looks one recipe up by its result ID.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 制作配置读取
/// </summary>
public class ItemCompositionDataMgr : MonoSingleton<ItemCompositionDataMgr>
{
    [SerializeField]
    ItemCompositionMgr mgr;
    [SerializeField]
    private List<ItemCompositonInData> list = new List<ItemCompositonInData>();

    public void InitList()
    {

        // Assigns the asset's own List instance rather than a copy, so both objects share one list
        // afterwards, and whatever was serialized on this component is replaced.
        list = mgr.GetData();

    }
    //专用获取每种制造的成果物数据
    public List<ItemDataInDB> GetItemComData()
    {
        List<ItemDataInDB> itemData = new List<ItemDataInDB>();

        for (int i = 0; i < list.Count; i++)
        {
            // Looks up each recipe's result item by SuccessItemID and keeps only its database
            // record, in recipe order.
            itemData.Add(ItemMgr.Instance.GetItem(list[i].SuccessItemID).database);

        }
        return itemData;

    }
    //专用获取每种制造材料的数据
    public List<ItemDataInDB> GetItemMaterialsData1()
    {
        List<ItemDataInDB> itemData = new List<ItemDataInDB>();

        for (int i = 0; i < list.Count; i++)
        {
            // Reads the first material of each recipe. GetItemMaterialsData2 does the same with
            // ItemId2, and the matching counts come from GetMaterialsAmount and
            // GetMaterialsAmount2 at the same indices.
            itemData.Add(ItemMgr.Instance.GetItem(list[i].ItemID1).database);

        }
        return itemData;

    }
    public List<ItemDataInDB> GetItemMaterialsData2()
    {
        List<ItemDataInDB> itemData = new List<ItemDataInDB>();

        for (int i = 0; i < list.Count; i++)
        {
            itemData.Add(ItemMgr.Instance.GetItem(list[i].ItemId2).database);

        }
        return itemData;

    }
    //专用获取每种制造材料的数量
    public int[] GetMaterialsAmount()
    {
        Debug.Log("list: " + list.Count);
        int[] amounts = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            amounts[i] = list[i].ItemCount1;

        }
        return amounts;

    }
    public int[] GetMaterialsAmount2()
    {
        Debug.Log("list: " + list.Count);
        int[] amounts = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            amounts[i] = list[i].ItemCount2;

        }
        return amounts;

    }
    public int[] GetAmount()
    {
        int[] amounts = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            amounts[i] = list[i].amount;

        }
        return amounts;
    }

    public int[] GetOpenConditionsType()
    {
        int[] amounts = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            amounts[i] = list[i].OpenConditionsType;

        }
        return amounts;
    }

    public string[] GetOpenConditionsMatreials()
    {
        string[] amounts = new string[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            amounts[i] = list[i].OpenConditionsMaterials;

        }
        return amounts;
    }

    public List<List<ItemData>> GetItems()
    {
        List<List<ItemData>> itemsByType = new List<List<ItemData>>();

        // Step one wraps each recipe's result ID and output amount in an ItemData so that its type
        // can be read.
        List<ItemData> items = new List<ItemData>();
        for (int i = 0; i < list.Count; i++)
        {
            ItemData item = new ItemData();
            item.hashId = list[i].SuccessItemID;
            item.amount = list[i].amount;
            items.Add(item);
        }
        // Step two buckets the items into exactly eight lists: bucket j holds items whose type
        // value is j + 1, so a type of 3 lands in bucket 2. Items with a type value outside 1 to 8
        // are dropped, and empty buckets are still added so the outer index stays stable.
        for (int j = 0; j < 8; j++)
        {
            List<ItemData> type = new List<ItemData>();
            for (int i = 0; i < items.Count; i++)
            {
                if ((int)items[i].GetItemType() == j + 1)
                {
                    type.Add(items[i]);
                }
            }
            itemsByType.Add(type);
        }
        return itemsByType;
    }

    //有ID向外抛出 对应的数据
    public ItemCompositonInData GetInData(int itemID)
    {
        // Returns a new object filled from the first recipe whose SuccessItemID matches. When none
        // matches, the default-constructed object comes back instead of null, so callers cannot
        // test for null to detect a miss.
        ItemCompositonInData reback = new ItemCompositonInData();
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i].SuccessItemID == itemID)
            {
                reback.SuccessItemID = list[i].SuccessItemID;
                reback.Successrate = list[i].Successrate;
                reback.amount = list[i].amount;
                reback.OpenConditionsType = list[i].OpenConditionsType;
                reback.OpenConditionsMaterials = list[i].OpenConditionsMaterials;
                reback.ItemID1 = list[i].ItemID1;
                reback.ItemId2 = list[i].ItemId2;
                reback.ItemId3 = list[i].ItemId3;
                reback.ItemCount1 = list[i].ItemCount1;
                reback.ItemCount2 = list[i].ItemCount2;
                reback.ItemCount3 = list[i].ItemCount3;
                reback.addedItem = list[i].addedItem;
                reback.addedProbability = list[i].addedProbability;
                return reback;
            }
        }
        return reback;
    }

    public int[] GetAdded()
    {
        int[] amounts = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            amounts[i] = list[i].addedItem;

        }
        return amounts;
    }

    public float[] GetAddedProbability()
    {
        float[] amounts = new float[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            amounts[i] = list[i].addedProbability;

        }
        return amounts;
    }
}

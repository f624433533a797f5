/*
 * Keeps a scene singleton list of gift records and looks them up by GiftID. InitList copies the
 * records from the serialized mgr, and every lookup then searches that list in order, using the
 * first record whose GiftID matches. GetItemID and GetItemAmount return parallel 12-slot arrays,
 * so one index gives both the ID and the amount for an entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ativeMgrdata :MonoSingleton<ativeMgrdata>

{

    [SerializeField]
    private ativeMgr mgr;
    [SerializeField]
    private List<ativeIndata> list = new List<ativeIndata>();

    public void InitList() 
    {
        // This replaces the whole list. Lookups made before this call search whatever list was
        // serialized in the Inspector.
        list = mgr.GetData();
    }

    /// <summary>
    /// Builds a new ativeIndata and copies the eight item IDs, eight amounts and four Pokemon IDs
    /// of the match into it. GiftID itself is not copied.
    /// </summary>
    public ativeIndata GetInData(int itemID) 
    {
        ativeIndata  data = new ativeIndata();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GiftID == itemID)
            {
                data.ItemID1 = list[i].ItemID1;
                data.ItemID2 = list[i].ItemID2;
                data.ItemID3 = list[i].ItemID3;
                data.ItemID4 = list[i].ItemID4;
                data.ItemID5 = list[i].ItemID5;
                data.ItemID6 = list[i].ItemID6;
                data.ItemID7 = list[i].ItemID7;
                data.ItemID8 = list[i].ItemID8;

                data.itemAmount1 = list[i].itemAmount1;
                data.itemAmount2 = list[i].itemAmount2;
                data.itemAmount3 = list[i].itemAmount3;
                data.itemAmount4 = list[i].itemAmount4;
                data.itemAmount5 = list[i].itemAmount5;
                data.itemAmount6 = list[i].itemAmount6;
                data.itemAmount7 = list[i].itemAmount7;
                data.itemAmount8 = list[i].itemAmount8;

                data.PokemonID1 = list[i].PokemonID1;
                data.PokemonID2 = list[i].PokemonID2;
                data.PokemonID3 = list[i].PokemonID3;
                data.PokemonID4 = list[i].PokemonID4;

                return data;
            }
        }
        // When nothing matches, the message is logged and the freshly constructed object comes
        // back with its default field values.
        Debug.Log("没有符合的礼包");
        return data;
    }

    /// <summary>
    /// 获取物品ID
    /// </summary>
    /// <param name="itemID"></param>
    /// <returns></returns>
    public int[] GetItemID(int itemID)
    {
        // Slots 0–3 hold PokemonID1–4 and slots 4–11 hold ItemID1–8. The array stays all zeros
        // when no GiftID matches.
        int [] data = new int [12];
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GiftID == itemID)
            {
                data[0] = list[i].PokemonID1;
                data[1] = list[i].PokemonID2;
                data[2] = list[i].PokemonID3;
                data[3] = list[i].PokemonID4;
                data[4] = Convert.ToInt32( list[i].ItemID1);
                data[5] = Convert.ToInt32(list[i].ItemID2);
                data[6] = Convert.ToInt32(list[i].ItemID3);
                data[7] = Convert.ToInt32(list[i].ItemID4);
                data[8] = Convert.ToInt32(list[i].ItemID5);
                data[9] = Convert.ToInt32(list[i].ItemID6);
                data[10] = Convert.ToInt32(list[i].ItemID7);
                data[11] = Convert.ToInt32(list[i].ItemID8);
                return data;
            }
        }
        return data; 
    }

    public int[] GetItemAmount(int itemID)
    {
        int[] data = new int[12];
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GiftID == itemID)
            {
                // Pokemon slots have no amount, so they stay 0. That keeps index i aligned with
                // GetItemID, e.g. data[4] is the amount for ItemID1 in GetItemID's data[4].
                data[0] = 0;
                data[1] = 0;
                data[2] = 0;
                data[3] = 0;
                data[4] = Convert.ToInt32(list[i].itemAmount1);
                data[5] = Convert.ToInt32(list[i].itemAmount2);
                data[6] = Convert.ToInt32(list[i].itemAmount3);
                data[7] = Convert.ToInt32(list[i].itemAmount4);
                data[8] = Convert.ToInt32(list[i].itemAmount5);
                data[9] = Convert.ToInt32(list[i].itemAmount6);
                data[10] = Convert.ToInt32(list[i].itemAmount7);
                data[11] = Convert.ToInt32(list[i].itemAmount8);
                return data;
            }
        }
        return data; 
    }


}

/*
 * Base class for items, each tied to an ItemDataInDB record, with virtual hooks for use in the
 * backpack, battle, mall and lottery that subclasses override. Static helpers list battle items
 * and their icons, collect the distinct ids of an item subtype, and regroup stacks so that each id
 * ends up as full stacks plus at most one partial stack.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Item
{
	public ItemDataInDB database;

	public static void GetItemsInBattle(bool pokemonBall, out List<ItemData> inBags)
	{
		inBags = DataManager.I.currData.GetItemsInBattle(pokemonBall);
	}

	public static void GetItemsInBattle(bool pokemonBall, out List<ItemData> inBags, out List<string> icons)
	{
		inBags = DataManager.I.currData.GetItemsInBattle(pokemonBall);
		icons = new List<string>();
		// Icons line up with inBags by index.
		for (int i = 0; i < inBags.Count; i++)
		{
			icons.Add(inBags[i].Get().database.icon);
		}
	}

	public static List<int> GetAllIds<T>() where T : Item
	{
		List<int> list = new List<int>();
		List<T> items = MonoSingleton<ItemMgr>.Instance.GetItems<T>();
		for (int i = 0; i < items.Count; i++)
		{
			int hashId = items[i].database.hashId;
			// Several items of a subtype can share one hashId; repeated ids are skipped, so
			// first-seen order is kept.
			if (!list.Contains(hashId))
			{
				list.Add(hashId);
			}
		}
		return list;
	}

	/// <summary>
	/// Merges all stacks of each id that are not exactly maxSize, then re-cuts them into full
	/// stacks and one remainder. With maxSize 60, stacks 60, 30 and 50 keep the 60 and merge 80,
	/// which becomes 60 and 20. Ids with no registered item are dropped from the result.
	/// </summary>
	public static List<ItemData> Split(List<ItemData> list)
	{
		List<ItemData> list2 = new List<ItemData>();
		Dictionary<int, List<ItemData>> dictionary = new Dictionary<int, List<ItemData>>();
		for (int i = 0; i < list.Count; i++)
		{
			ItemData itemData = list[i];
			if (!dictionary.ContainsKey(itemData.hashId))
			{
				dictionary.Add(itemData.hashId, new List<ItemData>());
			}
			dictionary[itemData.hashId].Add(itemData);
		}
		foreach (KeyValuePair<int, List<ItemData>> keyValuePair in dictionary)
		{
			Item item = MonoSingleton<ItemMgr>.Instance.GetItem(keyValuePair.Key);
			if (item != null)
			{
				List<ItemData> value = keyValuePair.Value;
				ItemData itemData2 = new ItemData();
				itemData2.hashId = keyValuePair.Key;
				itemData2.amount = 0;
				// Walking backwards lets RemoveAt skip no entries; only stacks of exactly maxSize
				// stay in value.
				for (int j = value.Count - 1; j >= 0; j--)
				{
					ItemData itemData3 = value[j];
					if (itemData3.amount != item.database.maxSize)
					{
						itemData2.amount += itemData3.amount;
						value.RemoveAt(j);
					}
				}
				list2.AddRange(value);
				list2.AddRange(Split(itemData2));
			}
		}
		return list2;
	}

	/// <summary>
	/// Cuts the amount into maxSize chunks plus a final remainder, so an amount of zero or less
	/// gives an empty list. It lowers itemData.amount while doing so, and the caller passes a
	/// freshly built object.
	/// </summary>
	private static List<ItemData> Split(ItemData itemData)
	{
		List<ItemData> list = new List<ItemData>();
		Item item = MonoSingleton<ItemMgr>.Instance.GetItem(itemData.hashId);
		if (item != null)
		{
			while (true)
			{
				if (itemData.amount >= item.database.maxSize)
				{
					list.Add(new ItemData
					{
						hashId = item.database.hashId,
						amount = item.database.maxSize
					});
					itemData.amount -= item.database.maxSize;
					continue;
				}
				if (itemData.amount > 0)
				{
					list.Add(new ItemData
					{
						hashId = item.database.hashId,
						amount = itemData.amount
					});
				}
				break;
			}
		}
		else
		{
			Debug.LogWarning(233);
		}
		return list;
	}

	public static bool CheckItemType(int itemID, List<int> itemList)
	{
		return itemList.Contains(itemID);
	}

	public ItemData NewItemData(int amount)
	{
		// An amount of zero or less returns null instead of an empty stack.
		if (amount <= 0)
		{
			Debug.LogWarning(233);
			return null;
		}
		return new ItemData
		{
			hashId = database.hashId,
			amount = amount
		};
	}

	public string GetName()
	{
		return Localization.Get(database.nameKey);
	}

	public string GetDesc()
	{
		return Localization.Get(database.descKey);
	}

	public virtual string GetDescInfo()
	{
		return Localization.Get(database.descKey);
	}

	public virtual void ApplyUsingByMallPanel()
	{
	}

	public virtual void ApplyUsingInPanel(int useAmount)
	{
	}

	public virtual void ApplyUsingInBattle(BattlePkm target)
	{
	}

	/// <summary>
	/// By default a lottery use just adds amount to the stored count of this item.
	/// </summary>
	public virtual void ApplyUsingInLottery(int amount)
	{
		DataManager.I.currData.UpdateItemAmount(database.hashId, amount);
	}

	public virtual void ApplyUsingInBattle(LBattlePkm target)
	{
	}
}

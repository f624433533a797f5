/*
 * ScriptableObject that holds the item records. GetData searches them one by one by hashId and
 * returns the first match or null, and the overload without arguments returns the list itself
 * rather than a copy.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDataMgr:ScriptableObject
{
	[SerializeField]
	private List<ItemDataInDB> database = new List<ItemDataInDB>();

	public ItemDataInDB GetData(int itemId)
	{
		int i = 0;
		int count = database.Count;
		while (i < count)
		{
			ItemDataInDB itemDataInDB = database[i];
			if (itemDataInDB.hashId == itemId)
			{
				return itemDataInDB;
			}
			i++;
		}
		return null;
	}

	public List<ItemDataInDB> GetData()
	{
		return database;
	}
}

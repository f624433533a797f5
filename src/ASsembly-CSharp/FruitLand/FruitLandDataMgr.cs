/*
 * Keeps serialized tables of fruit land plots, seeds, exchanges and auto-pickup offers in a
 * ScriptableObject and looks rows up by linear scan, returning -1 or null when nothing matches.
 * Plot rows become runtime FruitLandData records, and seed rows drive harvests. In a harvest,
 * GetResults rolls each Result's percentage odds, and each Result that succeeds picks one item per
 * group through MathfHelper.RandomWeigh. MathfHelper also converts between seconds and
 * hour/minute/second arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FruitLandDataMgr : ScriptableObject
{
	[SerializeField]
	List<FruitLandDataInDB> lands = new List<FruitLandDataInDB>();

	[SerializeField]
	List<SeedDataInDB> seeds = new List<SeedDataInDB>();

	[SerializeField]
	List<Exchange> exchanges = new List<Exchange>();

	[SerializeField]
	List<AutoPickUpInDB> autoPickUps = new List<AutoPickUpInDB>();

    /// <summary>
    /// Matches on all four keys and returns the first match's hashId. Any later duplicates with the
    /// same keys are never reached.
    /// </summary>
    public int GetFruitLandId(int x, int y, MapAreaType map, GameAreaType area)
    {
        for (int i = 0, len = lands.Count; i < len; i++)
        {
            FruitLandDataInDB land = lands[i];
            if (land.x == x && land.y == y && land.mapType == (int)map && land.areaType == (int)area)
            {
                return land.hashId;
            }
        }
        return -1;
    }

	/// <summary>
	/// Uses the same four-key match as GetFruitLandId but returns the row itself.
	/// </summary>
	public FruitLandDataInDB GetFruitLandDataInDB(int x, int y, MapAreaType map, GameAreaType area)
	{
		for (int i = 0, len = lands.Count; i < len; i++)
		{
			FruitLandDataInDB land = lands[i];
			if (land.x == x && land.y == y && land.mapType == (int)map && land.areaType == (int)area)
			{
				return land;
			}
		}
		return null;
	}

	public FruitLandDataInDB GetFruitLandDataInDB(int landId)
	{
		for (int i = 0, len = lands.Count; i < len; i++)
		{
			FruitLandDataInDB land = lands[i];
			if (land.hashId == landId)
			{
				return land;
			}
		}
		return null;
	}

	/// <summary>
	/// Builds one runtime record per plot row, in table order. Upgrade_2_6_0 replaces save data
	/// with this list, and FruitLandMgr pairs its views with landDatas by index.
	/// </summary>
	public List<FruitLandData> MakeFruitLandDatas()
	{
		var datas = new List<FruitLandData>();
		for (int i = 0, len = lands.Count; i < len; i++)
		{
			datas.Add(lands[i].MakeFruitLandData());
		}
		return datas;
	}

	public SeedDataInDB GetSeedDataInDB(int seedId)
	{
		for (int i = 0, len = seeds.Count; i < len; i++)
		{
			SeedDataInDB data = seeds[i];
			if (data.hashId == seedId)
			{
				return data;
			}
		}
		return null;
	}

	public Exchange GetExchange(int exchangeId)
	{
		for (int i = 0, len = exchanges.Count; i < len; i++)
		{
			Exchange data = exchanges[i];
			if (data.hashId == exchangeId)
			{
				return data;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns a new list, so callers can add or remove entries without changing the table. The
	/// Exchange objects in it are the same references.
	/// </summary>
	public List<Exchange> GetAllExchages()
	{
		var datas = new List<Exchange>();
		datas.AddRange(exchanges);
		return datas;
	}

	public AutoPickUpInDB GetAutoPickUpInDB(int id)
	{
		for (int i = 0, len = autoPickUps.Count; i < len; i++)
		{
			AutoPickUpInDB db = autoPickUps[i];
			if (db.hashId == id)
			{
				return db;
			}
		}

		return null;
	}

	public List<AutoPickUpInDB> GetAllAutoPickUpInDBs()
	{
		var datas = new List<AutoPickUpInDB>();
		datas.AddRange(autoPickUps);
		return datas;
	}
}

[Serializable]
public class FruitLandDataInDB
{
	public int hashId;
    public int x;
    public int y;
    public int areaType;
    public int mapType;
    public int payType;
    public int pay;
    public int unlock;

    public Vector3 GetPositionInMap()
    {
        return tk2dTileMapExtend.GetTilePosition(MapManager.Instance.currMap.eventMap, x, y, 9);
    }

    /// <summary>
    /// A payType of 0 checks gold and any other value checks diamonds. A balance equal to pay
    /// counts as enough, so gold 100 with pay 100 returns true.
    /// </summary>
    public bool HasEnoughPay()
	{
		if (this.payType == 0)
		{
			if (DataManager.I.currData.GetGold() < this.pay)
			{
				return false;
			}
		}
		else
		{
			if (DataManager.I.currData.GetDiamond() < this.pay)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Any nonzero unlock marks the plot unlocked. Humidity starts at 4000 for every plot.
	/// </summary>
	public FruitLandData MakeFruitLandData()
	{
		return new FruitLandData
		{
			hashId = this.hashId,
			humidity = 4000,
			unlocked = (this.unlock != 0)
		};
	}
}

[Serializable]
public class SeedDataInDB
{
	[Serializable]
	public class Result
	{
		[Serializable]
		public class Data
		{
			public int groupId;
			public int weigh;
			public int itemId;
			public int minNum;
			public int maxNum;

			public ItemData GetItemData()
			{
				// Random.Range with int arguments excludes its max, so the +1 makes maxNum
				// reachable. For minNum 2 and maxNum 4 the amount is 2, 3 or 4.
				return new ItemData { hashId = itemId, amount = UnityEngine.Random.Range(minNum, maxNum + 1) };
			}
		}

		public int odds;

		public List<Data> datas = new List<Data>();

		public bool TryGet()
		{
			// odds is a percentage. For odds 25 the roll succeeds when value is below 0.25, and
			// odds 0 never succeeds.
			return UnityEngine.Random.value < 0.01f * odds;
		}

		/// <summary>
		/// d1 and d2 are parallel per group, so the index RandomWeigh draws from a group's weights
		/// selects the matching entry. Each group yields at most one item.
		/// </summary>
		public List<ItemData> RandomItems()
		{
			var d1 = new Dictionary<int, List<Data>>();
			var d2 = new Dictionary<int, List<int>>();

			for (int i = 0, len = datas.Count; i < len; i++)
			{
				var data = datas[i];

				if (!d1.ContainsKey(data.groupId))
				{
					d1.Add(data.groupId, new List<Data>());
				}

				if (!d2.ContainsKey(data.groupId))
				{
					d2.Add(data.groupId, new List<int>());
				}

				d1[data.groupId].Add(data);
				d2[data.groupId].Add(data.weigh);
			}

			var items = new List<ItemData>();

			foreach (var item in d2)
			{
				// A group always has at least one entry here, so -1 would only come from an empty
				// list.
				int index = MathfHelper.RandomWeigh(item.Value);
				if (index == -1)
				{
					continue;
				}

				items.Add(d1[item.Key][index].GetItemData());
			}
			return items;
		}
	}

	public int hashId;
	public int subHumidity;
	public int[] useTime = new int[3];
	public int battleOdds;
	public List<Result> results = new List<Result>();
	public List<int> battleIds = new List<int>();

	/// <summary>
	/// The stored value is in hundreds, so 10 becomes 1000 humidity.
	/// </summary>
	public int GetSubHumidity()
	{
		return subHumidity * 100;
	}

	/// <summary>
	/// useTime holds hours, minutes and seconds. For {1, 30, 15} the result is 3600 + 1800 + 15 =
	/// 5415. The long literals keep the multiplication out of int range.
	/// </summary>
	public long GetUseTime()
	{
		return useTime[0] * 3600L + useTime[1] * 60L + useTime[2];
	}

	public bool TryBattle()
	{
		return UnityEngine.Random.value < 0.01f * battleOdds;
	}

	/// <summary>
	/// Returns -1 when the list is empty. With one id it needs no random draw; otherwise every id
	/// is equally likely.
	/// </summary>
	public int GetBattleId()
	{
		int id = -1;
		int count = battleIds.Count;
		if (count == 1)
		{
			id = battleIds[0];
		}
		else if (count > 1)
		{
			id = battleIds[UnityEngine.Random.Range(0, count)];
		}

		return id;
	}

	/// <summary>
	/// Each Result is rolled independently, so one harvest can combine items from several Results,
	/// or be empty.
	/// </summary>
	public List<ItemData> GetResults()
	{
		var items = new List<ItemData>();

		for (int i = 0, len = results.Count; i < len; i++)
		{
			var result = results[i];

			if (result.TryGet())
			{
				items.AddRange(result.RandomItems());
			}
		}

		return items;
	}
}

public static class MathfHelper
{
	public static long[] ConvertToLTime(long seconds)
	{
		// Starts with the whole count in the seconds slot and peels off minutes, then hours. For
		// 3725: minutes 62, seconds 5, hours 1, minutes 2, giving {1, 2, 5}.
		long[] time = { 0, 0, seconds };
		time[1] = seconds / 60;
		time[2] -= time[1] * 60;
		time[0] = time[1] / 60;
		time[1] -= time[0] * 60;

		return time;
	}

	public static long ConvertToLSecond(long[] time)
	{
		// The inverse of ConvertToLTime: {1, 2, 5} gives 3725.
		return time[0] * 3600 + time[1] * 60 + time[2];
	}

	public static long[] ConvertToLArr(int[] iArr)
	{
		long[] lArr = new long[iArr.Length];
		for (int i = 0, len = iArr.Length; i < len; i++)
		{
			lArr[i] = iArr[i];
		}

		return lArr;
	}

	public static int[] ConvertToIArr(long[] lArr)
	{
		int[] iArr = new int[lArr.Length];
		for (int i = 0, len = lArr.Length; i < len; i++)
		{
			// The cast does no range check here.
			iArr[i] = (int)lArr[i];
		}

		return iArr;
	}

	/// <summary>
	/// Builds running totals and returns the first index whose total exceeds a draw in [0, total).
	/// For weights {1, 3} the totals are {1, 4}: a draw of 0 picks 0, and draws 1 to 3 pick 1. A
	/// single entry returns 0 whatever its weight, and null or empty input returns -1.
	/// </summary>
	public static int RandomWeigh(List<int> weighs)
	{
		int index = -1;

		if (weighs != null)
		{
			int count = weighs.Count;
			if (count == 1)
			{
				index = 0;
			}
			else if (count > 1)
			{
				int weighCountValue = 0;
				int[] weigCounts = new int[count];
				for (int i = 0; i < count; i++)
				{
					weighCountValue += weighs[i];
					weigCounts[i] = weighCountValue;
				}

				int random = UnityEngine.Random.Range(0, weighCountValue);
				for (int i = 0; i < count; i++)
				{
					if (random < weigCounts[i])
					{
						index = i;
						break;
					}
				}

				// If no running total exceeds the draw, as when every weight is 0, the last index
				// is used.
				if (index == -1)
				{
					index = count - 1;
				}
			}
		}
		return index;
	}
}

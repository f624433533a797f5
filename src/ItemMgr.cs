/*
 * Init first reads the ItemKinds JSON: each key is resolved to a type by name, and each entry
 * under it becomes one instance of that type, joined to its ItemDataMgr row by hashId. Entries
 * whose id has no row are dropped. A second pass then fills each kept item's own fields from its
 * JSON entry, using a converter that reads item-id numbers as references to the items already
 * built. Finally the static id lists are rebuilt from the finished dictionary. GetItem, GetItems
 * and the static lists only hold items once Init has run.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Builds one Item of its kind per item id: the common row from the ItemDataMgr table,
// the kind and its own fields from ItemKinds ({"HPMedicine":[{"hashId":3001,"hpUp":20}], ...}).
public class ItemMgr : MonoSingleton<ItemMgr>
{
	/// <summary>
	/// This list and the two below are rebuilt at the end of every Init, each holding the ids of
	/// one item kind.
	/// </summary>
	public static List<int> AddHpItem = new List<int>();

	public static List<int> AddPPItem = new List<int>();

	public static List<int> removeAbnormalItem = new List<int>();

	/// <summary>
	/// Keyed by item hashId; a later entry with the same id replaces an earlier one.
	/// </summary>
	private Dictionary<int, Item> items = new Dictionary<int, Item>();

	public void Init()
	{
		// Cleared first, so calling Init again rebuilds everything from the resources.
		items.Clear();
		ItemDataMgr dataMgr = Resources.Load<ItemDataMgr>("ItemDataMgr");
		TextAsset kinds = Resources.Load<TextAsset>("ItemKinds");
		Dictionary<string, List<JObject>> table = JsonConvert.DeserializeObject<Dictionary<string, List<JObject>>>(kinds.text);
		List<KeyValuePair<Item, JObject>> built = new List<KeyValuePair<Item, JObject>>();
		foreach (KeyValuePair<string, List<JObject>> kv in table)
		{
			// Type.GetType returns null for a name it cannot resolve, and Activator.CreateInstance
			// then throws.
			Type kind = Type.GetType(kv.Key);
			for (int i = 0; i < kv.Value.Count; i++)
			{
				Item item = (Item)Activator.CreateInstance(kind);
				item.database = dataMgr.GetData((int)kv.Value[i]["hashId"]);
				// An entry without a table row is left out of both items and built, so it is never
				// populated.
				if (item.database != null)
				{
					items[item.database.hashId] = item;
					built.Add(new KeyValuePair<Item, JObject>(item, kv.Value[i]));
				}
			}
		}
		// an Item field (e.g. ExclusiveTemperPackage.temperList) holds item ids
		JsonSerializer serializer = new JsonSerializer();
		// With this converter, any field typed as Item or a subclass reads an id number as the
		// built Item with that id.
		serializer.Converters.Add(new ItemIdConverter(this));
		// Runs only after every item is registered, so a field can refer to an item listed later
		// in the JSON; filling fields inside the first loop would give null for items not yet
		// built.
		for (int i = 0; i < built.Count; i++)
		{
			using (JsonReader reader = built[i].Value.CreateReader())
			{
				// Populate fills the existing instance, so the object stored in items stays the
				// same one.
				serializer.Populate(reader, built[i].Key);
			}
		}
		AddHpItem = GetIds<HPMedicine>();
		AddPPItem = GetIds<PPMedicine>();
		removeAbnormalItem = GetIds<RemoveAbnormal>();
	}

	/// <summary>
	/// Ids of every built item of type T or a subclass, in dictionary enumeration order.
	/// </summary>
	private List<int> GetIds<T>() where T : Item
	{
		List<int> list = new List<int>();
		foreach (T item in GetItems<T>())
		{
			list.Add(item.database.hashId);
		}
		return list;
	}

	/// <summary>
	/// Returns null for an id that was not built.
	/// </summary>
	public Item GetItem(int hashId)
	{
		Item item;
		items.TryGetValue(hashId, out item);
		return item;
	}

	/// <summary>
	/// The `as` cast keeps subclasses of T as well as T itself.
	/// </summary>
	public List<T> GetItems<T>() where T : Item
	{
		List<T> list = new List<T>();
		foreach (Item item in items.Values)
		{
			T t = item as T;
			if (t != null)
			{
				list.Add(t);
			}
		}
		return list;
	}

	/// <summary>
	/// One icon name per ItemData, in order; every hashId must be a built item, since the row is
	/// read straight off GetItem's result.
	/// </summary>
	public List<string> GetItemIconAssetNames(List<ItemData> itemDatas)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < itemDatas.Count; i++)
		{
			list.Add(GetItem(itemDatas[i].hashId).database.icon);
		}
		return list;
	}

	/// <summary>
	/// Returns false only for an unknown id; otherwise it hands the target to the item and returns
	/// true, whatever the item did.
	/// </summary>
	public bool ApplyUsingInBattle(int itemId, BattlePkm target)
	{
		Item item = GetItem(itemId);
		if (item == null)
		{
			return false;
		}
		item.ApplyUsingInBattle(target);
		return true;
	}

	/// <summary>
	/// Used only during Init's second pass: it maps item ids to items when reading and items back
	/// to ids when writing.
	/// </summary>
	private class ItemIdConverter : JsonConverter
	{
		private ItemMgr mgr;

		public ItemIdConverter(ItemMgr mgr)
		{
			this.mgr = mgr;
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(Item).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The JSON number is converted to int and looked up; an id that was not built gives
			// null.
			return mgr.GetItem(Convert.ToInt32(reader.Value));
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Writes the item's id, the same form that ReadJson reads.
			writer.WriteValue(((Item)value).database.hashId);
		}
	}
}

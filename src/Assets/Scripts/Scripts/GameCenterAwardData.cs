/*
 * Holds the exchange-shop reward table as a ScriptableObject asset that is loaded from Resources
 * on first use and searched by item id. Each GameCenterAwardData entry pairs a ticket price with a
 * MissionAward. When FilterAwardType is called, the entry fills its own icon, name and description
 * text from the award type.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCenterAwardDataMgr : ScriptableObject
{
    private static GameCenterAwardDataMgr _instance;

    public List<GameCenterAwardData> database;

    public static GameCenterAwardDataMgr Instance
    {
        get
        {
            // Loaded once and cached. If the asset is missing, Instance stays null and the load is
            // tried again on the next access.
            if (_instance == null)
            {
                _instance = Resources.Load<GameCenterAwardDataMgr>("GameCenterAwardDataMgr");
            }

            return _instance;
        }
    }

	/// <summary>
	/// Scans the whole list and returns the last entry whose id matches, or null if none does.
	/// </summary>
	public GameCenterAwardData GetAwardData(int awardID)
	{
		GameCenterAwardData tempGCAD = null;
		for (int i = 0; i < database.Count; i++)
		{
			if (database[i].itemID == awardID)
			{
				tempGCAD = database[i];
			}
		}
		return tempGCAD;
	}

	/// <summary>
	/// Returns the serialized list itself, so changes made by callers reach the loaded asset.
	/// </summary>
	public List<GameCenterAwardData> GetAwardDataMgr()
	{
		return database;
	}
}

[System.Serializable]
public class GameCenterAwardData
{
	public int itemID;
	public int needTicket;

	public string icon = string.Empty;
	public string awardName = string.Empty;
	public string awardContent = string.Empty;
	public int num = 1;

	public MissionAward missionAward;

	public GameCenterAwardData(int _needTicket, MissionAward _missionAward)
	{
		missionAward = _missionAward;
		// The id is taken from the award's hashId, which is the value GetAwardData matches
		// against.
		itemID = missionAward.hashId;
		needTicket = _needTicket;
	}

	/// <summary>
	/// Item and Pokemon awards read their id from data[0]. If that lookup finds nothing, or the
	/// type has no case, the text fields keep their earlier values.
	/// </summary>
	public void FilterAwardType()
	{
		switch (missionAward.awardType)
		{
			case AwardType.Gold:
			icon = "icon_Resource_jinbi";
			awardName = Localization.Get("k80001");
			awardContent = string.Empty;
			break;
			case AwardType.Exp:
			icon = "icon_Resource_jingyan";
			awardName = Localization.Get("k80002");
			awardContent = string.Empty;
			break;
			case AwardType.Diamond:
			icon = "icon_Resource_zhuanshi";
			awardName = Localization.Get("k80003");
			awardContent = string.Empty;
			break;
			case AwardType.Item:
			int itemID = missionAward.data[0];
			Item item = MonoSingleton<ItemMgr>.Instance.GetItem(itemID);
			if (item != null)
            {
				icon = item.database.icon;
				awardName = item.GetName();
				awardContent = item.GetDesc();
            }
			break;
			case AwardType.Pokemon:
			int pokemonID = missionAward.data[0];
			PokemonDataInDB pdid = PokemonMgr.Instance.GetPokemonDataInDB(pokemonID);
			if(pdid != null)
            {
				icon = pdid.icon;
				awardName = pdid.GetName();
				awardContent = pdid.GetDesc();
            }

			break;
			case AwardType.AcPoint:
			icon = string.Empty;
			awardName = Localization.Get("k70039");
			awardContent = string.Empty;
			break;
		}
	}
}

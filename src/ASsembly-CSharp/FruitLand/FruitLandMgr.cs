/*
 * Manages fruit land plots. It loads a data asset from Resources, clones one view object per land
 * record from an asset bundle prefab, and runs the unlock, plant, pick-up and auto-pick flows.
 * Most actions first request a timestamp through DateTimeHelper.GetTimeStamp. An empty result
 * shows an error box; otherwise DoUpdate resizes the views, advances land data with the timestamp
 * and refreshes each view before calling back. Init must run before any lookup, since every data
 * forwarder dereferences dataMgr. Exchange checks and applies an input-for-output trade against
 * the current game data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FruitLandMgr : MonoSingleton<FruitLandMgr>
{
	/// <summary>
	/// Asset name looked up inside the "fruit_tree.unity3d" bundle.
	/// </summary>
	const string PrefabName = "fruit_tree";

	/// <summary>
	/// Stays null until Init loads it, so every Get forwarder below depends on Init having run.
	/// </summary>
	FruitLandDataMgr dataMgr;
	/// <summary>
	/// Template loaded once and parented under this transform, then kept inactive between rebuilds;
	/// Release nulls it so the next MakeFruitLandObjs loads it again.
	/// </summary>
	FruitLand prefab;
	/// <summary>
	/// Area ids compared against area transitions in HasEvent; toArea is also compared with the
	/// current game area in TryClickFruitLand.
	/// </summary>
	static readonly int fromArea = 315;
	static readonly int toArea = 317;

	/// <summary>
	/// View list matched by index to currData.landDatas: view i shows landDatas[i].
	/// </summary>
	readonly List<FruitLand> landObjs = new List<FruitLand>();

	public FruitLandDataInDB GetFruitLandDataInDB(int landId)
	{
		return dataMgr.GetFruitLandDataInDB(landId);
	}

	/// <summary>
	/// Tile-based lookup used only by FindFruitLandData for the tile the player faces.
	/// </summary>
	FruitLandDataInDB GetFruitLandDataInDB(int x, int y, MapAreaType map, GameAreaType area)
	{
		return dataMgr.GetFruitLandDataInDB(x, y, map, area);
	}

	public SeedDataInDB GetSeedDataInDB(int seedId)
	{
		return dataMgr.GetSeedDataInDB(seedId);
	}

	public Exchange GetExchange(int exchangeId)
	{
		return dataMgr.GetExchange(exchangeId);
	}

	public List<Exchange> GetAllExchages()
	{
		return dataMgr.GetAllExchages();
	}

	public AutoPickUpInDB GetAutoPickUpInDB(int id)
	{
		return dataMgr.GetAutoPickUpInDB(id);
	}

	public List<AutoPickUpInDB> GetAllAutoPickUpInDBs()
	{
		return dataMgr.GetAllAutoPickUpInDBs();
	}

	public void Init()
	{
		if (dataMgr == null)
		{
			dataMgr = Resources.Load<FruitLandDataMgr>("FruitLandDataMgr");
		}

		// HasEvent and OnChangeArea are registered as a pair; HasEvent returns true only when
		// entering the fruit area.
		AreaEventMgr.Add(HasEvent, OnChangeArea);
	}

	/// <summary>
	/// Traces: 315 to 317 returns true and keeps the views; 317 to 315 saves game data, releases
	/// the views and returns false; any other pair only releases and returns false.
	/// </summary>
	bool HasEvent(int from, int to)
	{
		if (from == fromArea && to == toArea)
		{
			return true;
		}

		if (from == toArea && to == fromArea)
		{
			DataManager.I.TrySaveGameData();
		}

		Release();
		return false;
	}

	public void Release()
	{
		// Emptied first because Unity's Destroy takes effect later in the frame, so the list must
		// not keep references to dying objects.
		landObjs.Clear();

		// Every child is destroyed, including the prefab template parented here, which is why
		// prefab is cleared afterwards.
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			Destroy(transform.GetChild(i).gameObject);
		}

		prefab = null;
	}

	void OnChangeArea(Action callback)
	{
		// On timestamp failure the views are released and the callback still runs. On success the
		// callback runs after DoUpdate whatever networkError is.
		Action<string> rqEnd = (str) =>
		{
			if (string.IsNullOrEmpty(str))
			{
				Release();
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k232"), null);
				callback.ExcuteCB();
				return;
			}

			StartCoroutine(DoUpdate(str, null, networkError =>
			{
				callback.ExcuteCB();
			}));

		};

		// Saving comes first; the timestamp request starts only from the save's completion
		// callback.
		Action b = () => DateTimeHelper.GetTimeStamp(rqEnd);
		DataManager.I.TrySaveGameData(b);
	}

	public static void OnUpdate(Action<bool> callback)
	{
		// On failure the views are refreshed without advancing land data, and the callback
		// receives true; the success path through DoUpdate passes false.
		Action<string> b = (str) =>
		{
			if (string.IsNullOrEmpty(str))
			{
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k232"), null);
				OnUpdateObjOnly(true, callback);
				return;
			}

			MonoSingleton<FruitLandMgr>.Instance.StartCoroutine(MonoSingleton<FruitLandMgr>.Instance.DoUpdate(str, null, callback));
		};

		DateTimeHelper.GetTimeStamp(b);
	}

	/// <summary>
	/// addAuto is handed straight to UpdateFruitLands; callers pass null unless they are adding
	/// auto-pick days.
	/// </summary>
	IEnumerator DoUpdate(string timeStamp, int[] addAuto, Action<bool> callback)
	{
		// Views are resized before the data update, so the loop below relies on the view and data
		// counts matched at that point.
		yield return StartCoroutine(MakeFruitLandObjs());

		// The first two characters are dropped when the string is longer than two, so "xx12345"
		// becomes "12345"; strings of length two or less pass unchanged.
		if (timeStamp.Length > 2)
		{
			timeStamp = timeStamp.Substring(2);
		}

		DataManager.I.currData.UpdateFruitLands(timeStamp, addAuto);
		List<FruitLandData> datas = DataManager.I.currData.landDatas;
		for (int i = 0, len = landObjs.Count; i < len; i++)
		{
			landObjs[i].UpdatePanel(datas[i].hashId);
		}
		// Always reports false, since reaching here means the timestamp was obtained.
		callback.ExcuteCB(false);
	}

	public static void OnUpdateObjOnly(bool networkError, Action<bool> callback)
	{
		MonoSingleton<FruitLandMgr>.Instance.StartCoroutine(MonoSingleton<FruitLandMgr>.Instance.DoUpdateObjOnly(networkError, callback));
	}

	IEnumerator DoUpdateObjOnly(bool networkError, Action<bool> callback)
	{
		// Same as DoUpdate but without advancing land data; the caller's networkError flag is
		// passed through.
		yield return StartCoroutine(MakeFruitLandObjs());

		List<FruitLandData> datas = DataManager.I.currData.landDatas;
		for (int i = 0, len = landObjs.Count; i < len; i++)
		{
			landObjs[i].UpdatePanel(datas[i].hashId);
		}

		callback.ExcuteCB(networkError);
	}

	IEnumerator MakeFruitLandObjs()
	{
		if (prefab == null)
		{
			// The loader callback takes the FruitLand component and reparents the loaded object
			// under this manager, so Release later destroys it too.
			Action<GameObject> a = (go) =>
			{
				prefab = go.GetComponent<FruitLand>();
				prefab.transform.parent = transform;
			};

			MonoSingleton<ABundleLoad>.Instance.LoadABundleByName("fruit_tree.unity3d", PrefabName, a);
		}

		// Polls once per frame until the loader callback assigns prefab.
		while (prefab == null)
		{
			yield return 1;
		}

		// The template is active while cloning so new views start active; it is deactivated again
		// at the end.
		prefab.gameObject.SetActive(true);

		int len = DataManager.I.currData.landDatas.Count;
		// Grows by appending clones and shrinks by removing from the front. With 5 views and 3
		// records, the first two views are destroyed.
		while (landObjs.Count < len)
		{
			landObjs.Add(NGUITools.AddChild(this.gameObject, prefab.gameObject).GetComponent<FruitLand>());
		}

		while (landObjs.Count > len)
		{
			FruitLand obj = landObjs[0];
			landObjs.RemoveAt(0);
			Destroy(obj.gameObject);
		}

		prefab.gameObject.SetActive(false);
	}

	/// <summary>
	/// type 0 pays gold and any other value pays diamonds. Balance is checked before any request;
	/// with type 1, pay 50 and 30 diamonds, the k4006 box shows and nothing else happens.
	/// </summary>
	public static void AddAutoPickTime(int type, int pay, int days, Action callback)
	{
		if (type == 0)
		{
			if (DataManager.I.currData.GetGold() < pay)
			{
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k900027"), callback);
				return;
			}
		}
		else
		{
			if (DataManager.I.currData.GetDiamond() < pay)
			{
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k4006"), callback);
				return;
			}
		}

		// Payment is deducted only after the timestamp arrives. The days are passed as the first
		// entry of addAuto, and callback is attached to the box on every exit.
		Action<string> rqEnd = (str) =>
		{
			if (string.IsNullOrEmpty(str))
			{
				GameUIControl.Instance.ShowTips(false, string.Empty);
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k232"), callback);
				return;
			}

			Action<bool> end = (networkError) =>
			{
				GameUIControl.Instance.ShowTips(false, string.Empty);
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k4062"), callback);
			};

			if (type == 0)
			{
				DataManager.I.currData.ChangeGold(-pay);
			}
			else
			{
				DataManager.I.currData.ChangeDiamond(-pay);
			}

			MonoSingleton<FruitLandMgr>.Instance.StartCoroutine(MonoSingleton<FruitLandMgr>.Instance.DoUpdate(str, new int[] { days, 0, 0, 0 }, end));
		};

		// The tips overlay is shown here and hidden in both the failure branch and the end
		// callback.
		GameUIControl.Instance.ShowTips(true, Localization.Get("k242"));
		DateTimeHelper.GetTimeStamp(rqEnd);
	}

	public static void TryPickUpFruits()
	{
		Action<string> rqEnd = (str) =>
		{
			if (string.IsNullOrEmpty(str))
			{
				GameUIControl.Instance.ShowTips(false, string.Empty);
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k232"), null);
				return;
			}

			// Land is advanced first; the result of AutoPickUpFruits then picks the message shown.
			Action<bool> end = (networkError) =>
			{
				GameUIControl.Instance.ShowTips(false, string.Empty);

				if (DataManager.I.currData.AutoPickUpFruits())
				{
					UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k234"), null);
				}
				else
				{
					UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k235"), null);
				}
			};

			MonoSingleton<FruitLandMgr>.Instance.StartCoroutine(MonoSingleton<FruitLandMgr>.Instance.DoUpdate(str, null, end));
		};
		
		GameUIControl.Instance.ShowTips(true, Localization.Get("k243"));
		DateTimeHelper.GetTimeStamp(rqEnd);
	}

	/// <summary>
	/// Looks up the tile in front of the player, then tries nearby tiles. Facing up at (10,5), it
	/// probes (10,6), then (9,6), then (11,6). Facing left, it probes (9,5) then (8,5), and the
	/// third lookup repeats (8,5). Facing right, it probes (11,5) then (12,5).
	/// </summary>
	public static bool FindFruitLandData(out FruitLandData landData)
	{
		landData = null;
		// Either singleton missing means no tile can be resolved, so landData stays null.
		if (PlayerControl.Instance == null || TransferManager.Instance == null)
		{
			return false;
		}

		int x = PlayerControl.Instance.tX;
		int y = PlayerControl.Instance.tY;
		MapAreaType map = TransferManager.Instance.currMapArea;
		GameAreaType area = TransferManager.Instance.currGameArea;
		switch (PlayerControl.Instance.roleDir)
		{
			case RoleDir.nullDir:
				break;
			case RoleDir.up:
				y += 1;
				break;
			case RoleDir.down:
				y -= 1;
				break;
			case RoleDir.left:
				x -= 1;
				break;
			case RoleDir.right:
				x += 1;
				break;
		}

		FruitLandDataInDB db = MonoSingleton<FruitLandMgr>.Instance.GetFruitLandDataInDB(x, y, map, area);
		if (db == null)
		{
			//左右会出现偏差，找不到就先调试到这两个位置吧
			switch (PlayerControl.Instance.roleDir)
			{
				case RoleDir.up:
				case RoleDir.down:
					x -= 1;
					break;
				case RoleDir.left:
					x -= 1;
					break;
				case RoleDir.right:
					x += 1;
					break;
			}

			db = MonoSingleton<FruitLandMgr>.Instance.GetFruitLandDataInDB(x, y, map, area);
			if (db == null)
			{
				switch (PlayerControl.Instance.roleDir)
				{
					case RoleDir.up:
					case RoleDir.down:
						x += 2;
						break;
				}

				db = MonoSingleton<FruitLandMgr>.Instance.GetFruitLandDataInDB(x, y, map, area);
			}
		}

		if (db == null)
		{
			return false;
		}

		// A table entry can exist without a matching saved record, which also yields false.
		landData = DataManager.I.currData.GetFruitLandData(db.hashId);
		return landData != null;
	}

	/// <summary>
	/// Returns false on every path; callers must not read the result as success. isInstanceSeed is
	/// set before the area check, so it is set even outside the fruit area.
	/// </summary>
	public static bool TryClickFruitLand()
	{
		Panel_Control.Instance.isInstanceSeed = true;
		if (toArea != (int)TransferManager.Instance.currGameArea)
		{
			return false;
		}

		FruitLandData land;
		// The bool result is ignored; land is null whenever the lookup fails.
		FindFruitLandData(out land);
		if (land == null)
		{
			return false;
		}

		// Locked land only prompts a purchase. On confirm it deducts the cost, unlocks the plot,
		// sets humidity to 3000, records the achievement and refreshes via OnUpdate.
		if (!land.unlocked)
		{
			FruitLandDataInDB db = MonoSingleton<FruitLandMgr>.Instance.GetFruitLandDataInDB(land.hashId);

			Action<bool> updateEnd = (networkError) =>
			{
				GameUIControl.Instance.ShowTips(false, string.Empty);
			};

			// payType 0 means gold; any other value means diamonds.
			if (db.payType == 0)
			{
				if (DataManager.I.currData.GetGold() < db.pay)
				{
					UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k900027"), null);
					return false;
				}

				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Format("k237", db.pay), () =>
				{
					DataManager.I.currData.ChangeGold(-db.pay);
					land.unlocked = true;
					land.humidity = 3000;
					MonoSingleton<AchievementTool>.Instance.CatchSeedsTree();

					GameUIControl.Instance.ShowTips(true, Localization.Get("k900024"));
					OnUpdate(updateEnd);
				}, null);
			}
			else
			{
				if (DataManager.I.currData.GetDiamond() < db.pay)
				{
					UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k4006"), null);
					return false;
				}

				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Format("k238", db.pay), () =>
				{
					DataManager.I.currData.ChangeDiamond(-db.pay);
					land.unlocked = true;
					land.humidity = 3000;
					MonoSingleton<AchievementTool>.Instance.CatchSeedsTree();

					GameUIControl.Instance.ShowTips(true, Localization.Get("k900024"));
					OnUpdate(updateEnd);
				}, null);
			}
			return false;
		}

		Action<string> rqEnd = (str) =>
		{
			if (string.IsNullOrEmpty(str))
			{
				GameUIControl.Instance.ShowTips(false, string.Empty);
				UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k232"), null);
				return;
			}

			Action<bool> end = (networkError) =>
			{
				GameUIControl.Instance.ShowTips(false, string.Empty);

				switch (land.state)
				{
					// If neither item 3132 nor item 3133 is held, a mall tip is shown. Otherwise
					// the use-items panel opens and receives the raw timestamp string for
					// planting.
					case FruitLandData.State.Nothing:
						int primaryId = 3132;
						int advancedId = 3133;
						int primaryNum = DataManager.I.currData.GetItemAmount(primaryId);
						int advancedNum = DataManager.I.currData.GetItemAmount(advancedId);
						if (primaryNum <= 0 && advancedNum <= 0)
						{
							MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k231"));
						}
						else
						{
							GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_UseItems, delegate (GameObject goo)
							{
								Panel_UseItems.Instance.UseSeed(str, land);
							});
						}
						break;
					case FruitLandData.State.Planting:
						GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_UseItems, delegate (GameObject go)
						{
							Panel_UseItems.Instance.UseFertilizer();
						});
						break;
					case FruitLandData.State.Rotten:
					case FruitLandData.State.RottenEnd:
						// The first action on a rotten plot tries a battle and falls back to
						// picking up if TryBattle returns false. battled is then set either way,
						// so later actions go straight to picking up.
						if (land.battled)
						{
							land.TryPickUp();
						}
						else
						{
							if (!land.TryBattle())
							{
								land.TryPickUp();
							}
						}
						land.battled = true;
						break;
					default:
						break;
				}

				// Views are refreshed after the state action, since that action may have changed
				// land data.
				List<FruitLandData> datas = DataManager.I.currData.landDatas;
				for (int i = 0, len = MonoSingleton<FruitLandMgr>.Instance.landObjs.Count; i < len; i++)
				{
					MonoSingleton<FruitLandMgr>.Instance.landObjs[i].UpdatePanel(datas[i].hashId);
				}
			};

			MonoSingleton<FruitLandMgr>.Instance.StartCoroutine(MonoSingleton<FruitLandMgr>.Instance.DoUpdate(str, null, end));
		};

		GameUIControl.Instance.ShowTips(true, Localization.Get("k900024"));
		DateTimeHelper.GetTimeStamp(rqEnd);
		return false;
	}

	/// <summary>
	/// Replaces all land records with fresh ones built by dataMgr, so Init must have loaded it. A
	/// save located in WI_F1_A1 also sends the player home.
	/// </summary>
	public static void Upgrade_2_6_0(GameData gd)
	{
		gd.landDatas.Clear();
		gd.landDatas.AddRange(MonoSingleton<FruitLandMgr>.Instance.dataMgr.MakeFruitLandDatas());

		if (gd.areaType == GameAreaType.WI_F1_A1)
		{
			MapManager.LetPlayerGoHome(gd);
		}
	}
    /// <summary>
    /// TryPlant runs for every id. Item 3131 adds 1000 humidity and is consumed only below 4000: at
    /// 3000 it reaches 4000 and uses one, and a second use shows k251 without consuming. Every
    /// other id always consumes one.
    /// </summary>
    public void toPlant(int seedId, string str, FruitLandData land)
    {
        Action<bool> end = (networkError2) =>
        {
            GameUIControl.Instance.ShowTips(false, string.Empty);
        };


        GameUIControl.Instance.ShowTips(true, Localization.Get("k245"));
        land.TryPlant(seedId);

        if (land.humidity < 4000 && seedId == 3131)
        {
            land.humidity += 1000;
            DataManager.I.currData.UpdateItemAmount(seedId, -1);
        }
        else if (land.humidity >= 4000 && seedId == 3131)
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k251"));
        }

        if (seedId != 3131)
        {
            DataManager.I.currData.UpdateItemAmount(seedId, -1);
        }

        // The tips shown above are hidden by end once DoUpdate finishes.
        MonoSingleton<FruitLandMgr>.Instance.StartCoroutine(MonoSingleton<FruitLandMgr>.Instance.DoUpdate(str, null, end));
        MonoSingleton<AchievementTool>.Instance.CatchSeedsTree();
    }
}

[Serializable]
public class AutoPickUpInDB
{
	public int hashId;
	public int days;
	public int type;
	public int pay;
	public string icon;
	public string titleKey;
	public string descKey;

	/// <summary>
	/// type 0 means gold, matching the type check in AddAutoPickTime.
	/// </summary>
	public bool IsPayGold()
	{
		return type == 0;
	}

	public string GetTitle()
	{
		return Localization.Get(titleKey);
	}

	public string GetDesc()
	{
		return Localization.Get(descKey);
	}
}

[Serializable]
public class Exchange
{
    /// <summary>
    /// Entries in the paired lists line up by index: itemAmounts[i] is the count for itemIds[i],
    /// and the same holds for the pokemon lists.
    /// </summary>
    [Serializable]
    public class Package
    {
        public int gold = 0;
        public int diamond = 0;
        public int achPoint = 0;
        public int gcTicket = 0;

        public List<int> itemIds = new List<int>();
        public List<int> itemAmounts = new List<int>();
        public List<int> pkmIds = new List<int>();
        public List<int> pkmAmounts = new List<int>();
    }

    public int hashId;
    public Package input = new Package();
    public Package output = new Package();

    /// <summary>
    /// Does not check balances itself; HasEnoughInput should pass first. Only positive input fields
    /// are deducted. Outputs are granted and queued for award display, except gcTicket, which is
    /// granted without a display.
    /// </summary>
    public void PayAndGet()
    {
        GameData data = DataManager.I.currData;

        if (input.gold > 0)
        {
            data.ChangeGold(-input.gold);
        }
        if (input.diamond > 0)
        {
            data.ChangeDiamond(-input.diamond);
        }
        if (input.achPoint > 0)
        {
            data.achiPoint -= input.achPoint;
        }
        if (input.gcTicket > 0)
        {
            data.ChangeGCTicket(-input.gcTicket);
        }

        for (int i = 0, len = input.itemIds.Count; i < len; i++)
        {
            data.UpdateItemAmount(input.itemIds[i], -input.itemAmounts[i]);
        }
        for (int i = 0, len = input.pkmIds.Count; i < len; i++)
        {
            for (int n = 0; n < input.pkmAmounts[i]; n++)
            {
                // Each unit removes one bag pokemon whose hashId matches the listed id.
                data.BagRemovePokemon(data.pokemons.Find(p => p.hashId == input.pkmIds[i]));
            }
        }

        if (output.gold > 0)
        {
            data.ChangeGold(output.gold);
            MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(output.gold, "icon_Resource_jinbi", Localization.Get("k80001"), 0);
        }
        if (output.diamond > 0)
        {
            data.ChangeDiamond(output.diamond);
            MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(output.diamond, "icon_Resource_zuanshi", Localization.Get("k80003"), 0);
        }
        if (output.achPoint > 0)
        {
            data.achiPoint += output.achPoint;
            MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(output.achPoint, string.Empty, Localization.Get("k80004"), 0);
        }
        if (output.gcTicket > 0)
        {
            data.ChangeGCTicket(output.gcTicket);
        }

        for (int i = 0, len = output.itemIds.Count; i < len; i++)
        {
            // Output item ids that ItemMgr does not know are skipped, with no grant and no
            // display.
            Item item = MonoSingleton<ItemMgr>.Instance.GetItem(output.itemIds[i]);
            if (item == null)
            {
                continue;
            }

            data.UpdateItemAmount(output.itemIds[i], output.itemAmounts[i]);
            MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(output.itemAmounts[i], item.database.icon, item.GetName(), 0);
        }
        for (int i = 0, len = output.pkmIds.Count; i < len; i++)
        {
            PokemonDataInDB db = PokemonMgr.Instance.GetPokemonDataInDB(output.pkmIds[i]);
            if (db == null)
            {
                continue;
            }

            for (int n = 0; n < output.pkmAmounts[i]; n++)
            {
                // Each unit captures a separate pokemon generated from the same table entry.
                data.CapturePokemon(db.RandomPokemon(1));
            }
            MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(output.pkmAmounts[i], db.image, db.GetName(), 0);
        }
    }

    /// <summary>
    /// Returns false at the first shortfall: currencies are checked first, then items, then bag
    /// pokemon.
    /// </summary>
    public bool HasEnoughInput()
    {
        GameData data = DataManager.I.currData;

        if (data.GetGold() < input.gold)
        {
            return false;
        }

        if (data.GetDiamond() < input.diamond)
        {
            return false;
        }

        if (data.achiPoint < input.achPoint)
        {
            return false;
        }

        if (data.GetGameCenterTicket() < input.gcTicket)
        {
            return false;
        }

        var items = new Dictionary<int, int>();

        int i = 0;
        int len = input.itemIds.Count;
        // Duplicate ids are summed before comparing. With itemIds [5,5], amounts [2,3] and 4 held,
        // the total need is 5, so the check fails.
        for (; i < len; i++)
        {
            int id = input.itemIds[i];
            if (!items.ContainsKey(id))
            {
                items.Add(id, input.itemAmounts[i]);
            }
            else
            {
                items[id] += input.itemAmounts[i];
            }
        }

        foreach (var item in items)
        {
            if (data.GetItemAmount(item.Key) < item.Value)
            {
                return false;
            }
        }

        items.Clear();
        // The same dictionary is reused for pokemon totals after being cleared.
        var pkms = items;

        i = 0;
        len = input.pkmIds.Count;
        for (; i < len; i++)
        {
            int id = input.pkmIds[i];
            if (!pkms.ContainsKey(id))
            {
                pkms.Add(id, input.pkmAmounts[i]);
            }
            else
            {
                pkms[id] += input.pkmAmounts[i];
            }
        }

        foreach (var item in pkms)
        {
            if (data.GetPkmAmountInBag(item.Key) < item.Value)
            {
                return false;
            }
        }

        items.Clear();
        return true;
    }
}

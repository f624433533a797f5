using System.Collections.Generic;
using UnityEngine;

// The feeding view of Panel_Details, opened by its feedBtn for the Pokemon shown (as Panel_Recover finds it): the
// feeding level and exp, and one FeedFruitItem row a fruit in the bag. Feeding costs the fruit and its price in gold
// (PokemonFeedDataMgr.FruitCost) and moves the feeding exp by what that fruit gives that Pokemon (FruitAddExp); a
// FeedTips line says how it went. A species that cannot be fed shows why (GetFeedFruitTips) and no feed buttons.
public class UIPokemonFeed : MonoBehaviour
{
	private const int IconGroup = 3030;

	// FeedTips cases
	private const int Liked = 1;
	private const int Disliked = 2;
	private const int MaxLevel = 3;
	private const int NoGold = 4;
	private const int LevelUp = 5;

	[SerializeField]
	private GameObject feedBtn;

	[SerializeField]
	private GameObject feed;

	[SerializeField]
	private UILabel labLevel;

	[SerializeField]
	private UILabel labExp;

	[SerializeField]
	private UILabel labTips;

	[SerializeField]
	private UITable fruitTable;

	[SerializeField]
	private FeedFruitItem fruitPrefab;

	[SerializeField]
	private FeedTips tipsPrefab;

	[SerializeField]
	private GameObject closeBtn;

	private PokemonData pd;

	private List<FeedFruitItem> rows = new List<FeedFruitItem>();

	void Start()
	{
		UIEventListener.Get(feedBtn).onClick = (go) => Open(DataManager.I.currData.GetPokemons()[Panel_Details.currPage]);
		UIEventListener.Get(closeBtn).onClick = (go) => feed.SetActive(false);
	}

	public void Open(PokemonData data)
	{
		pd = data;
		feed.SetActive(true);
		Refresh();
	}

	private void Refresh()
	{
		labLevel.text = pd.GetCurrentFeedLevel().ToString();
		labExp.text = pd.GetFeedRatioString();
		labTips.text = pd.GetFeedFruitTips();
		bool canFeed = labTips.text.Length == 0 && MonoSingleton<PokemonFeedMgr>.Instance.CanFeed(pd.hashId);
		for (int i = 0; i < rows.Count; i++)
		{
			rows[i].Release();
			Destroy(rows[i].gameObject);
		}
		rows.Clear();
		List<ItemData> fruits = DataManager.I.currData.GetFeedFruitItems();
		for (int i = 0; i < fruits.Count; i++)
		{
			Item fruit = fruits[i].Get();
			FeedFruitItem row = NGUITools.AddChild(fruitTable.gameObject, fruitPrefab.gameObject).GetComponent<FeedFruitItem>();
			row.SetFruitData(fruit.database.icon, fruit.GetName(), fruits[i].amount.ToString(), IconGroup);
			row.feedBtn.SetActive(canFeed);
			int fid = fruit.database.hashId;
			UIEventListener.Get(row.feedBtn).onClick = (go) => Feed(fid);
			rows.Add(row);
		}
		fruitTable.repositionNow = true;
	}

	private void Feed(int fid)
	{
		PokemonFeedDataMgr data = MonoSingleton<PokemonFeedMgr>.Instance.Data;
		FeedExpData fed = data.FruitAddExp(fid, pd.hashId);
		int cost = data.FruitCost(fid);
		GameData gd = DataManager.I.currData;
		int tip;
		if (pd.IsMaxFeedLevel())
		{
			tip = MaxLevel;
		}
		else if (gd.GetGold() < cost)
		{
			tip = NoGold;
		}
		else
		{
			gd.ChangeGold(-cost);
			gd.UpdateItemAmount(fid, -1);
			int level = pd.GetCurrentFeedLevel();
			pd.CalFeedExp(fed.addExp);
			tip = pd.GetCurrentFeedLevel() > level ? LevelUp : fed.addExp >= 0 ? Liked : Disliked;
		}
		string fruitName = string.IsNullOrEmpty(fed.fruitKey) ? MonoSingleton<ItemMgr>.Instance.GetItem(fid).GetName() : Localization.Get(fed.fruitKey);
		NGUITools.AddChild(feed, tipsPrefab.gameObject).GetComponent<FeedTips>().SetInformation(tip, pd, fruitName);
		Refresh();
	}
}

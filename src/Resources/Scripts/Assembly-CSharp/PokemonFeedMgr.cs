using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// Feeding legendary Pokemon: who can be fed (the PokemonFeedDataMgr table) and the feed levels
// (Resources "PokemonFeedLevels": {"exps":[exp of each level], "keys":[tip key of each FeedTips case]}).
public class PokemonFeedMgr : MonoSingleton<PokemonFeedMgr>
{
	private class Levels
	{
		public List<int> exps = new List<int>();

		public List<string> keys = new List<string>();
	}

	private static Levels levels = new Levels();

	private PokemonFeedDataMgr table;

	public void Init()
	{
		table = Resources.Load<PokemonFeedDataMgr>("PokemonFeedDataMgr");
		levels = JsonConvert.DeserializeObject<Levels>(Resources.Load<TextAsset>("PokemonFeedLevels").text);
	}

	// the table: who is fed, what each fruit gives and costs
	public PokemonFeedDataMgr Data
	{
		get { return table; }
	}

	public bool CanFeed(int pkmId)
	{
		return table.CanFeed(pkmId);
	}

	public static int GetExp(int feedLevelIndex)
	{
		return levels.exps[feedLevelIndex];
	}

	public static string GetKey(int index)
	{
		return levels.keys[index];
	}
}

/*
 * Fills the quick-use buttons with the player's owned items of one kind and runs a use action when
 * one is tapped. UseSeed, UseFertilizer and UseFishingRod each pass Show an item type and an
 * action; the seed and fertilizer actions also close the panel, while the rod's leaves it open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The quick-use bar by the A button: one button per owned seed, fertilizer or fishing rod; a tap uses that item.
public class Panel_UseItems : MonoBehaviour
{
	public static Panel_UseItems Instance { get; private set; }

	public List<UISprite> btnItems = new List<UISprite>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void UseSeed(string timeStamp, FruitLandData land)
	{
		Show<FruitSeed>(seed =>
		{
			MonoSingleton<FruitLandMgr>.Instance.toPlant(seed.database.hashId, timeStamp, land);
			GameUIControl.Instance.DeletePanel(gameObject);
		});
	}

	public void UseFertilizer()
	{
		Show<Fertilizer>(fertilizer =>
		{
			fertilizer.ApplyUsingInPanel(-1);
			GameUIControl.Instance.DeletePanel(gameObject);
		});
	}

	public void UseFishingRod()
	{
		Show<FishingPole>(pole => pole.ApplyUsingInPanel(-1));
	}

	private void Show<T>(Action<T> onUse) where T : Item
	{
		GameData data = DataManager.I.currData;
		// Only items with an amount above zero get a button; buttons beyond that count are hidden,
		// and items beyond the button count get none.
		List<T> owned = MonoSingleton<ItemMgr>.Instance.GetItems<T>().FindAll(item => data.GetItemAmount(item.database.hashId) > 0);
		for (int i = 0; i < btnItems.Count; i++)
		{
			bool used = i < owned.Count;
			btnItems[i].gameObject.SetActive(used);
			if (!used)
			{
				continue;
			}
			T item = owned[i];
			btnItems[i].spriteName = item.database.icon;
			UIEventListener.Get(btnItems[i].gameObject).onClick = (go) =>
			{
				ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
				onUse(item);
			};
		}
	}
}

/*
 * OpenMenu fills the slots from the save's bag in order, so slot index and bag index match. The
 * slots report taps and drags back here: a tap opens Panel_Details at that index, and a drag keeps
 * its source and its current target until OnDragEnd swaps them in the save and redraws. A tutorial
 * callback set beforehand runs once, after Panel_Details has loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The team menu (GameUIType.pnl_elves): one UIPokemonSlot per bag Pokemon; a tap opens Panel_Details, a drag swaps two;
// the Pokedex button opens Panel_Handbook; close goes back to the map.
public class UIPokemonMenu : UISingleton<UIPokemonMenu>
{
	public List<UIPokemonSlot> slots = new List<UIPokemonSlot>();

	public GameObject closeBtn;

	// the Pokedex (Panel_Handbook closes back to this menu)
	public GameObject handbookBtn;

	private Action tutorialEvent;

	private UIPokemonSlot dragFrom;

	private UIPokemonSlot dragOver;

	void Start()
	{
		UIEventListener.Get(closeBtn).onClick = (go) =>
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
			if (UISingleton<Panel_Money>.Instance != null)
			{
				UISingleton<Panel_Money>.Instance.Show(false);
			}
			// Panel_Money is hidden first, since it is not part of this panel.
			GameUIControl.Instance.DeletePanel(gameObject);
		};
		UIEventListener.Get(handbookBtn).onClick = (go) =>
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
			// This menu is deleted only after Panel_Handbook has loaded and been initialised, so
			// it stays up until then.
			GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Handbook, (gu) =>
			{
				gu.GetComponent<Panel_Handbook>().Init(0, 0);
				GameUIControl.Instance.DeletePanel(gameObject);
			});
		};
	}

	public void OpenMenu()
	{
		root.SetActive(true);
		List<PokemonData> pokemons = DataManager.I.currData.GetPokemons();
		for (int i = 0; i < slots.Count; i++)
		{
			// Slots beyond the bag's count get null and show empty.
			slots[i].UpdatePanel(i < pokemons.Count ? pokemons[i] : null);
		}
	}

	public void OnClick(UIPokemonSlot slot)
	{
		int index = slots.IndexOf(slot);
		// A tap on an empty slot does nothing.
		if (index < 0 || index >= DataManager.I.currData.GetPokemons().Count)
		{
			return;
		}
		ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
		// currPage is set before loading, so Panel_Details opens on the tapped Pokemon.
		Panel_Details.currPage = index;
		GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Details, (go) =>
		{
			GameUIControl.Instance.DeletePanel(gameObject);
			if (tutorialEvent != null)
			{
				tutorialEvent();
				// The callback is cleared after it runs, so it fires only once.
				tutorialEvent = null;
			}
		});
	}

	public void OnDragStart(UIPokemonSlot slot)
	{
		dragFrom = slot;
		dragOver = null;
	}

	public void OnDragOver(UIPokemonSlot slot)
	{
		dragOver = slot;
	}

	public void OnDragOut(UIPokemonSlot slot)
	{
		// Only the current target is cleared, so leaving an older slot after entering a new one
		// keeps the new target.
		if (dragOver == slot)
		{
			dragOver = null;
		}
	}

	public void OnDragEnd()
	{
		// A drop outside any slot, or back onto the start slot, swaps nothing.
		if (dragFrom != null && dragOver != null && dragFrom != dragOver)
		{
			if (DataManager.I.currData.SwapPokemonsInBag(slots.IndexOf(dragFrom), slots.IndexOf(dragOver)))
			{
				// The menu is redrawn only when the swap reports success.
				OpenMenu();
			}
		}
		dragFrom = null;
		dragOver = null;
	}

	public void SetTutorialEvent(Action callback)
	{
		tutorialEvent = callback;
	}

	public UIWidget GetFirstPkmBtn()
	{
		// This needs at least one slot, because slots[0] is read without a check.
		return slots[0].GetComponent<UIWidget>();
	}
}

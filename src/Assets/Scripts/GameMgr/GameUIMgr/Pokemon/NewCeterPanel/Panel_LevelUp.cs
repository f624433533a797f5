using System;
using System.Collections.Generic;
using UnityEngine;

// The level-up popup: a Pokemon's level and six stats before and after; the confirm button closes it and goes on.
public class Panel_LevelUp : MonoBehaviour
{
	public UILabel labName;

	public UILabel labOldLv;

	public UILabel labNewLv;

	public UILabel labExp;

	public List<UILabel> labOldAbilities = new List<UILabel>();

	public List<UILabel> labNewAbilities = new List<UILabel>();

	public GameObject btnConfirm;

	// The name of now, the level and stats of old (at level oldLv) against those of newer, and the exp given.
	private void Fill(PokemonData now, PokemonData old, PokemonData newer, int oldLv, int exp)
	{
		labName.text = now.GetDatabase().GetName();
		labOldLv.text = oldLv.ToString();
		labNewLv.text = newer.lv.ToString();
		labExp.text = exp.ToString();
		PokemonAbility oldAbility = old.GetAbility();
		PokemonAbility newAbility = newer.GetAbility();
		for (int i = 0; i < labOldAbilities.Count; i++)
		{
			labOldAbilities[i].text = oldAbility.GetAbilityParam(i).ToString();
			labNewAbilities[i].text = newAbility.GetAbilityParam(i).ToString();
		}
	}

	public void ShowPanel(PokemonData old, PokemonData now, int oldLv, int exp, Action onEnd)
	{
		Fill(now, old, now, oldLv, exp);
		UIEventListener.Get(btnConfirm).onClick = (go) =>
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
			GameUIControl.Instance.DeletePanel(gameObject);
			if (onEnd != null)
			{
				onEnd();
			}
		};
	}

	// The first of several level-ups in a row (Panel_Details): old level lv and stats of old against those of mid; the
	// confirm button runs a, then b, which shows the next step on this same panel (so it is not closed here).
	public void NewShowPanel(PokemonData old, PokemonData now, PokemonData mid, int lv, int exp, Action a, Action b)
	{
		Fill(now, old, mid, lv, exp);
		UIEventListener.Get(btnConfirm).onClick = (go) =>
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
			if (a != null)
			{
				a();
			}
			if (b != null)
			{
				b();
			}
		};
	}
}

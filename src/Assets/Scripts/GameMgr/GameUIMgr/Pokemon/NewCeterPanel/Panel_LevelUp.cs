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

	public void ShowPanel(PokemonData old, PokemonData now, int oldLv, int exp, Action onEnd)
	{
		labName.text = now.GetDatabase().GetName();
		labOldLv.text = oldLv.ToString();
		labNewLv.text = now.lv.ToString();
		labExp.text = exp.ToString();
		PokemonAbility oldAbility = old.GetAbility();
		PokemonAbility newAbility = now.GetAbility();
		for (int i = 0; i < labOldAbilities.Count; i++)
		{
			labOldAbilities[i].text = oldAbility.GetAbilityParam(i).ToString();
			labNewAbilities[i].text = newAbility.GetAbilityParam(i).ToString();
		}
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
		labName.text = now.GetDatabase().GetName();
		labOldLv.text = lv.ToString();
		labNewLv.text = mid.lv.ToString();
		labExp.text = exp.ToString();
		PokemonAbility oldAbility = old.GetAbility();
		PokemonAbility midAbility = mid.GetAbility();
		for (int i = 0; i < labOldAbilities.Count; i++)
		{
			labOldAbilities[i].text = oldAbility.GetAbilityParam(i).ToString();
			labNewAbilities[i].text = midAbility.GetAbilityParam(i).ToString();
		}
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

using System;
using UnityEngine;

// The skill memory panel (GameUIType.pnl_skill): a Pokemon relearns a skill it has known.
public class UISkillSettings : MonoBehaviour
{
	private static PokemonData current;

	public static void SetCurrent(PokemonData pd)
	{
		current = pd;
	}

	public void UpdatePanel()
	{
		throw new NotImplementedException();
	}
}

/*
 * Fills the ability panel from the Pokemon passed to the static SetCurrent, which must be called
 * before UpdatePanel or current is null. For each index of labAbilities, UpdatePanel writes the
 * computed stat, the effort value and the individual value of that index, so labStruggling and
 * labIndividual must be at least as long.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BattleCommand
{
	// The ability panel (GameUIType.pnl_ability) of one Pokemon: its six stats, effort and individual values, in Abilities order;
	// closeBtn closes it.
	public class UIAbilityMenu : UISingleton<UIAbilityMenu>
	{
		/// <summary>
		/// Static, so every instance of the panel reads the same Pokemon.
		/// </summary>
		private static PokemonData current;

		public UILabel labName;

		public List<UILabel> labAbilities = new List<UILabel>();

		public List<UILabel> labStruggling = new List<UILabel>();

		public List<UILabel> labIndividual = new List<UILabel>();

		public GameObject closeBtn;

		public static void SetCurrent(PokemonData pd)
		{
			current = pd;
		}

		void Start()
		{
			// The close button removes the panel through GameUIControl.
			UIEventListener.Get(closeBtn).onClick = (go) => GameUIControl.Instance.DeletePanel(gameObject);
		}

		public void UpdatePanel()
		{
			root.SetActive(true);
			labName.text = current.GetDatabase().GetName();
			PokemonAbility ability = current.GetAbility();
			for (int i = 0; i < labAbilities.Count; i++)
			{
				labAbilities[i].text = ability.GetAbilityParam(i).ToString();
				labStruggling[i].text = current.struggling.GetAbilityParam(i).ToString();
				labIndividual[i].text = current.individual.GetAbilityParam(i).ToString();
			}
		}
	}
}

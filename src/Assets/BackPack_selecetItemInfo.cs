/*
 * Shows one Pokemon in a cell, either from a party PokemonData (SetInfo) or from a BattlePkm in a
 * fight (SetInfo2). Reset blanks the icon and all three labels.
 */
using UnityEngine;

namespace Database
{
	// One of the six Pokemon cells of Backpack_SelectPanel.
	public class BackPack_selecetItemInfo : MonoBehaviour
	{
		public UISprite spIcon;

		public UILabel labName;

		public UILabel labLv;

		public UILabel labHealth;

		public void Reset()
		{
			spIcon.spriteName = string.Empty;
			labName.text = string.Empty;
			labLv.text = string.Empty;
			labHealth.text = string.Empty;
		}

		public void SetInfo(PokemonData pd)
		{
			spIcon.spriteName = pd.GetDatabase().icon;
			labName.text = pd.GetDatabase().GetName();
			labLv.text = pd.lv.ToString();
			labHealth.text = pd.GetHealthBarString();
		}

		public void SetInfo2(BattlePkm pkm)
		{
			// Only the icon comes from the Pokemon table row found by hashId. Name, level and
			// health are taken from the battle copy, shown as current/max, e.g. 35/50.
			spIcon.spriteName = PokemonMgr.Instance.GetPokemonDataInDB(pkm.hashId).icon;
			labName.text = pkm.pkmName;
			labLv.text = pkm.level.ToString();
			labHealth.text = string.Format("{0}/{1}", pkm.health, pkm.maxHealth);
		}
	}
}

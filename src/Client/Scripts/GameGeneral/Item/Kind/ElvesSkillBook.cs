using System.Collections.Generic;
using UnityEngine;

// A skill book: it teaches the skill of its own id (books are the items below 3000, as skills are). The backpack sets
// SkillBookID before use; with four skills equipped Panel_GetNewSkill lets the player swap one out and takes the book then.
public class ElvesSkillBook : Item
{
	public static int SkillBookID;

	// the book was used from the backpack: Panel_GetNewSkill hides Backpack_SelectPanel when it closes
	public static bool NotFoundObj;

	// Backpack_SelectPanel's confirm shows no message box this time
	public static bool NotFoundStr;

	public override void ApplyUsingInPanel(int useAmount)
	{
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel((PokemonData pokeData, ICount icount) => EndSelect(pokeData, icount, useAmount));
	}

	private string EndSelect(PokemonData pokeData, ICount icount, int useAmount)
	{
		icount.count = 0;
		SkillDataInDB skill = SkillDataMgr.Instance.GetData(database.hashId);
		if (pokeData.HasSkill(skill.hashId))
		{
			return string.Format(Localization.Get("skillbook_known"), pokeData.GetDatabase().GetName(), skill.GetName());
		}
		SkillData learned;
		pokeData.TryLearnSkill(skill.hashId, out learned);
		if (pokeData.skillEquiped.Contains(learned))
		{
			icount.count = useAmount;
			return string.Format(Localization.Get("skillbook_learnt"), pokeData.GetDatabase().GetName(), skill.GetName());
		}
		NotFoundObj = true;
		NotFoundStr = true;
		GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetSkill, delegate(GameObject go)
		{
			GetNewSkillUIInfo info = new GetNewSkillUIInfo();
			info.target = pokeData;
			info.skillLearned.Add(learned);
			go.GetComponent<Panel_GetNewSkill>().Show(new List<GetNewSkillUIInfo> { info }, null);
		});
		return string.Empty;
	}
}

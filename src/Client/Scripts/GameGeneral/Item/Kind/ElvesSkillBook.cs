using System;

// A skill book: the backpack sets SkillBookID before use; Panel_GetNewSkill takes one away when the skill is learnt.
public class ElvesSkillBook : Item
{
	public static int SkillBookID;

	// the book was used from the backpack: Panel_GetNewSkill hides Backpack_SelectPanel when it closes
	public static bool NotFoundObj;

	// Backpack_SelectPanel's confirm shows no message box this time
	public static bool NotFoundStr;

	public override void ApplyUsingInPanel(int useAmount)
	{
		throw new NotImplementedException();
	}
}

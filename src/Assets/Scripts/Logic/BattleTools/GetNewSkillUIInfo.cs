/*
 * Lists the skills a given pokemon learned, for the new-skill UI.
 */
using System.Collections.Generic;

public class GetNewSkillUIInfo
{
    public PokemonData target;
    public List<SkillData> skillLearned = new List<SkillData>();
}

/// <summary>
/// Two kinds of skill mask: AbilityUp is 0, AbilityDown is 1.
/// </summary>
public enum SkillMaskType
{
    AbilityUp,
    AbilityDown,
}

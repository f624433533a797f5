/// <summary>
/// A skill's damage kind; Buff_ChangeSkillAttrLimitRound leaves Buff skills unchanged.
/// </summary>
public enum DamageType
{
    Buff,
    Physical,
    Specific,
}

/// <summary>
/// Six outcomes numbered 0 to 5; None, at 0, is the default of an unset field.
/// </summary>
public enum SkillActionEndType
{
    None,
    Damage,
    Buff,
    DodgeBuff,
    DodgeDamage,
    Skip,
}

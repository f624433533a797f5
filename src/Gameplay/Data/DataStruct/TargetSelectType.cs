/// <summary>
/// Type of SkillDataInDB.buffSelect: DamageTarget is 0 and BuffTarget is 1.
/// </summary>
public enum TargetSelectType
{
    DamageTarget,
    BuffTarget,
}

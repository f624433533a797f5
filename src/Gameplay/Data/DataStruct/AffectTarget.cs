/// <summary>
/// Who a skill's damage or buff reaches; SkillDataInDB.damageTarget defaults to Enemy.
/// </summary>
public enum AffectTarget
{
    Self,
    Enemy,
    RandomEnemy,
    Enemies,
    Member,
    RandomMember,
    Members,
    All,
}

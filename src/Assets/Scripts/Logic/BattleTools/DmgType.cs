/// <summary> 伤害的类型 (rise text / message flags of a DmgInfo) </summary>
public enum DmgType
{
    Physical,
    Specific,
    Restraint,
    AttWeak,
    AttUpDmg,
    Critical,
    ForceCritical,
    CriticalFailedFromChaos,
    Double,
    RemainOneHp,
    OneHitKill,
    OneHitKillFailed,
    Burn,
    Poisoning,
}

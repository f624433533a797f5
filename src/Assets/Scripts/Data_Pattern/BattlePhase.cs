/// <summary> buff的触发时机 </summary>
public enum BattlePhase
{
    None,
    TurnBegin,
    BeforeAction,
    AfterAction,
    AfterDamage,
    AfterDodge,
    TurnEnd,
    /// <summary>
    /// AfterAttach is BattleBuffDataInDB's default for all three of its triggers.
    /// </summary>
    AfterAttach,
}

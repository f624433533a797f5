/*
 * Seven values, None at 0 through PerishTogether at 6.
 */
namespace TeldaZa
{
    /// <summary> Buff_ForCountHp 的计算方式 </summary>
    public enum BuffWay
    {
        None,
        Same,
        ReduceToSame,
        GetSelfHalfHp,
        GetSelfHpForTenTurn,
        AttackAndGetHp,
        PerishTogether,
    }
}

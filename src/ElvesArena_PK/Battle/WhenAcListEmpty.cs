/// <summary>
/// Three outcomes, valued 0 to 2, for when the action list runs empty.
/// </summary>
public enum WhenAcListEmpty
{
    ToPlayTurnCounterAnim,
    ToTurnEnd,
    ToNextTurn,
}

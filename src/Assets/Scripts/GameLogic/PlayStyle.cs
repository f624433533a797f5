/// <summary>
/// Three play modes, numbered from zero: Order, Loop, PingPong.
/// </summary>
public enum PlayStyle
{
    Order,
    Loop,
    PingPong,
}

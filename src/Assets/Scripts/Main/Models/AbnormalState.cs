/// <summary> 异常状态 (the values 1..7 index the k5052..k5058 names and the state icons) </summary>
public enum AbnormalState
{
    None = 0,
    Poisoning = 1,
    Burn = 2,
    Palsy = 3,
    Sleep = 4,
    Frozen = 5,
    Chaos = 6,
    Afraid = 7,
    All,
    Aimless,
    BaseValueChange,
}

/// <summary>
/// Three choices with implicit values 0, 1 and 2, in declaration order.
/// </summary>
public enum CapturedTitle
{
    GetANewPkm,
    GetCeleMonster,
    CapANewPkm,
}

/// <summary>
/// An item kind that adds no members or behaviour to Item.
/// </summary>
public class SpecialTemperPackage : Item
{
}

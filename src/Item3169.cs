/// <summary>
/// An Item subclass with no members of its own; it behaves as Item.
/// </summary>
public class Item3169:Item
{
}

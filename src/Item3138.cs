/// <summary>
/// Item subclass with no members, so it keeps every default behaviour of Item.
/// </summary>
public class Item3138:Item
{
}

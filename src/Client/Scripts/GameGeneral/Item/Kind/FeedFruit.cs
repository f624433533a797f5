/// <summary>
/// Item kind with no members of its own; everything comes from Item.
/// </summary>
public class FeedFruit : Item
{

}

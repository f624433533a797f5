/// <summary>
/// An item kind that adds nothing to Item; it inherits everything.
/// </summary>
public class TemperCard : Item
{
}

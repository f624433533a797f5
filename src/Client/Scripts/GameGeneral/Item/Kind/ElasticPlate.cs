/// <summary>
/// Item kind with no members of its own; all behaviour comes from Item.
/// </summary>
public class ElasticPlate : Item
{

}

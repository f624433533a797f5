/// <summary>
/// Item kind with no members beyond what Item provides.
/// </summary>
public class Aircraft : Item
{

}

/// <summary>
/// Item subtype that carries an incubator kind; Normal is the only kind.
/// </summary>
public class Incubator:Item
{
	public enum Enums
	{
		Normal
	}

	public Enums type;
}

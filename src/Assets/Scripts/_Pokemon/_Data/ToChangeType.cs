// What PokemonAreaSettings.TimeToChange reads from a time stamp.
public enum ToChangeType
{
	Week
}

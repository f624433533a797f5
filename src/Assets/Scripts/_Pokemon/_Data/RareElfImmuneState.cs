// A rare wild Pokemon's immunity (PokemonAreaSettings.elveCharacteristic); RandomState picks one of the list.
public enum RareElfImmuneState
{
	None = 0,
	ImmuneSleep,
	ImmuneBound,
	ImmunePoisoning,
	ImmuneBurn,
	ImmunePalsy,
	ImmuneFrozen,
	ImmuneChaos,
	ImmuneAfraid,
	RandomState
}

// The six stats of PokemonAbility, in the order of their int index.
public enum Abilities
{
	Health,
	Attack,
	Defence,
	SpecificAttack,
	SpecificDefence,
	Speed
}

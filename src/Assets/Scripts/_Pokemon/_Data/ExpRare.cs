// A Pokemon's exp curve (PokemonDataInDB.expRare), the key of its ExpSettings row.
public enum ExpRare
{
	A,
	D
}

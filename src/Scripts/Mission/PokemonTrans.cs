// The Pokemon offered in a trade.
public class PokemonTrans : MissionParam
{
    /// <summary>
    /// Carries the offered Pokemon's whole data, not only its id.
    /// </summary>
    public PokemonData pokemon;
}

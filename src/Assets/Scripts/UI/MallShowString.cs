/// <summary>
/// Plain data holder for one mall entry's amount, name, icon, hash and PokemonData.
/// </summary>
public class MallShowString
{
    public int amount;
    public string name;
    public string icon;
    public int hashId;
    public PokemonData _pd;
}

// How many Pokemon of the wanted kind the player has got.
public class GetPokemonNum : MissionParam
{
    public int count;
    public bool isfinished;
}

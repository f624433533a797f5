// Result of a check or mini-game a mission waits for.
public class MissionPass : MissionParam
{
    /// <summary>
    /// The only outcome carried; no score or detail comes with it.
    /// </summary>
    public bool pass;
}

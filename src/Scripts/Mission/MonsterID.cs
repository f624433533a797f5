// A Pokemon was defeated or caught.
public class MonsterID : MissionParam
{
    /// <summary>
    /// Defeat and capture share this parameter, with nothing to tell them apart.
    /// </summary>
    public int monsterId;
}

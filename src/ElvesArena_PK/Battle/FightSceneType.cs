/// <summary>
/// Four battle scene kinds: Default, sand, Wood and Water, valued 0 to 3.
/// </summary>
public enum FightSceneType
{
    Default,
    sand,
    Wood,
    Water,
}

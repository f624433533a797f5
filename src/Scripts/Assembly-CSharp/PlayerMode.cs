/// <summary>
/// Three modes, SELF, NPC and AI, valued 0, 1 and 2.
/// </summary>
public enum PlayerMode
{
    SELF,
    NPC,
    AI,
}

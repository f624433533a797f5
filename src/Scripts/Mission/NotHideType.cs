// Missions kept out of the NPC task list, and why.
public enum NotHideType
{
    /// <summary>
    /// Starts at 1, so zero, the default value, names no member.
    /// </summary>
    TalkManyTimes = 1
}

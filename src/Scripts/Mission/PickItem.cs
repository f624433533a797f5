// Sent when a task object on the map is picked up.
public class PickItem : MissionParam
{
    /// <summary>
    /// Names the picked object by its hash id.
    /// </summary>
    public int item_hashId;
}

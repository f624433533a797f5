// The message MissionManager.SendParam routes to the mission whose hashId it names.
public class MissionParam
{
    public int hashId;
}

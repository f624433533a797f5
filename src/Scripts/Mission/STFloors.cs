// The time-space tower floor reached.
public class STFloors : MissionParam
{
    /// <summary>
    /// Holds only the current floor; earlier floors are not listed.
    /// </summary>
    public int currentfloor;
}

// Result code a step passes to Mission.SetState.
public enum PerformMissionCode
{
    Success = 3
}

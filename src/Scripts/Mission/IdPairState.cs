using System;

// "Set mission id to this state": what a mission unlocks when picked up or finished.
[Serializable]
public class IdPairState
{
    public int id;
    public MissionState toState;
}

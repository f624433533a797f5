// A mission's state as saved in MissionData.state. Several names of the code mean the same value.
public enum MissionState
{
    UnLocked = 1,
    UnAccepted = 1,
    UnFinished = 2,
    Doing = 3,
    Finished = 3,
    Handled = 3,
    WaitingForSubmit = 3,
    Awarded = 4
}

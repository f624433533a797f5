// What a mutable object does when its event fires.
public enum MoHandleType
{
    /// <summary>
    /// Values 0 to 8 follow this order; new kinds keep old values only when added last.
    /// </summary>
    SelImg, Move, Password, Lock, Disappear, Appear, ActMission, PlayEffect, Pressure
}

/// <summary> 联机战斗中精灵正在播放的动画; None and Idle are one state, no animation (LBattleMgr waits for None, LBattlePkm ends each animation on Idle) </summary>
public enum PkmAnims
{
    None,
    Idle = None,
    Enter,
    Exit,
    Dead,
    Wound,
    HPBar,
    Attack,
    MdRank,
    Abnormal,
}

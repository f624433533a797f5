/// <summary> 联机战斗中精灵正在播放的动画 </summary>
public enum PkmAnims
{
    None,
    Idle,
    Enter,
    Exit,
    Dead,
    Wound,
    HPBar,
    Attack,
    MdRank,
    Abnormal,
}

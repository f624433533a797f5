/// <summary> 场上精灵血条的数据 </summary>
public class UIPkmNotInBag
{
    public int level;
    public int attribute;
    public int attribute2;
    /// <summary>
    /// Whole points together with maxHp, where a list row keeps a single hpRate.
    /// </summary>
    public int hp;
    public int maxHp;
    public string pkmIcon;
    public string pkmName;
    public bool teamLeft;
}

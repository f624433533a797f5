/// <summary> 战斗中精灵列表的一行 </summary>
public class UIPkmInBag
{
    public int inBagIndex;
    public int level;
    public int attribute;
    public int attribute2;
    /// <summary>
    /// HP as one float, whereas the on-field bar data keeps hp and maxHp apart.
    /// </summary>
    public float hpRate;
    public string pkmIcon;
    public string pkmName;
    public bool teamLeft;
}

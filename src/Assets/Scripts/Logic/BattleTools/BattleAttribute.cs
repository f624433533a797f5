/// <summary> 属性 (element ids: 1..10 index the type chart, 11 the ordinary skills) </summary>
public static class BattleAttribute
{
    public const int NONE = 0;
    public const int GRASS = 1;
    public const int WATER = 2;
    public const int WIND = 3;
    public const int FIRE = 4;
    public const int EARTH = 5;
    public const int THUNDER = 6;
    public const int MACROMOLECULE = 7;
    public const int GERDOU = 8;
    public const int LIGHT = 9;
    public const int DARK = 10;
    public const int GENERAL = 11;
}

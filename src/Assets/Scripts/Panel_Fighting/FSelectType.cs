/// <summary> 一级菜单按钮, the value is the index in Panel_Fighting.selNodes </summary>
public enum FSelectType
{
    Catch = 0,
    Elves = 1,
    Fight = 2,
    Recover = 3,
    Runaway = 4,
}

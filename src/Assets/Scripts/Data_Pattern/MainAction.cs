/// <summary> 行动类型; the larger value acts first (Comparisons.SortBattleAction) </summary>
public enum MainAction
{
    Pass,
    Skill,
    Item,
    Capture,
    Switch,
    Escape,
    Enter,
}

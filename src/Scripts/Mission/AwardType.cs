// What a MissionAward gives.
public enum AwardType
{
    Gold,
    Exp,
    Diamond,
    Item,
    Pokemon,
    AcPoint
}

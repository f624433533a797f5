/// <summary> 稀有度 ((int)rare + 3 indexes BattleDataMgr.captureOdds) </summary>
public enum PkmRare
{
    Rare,
    HighRare,
    SuperRare,
    UltraRare,
}

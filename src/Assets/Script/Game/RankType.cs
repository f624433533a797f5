// The stat an item's rank boost raises (GameData.ItemModifyRanksFunction).
public enum RankType
{
    AtkSatk, DefSdef, exp
}

// A stat-boost item in force (kept in GameData.listRTC), shown around the hero by RoleBfx.
public enum RankTypeCount
{
    None, SmallAtkSatk, BigAtkSatk, SmallDefSdef, BigDefSdef, SmallExp, BigExp
}

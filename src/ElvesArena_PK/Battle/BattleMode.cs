/// <summary>
/// Kind of battle passed to BattleMgr.StartBattle, such as GodMonster for celestial challenges.
/// </summary>
public enum BattleMode
{
    NotBattling,
    FieldMonster,
    Story,
    NPC,
    GodMonster,
    CopyBoss,
    SpaceTimeGate,
    BigChaosFight,
}

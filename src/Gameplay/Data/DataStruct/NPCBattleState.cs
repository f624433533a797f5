// What talking to an NPC starts: nothing more, its mission (MissionManager.SendParam), or a trainer battle for awards.
public enum NPCBattleState
{
    DoNotBattle,
    BattleAndSendMissionParam,
    BattleAndGetAwards
}

// A trainer NPC's battle when talked to: beaten, it gives its awards (BattleMgr) and does not fight again.
public class FightTalk : MonoSingleton<FightTalk>
{
    public void AfterFight(NPCBase npc)
    {
        GameUIControl.Instance.NotAllowControl();
        BattleMgr bMgr = MonoSingleton<BattleMgr>.Instance;
        bMgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
        bMgr.AddPlayer(BattlePlayer.GenerateNPCPlayer(npc.nameKey));
        bMgr.StartBattle(BattleMode.NPC, FightSceneType.Default, result =>
        {
            if (result.leftWinner)
            {
                npc.loadData.battleState = NPCBattleState.DoNotBattle;
            }
            GameUIControl.Instance.AllowControl();
        });
    }
}

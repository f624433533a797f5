using System.Collections.Generic;

// A trainer NPC's battle when talked to: beaten, it gives its awards (BattleMgr) and does not fight again.
// In a fight-club run (UIFightClub.InfightClub: FightClub.InFight) a club trainer (a row of FightClubDataMgr) fights
// with its club team, scaled by its row (BattlePlayer.GenerateNPCPlayer2); when the last of the day's trainers is
// beaten the run is won: the level's trophy (FightClubDataMgr.GetFightItem/GetFightItemNum) is paid and the next
// level opens. Lost, the hero is taken to the born point and the team healed there, as a lost wild battle ends
// (BattleMgr.EndBattle). The battle screen hides and shows the controls itself (FightManager), so a battle that can't
// start (the team's HP at 0) leaves them as they were.
public class FightTalk : MonoSingleton<FightTalk>
{
    const int MaxLayer = 5;

    public void AfterFight(NPCBase npc)
    {
        BattleMgr bMgr = MonoSingleton<BattleMgr>.Instance;
        bMgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
        int clubRow = GetFightClubRow(npc.nameKey);
        if (clubRow >= 0)
        {
            List<int> team = MonoSingleton<FightClubDataMgr>.Instance.GetNpcPkm()[clubRow];
            bMgr.AddPlayer(BattlePlayer.GenerateNPCPlayer2(npc.nameKey, team, clubRow));
        }
        else
        {
            bMgr.AddPlayer(BattlePlayer.GenerateNPCPlayer(npc.nameKey));
        }
        bMgr.StartBattle(BattleMode.NPC, FightSceneType.Default, result =>
        {
            if (result.leftWinner)
            {
                npc.loadData.battleState = NPCBattleState.DoNotBattle;
                if (clubRow >= 0)
                {
                    TryFinishFightClub();
                }
            }
            else if (!BattleMgr.CanStartBattle())
            {
                MapManager.Instance.ForceToBornPoint();
            }
        });
    }

    /// <summary>The trainer's row in the fight-club table while a run is on, else -1.</summary>
    static int GetFightClubRow(string key)
    {
        if (!DataManager.I.currData.FightClub.InFight)
        {
            return -1;
        }
        FightClubDataMgr fc = MonoSingleton<FightClubDataMgr>.Instance;
        fc.InitList();
        string[] keys = fc.GetNpcNamekey();
        return keys == null ? -1 : System.Array.IndexOf(keys, key);
    }

    static void TryFinishFightClub()
    {
        GameData data = DataManager.I.currData;
        FCLvdata club = data.FightClub;
        for (int i = 0; i < club.npcList.Count; i++)
        {
            if (club.npcList[i].battleState != NPCBattleState.DoNotBattle)
            {
                return;
            }
        }
        FightClubDataMgr fc = MonoSingleton<FightClubDataMgr>.Instance;
        List<int> ids = fc.GetFightItem();
        List<int> nums = fc.GetFightItemNum();
        for (int i = 0; i < ids.Count; i++)
        {
            data.UpdateItemAmount(ids[i], nums[i]);
        }
        club.fightSucces = true;
        club.InFight = false;
        if (club.inLV >= club.maxLayer && club.maxLayer < MaxLayer)
        {
            club.maxLayer = club.inLV + 1;
        }
    }
}

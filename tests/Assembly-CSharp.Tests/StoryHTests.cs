using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Q1, the tournament (M_80_1 .. M_93_1, 2168 .. 2184) on the Fighting map, from the save that M_79_2
    /// leaves: each step started as the game starts it (its story tile, or its NPC and the A button).</summary>
    public class StoryHTests
    {
        /// <summary>
        /// Shorthand for Story.M so each mission's state and step read in one call.
        /// </summary>
        static Mission M(int id) { return Story.M(id); }

        /// <summary>Talks to the NPC standing next to that place, facing it.</summary>
        static void TalkFrom(Player player, GameAreaType area, int x, int y, RoleDir dir)
        {
            Story.Go(player, MapAreaType.TM_Fighting, area, x, y, dir);
            player.Click(Story.Panels + "Panel_Control/btnA", 60);
            Story.Settle(player);
        }

        [Fact]
        public void Q1_TheTournamentFromTheRivalsChallengeToTheChampion()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Fighting, GameAreaType.FT_T1, 123, 97, RoleDir.down, d =>
                {
                    NPCLoadData rival = Story.Place(d, "k10004", MapAreaType.TM_Fighting, GameAreaType.FT_T1, 123, 80, RoleDir.down, 2168);
                    // Placed carrying 2168 but inactive and not battling, so the story tile at
                    // 123,95 is what starts it, not a talk or a battle.
                    rival.loadState = LoadState.LoadAndInactive;
                    rival.battleState = NPCBattleState.DoNotBattle;
                    Story.Reached(d, 2168);
                    // Key 3163 is given up front because step 2175 needs it to open its door.
                    d.UpdateItemAmount(3163, 1);
                });
                GameData gd = DataManager.I.currData;
                Story.Tile(player, MapAreaType.TM_Fighting, GameAreaType.FT_T1, 123, 95);
                Story.Done(2168);
                // The end of 2168 must hand the gold girl 2169, or the Run that follows finds
                // nothing to start.
                Assert.Equal(2169, gd.GetTaskNPCLoadData("k16002").missionId);

                Story.Run(player, 2169);               // the gold girl's job: yes
                Story.Done(2169);
                Story.Tile(player, MapAreaType.TM_Fighting, GameAreaType.FT_T1_H3_L1, 55, 118);   // the legion, the rival's battle, then the rival (M_84_1)
                Story.Done(2170, 2171);
                Story.RunAll(player, 2172);
                TalkFrom(player, GameAreaType.FT_T1_H8_L1, 50, 60, RoleDir.left);
                Story.Done(2173);
                Story.Tile(player, MapAreaType.TM_Fighting, GameAreaType.FT_T1_H8_L6, 180, 36);  // the legion's elite fights
                Story.Done(2174);
                Story.RunAll(player, 2175);            // the key 3163 opens the door
                Story.Tile(player, MapAreaType.TM_Fighting, GameAreaType.FT_T1_H8_L4, 114, 21);  // the regimen boss seen, then the fight man (M_90_1)
                Story.Done(2176, 2177);
                Assert.Equal(2178, gd.GetTaskNPCLoadData("k14038").missionId);
                Story.Run(player, 2178);               // the boss's battle, then the fight man leads on (M_91_1)
                Story.Done(2178, 2179);
                Story.Run(player, 2180);               // the regimen doctor's battle
                Story.Done(2180);
                TalkFrom(player, GameAreaType.FT_T1_H8_L7, 200, 34, RoleDir.up);
                TalkFrom(player, GameAreaType.FT_T1_H8_L7, 203, 37, RoleDir.up);
                // The first two of the three talks only move 2181 to step 2. It must stay
                // unfinished until the third talk, at 206,30.
                Assert.Equal(2, M(2181).step);
                Assert.True(M(2181).state < (int)MissionState.Finished);
                TalkFrom(player, GameAreaType.FT_T1_H8_L7, 206, 30, RoleDir.up); // the third: k151016, then the fight man (M_92_1)
                Story.Done(2181, 2182);
                Story.RunAll(player, 2183, 2184);      // Bingshi's battle, then the champion
                // After the champion's battle the champion is no longer loaded.
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k16006").loadState);
                Assert.Equal(1, gd.GetItemAmount(3162, false));   // the Justice gym's badge, won from Bingshi (M_92_2)
                Assert.Equal(1, AchievementTool.Instance.badgeNum);
            }
        }

        [Fact]
        public void M_82_1_TheGoldGirlsTournamentOfferOnItsOwnAlsoLeadsToTheLegion()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Fighting, GameAreaType.FT_T1_H4_L1, 156, 184, RoleDir.up, d =>
                {
                    // The gold girl carries 2185 here, the offer reached without the rival's
                    // challenge.
                    Story.Place(d, "k16002", MapAreaType.TM_Fighting, GameAreaType.FT_T1_H4_L1, 156, 186, RoleDir.down, 2185);
                    Story.Reached(d, 2185);
                });
                Story.Run(player, 2185);
                Story.Done(2185);
                // On its own, 2185 must hand k16003 the same 2170 that the main route reaches.
                Assert.Equal(2170, DataManager.I.currData.GetTaskNPCLoadData("k16003").missionId);
            }
        }
    }
}

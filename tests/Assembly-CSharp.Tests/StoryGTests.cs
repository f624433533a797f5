using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Story segment G, M_68_2 (2149) .. M_79_2 (2167): the search for No.23-27 on the Soil map, the erosion and the
    /// peace island, the Wood field's girl, and the tower's doctor assistant (TM_Soil, WO_F2_A1, WZ_F1_A1).</summary>
    public class StoryGTests
    {
        static Mission M(int id) { return Story.M(id); }

        /// <summary>A story tile stepped on at that place (the hero put there first, as walking onto it does).</summary>
        static void Tile(Player player, int hashId, MapAreaType map, GameAreaType area, int x, int y, RoleDir dir)
        {
            Story.Go(player, map, area, x, y, dir);
            Story.Run(player, hashId);
            Assert.True(M(hashId).state >= (int)MissionState.Finished, "step " + hashId + " ended in state " + M(hashId).state);
        }

        [Fact]
        public void G_M_68_2_To_M_79_2_TheSoilSearchTheErosionAndTheAssistantHandOnToTheRival()
        {
            using (var player = new Player())
            {
                // as M_66_1..M_68_1 leave it: alimu, k10075 and (hidden) dkl in the field SO_F1_A1, the dug item handed in
                Story.PlayAt(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 130, 28, RoleDir.up, d =>
                {
                    Story.Reached(d, 2149, 2145, 2146, 2147, 2148);
                    Story.Place(d, "k10074", MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 120, 50, RoleDir.down, 2147).battleState = NPCBattleState.DoNotBattle;
                    Story.Place(d, "k10075", MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 125, 50, RoleDir.down, 0);
                    NPCLoadData dkl = Story.Place(d, "k10007", MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 140, 60, RoleDir.down, 0);
                    dkl.loadState = LoadState.LoadAndInactive;
                    dkl.usePositionSettings = false;
                });
                GameData gd = DataManager.I.currData;

                // M_68_2: dkl comes down to the hero on the field's tile, is fought and leaves; alimu gets the next step
                Tile(player, 2149, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 130, 30, RoleDir.up);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10007").loadState);
                Story.RunAll(player, 2150, 2151, 2152, 2153);

                // M_72_1: the item M_71_1 buried in SO_F1_A1 is dug up
                Story.Go(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 115, 39, RoleDir.up);
                player.Click(Story.Panels + "Panel_Control/btnA", 60);
                Story.Settle(player);
                Assert.True(M(2154).state >= (int)MissionState.Finished);

                // M_72_2: dkl waits in SO_F2_A1 (M_71_1 put him there)
                Tile(player, 2155, MapAreaType.TM_Soil, GameAreaType.SO_F2_A1, 210, 30, RoleDir.up);
                Story.RunAll(player, 2156, 2157, 2158, 2159, 2160, 2161, 2162, 2163, 2164, 2165, 2166);
                Assert.Equal(MapAreaType.TM_Wood, gd.GetTaskNPCLoadData("k10079").mapType);

                // M_79_2: the assistant in the tower's first floor, reached by its story tile below him
                NPCLoadData assistant = gd.GetTaskNPCLoadData("k16001");
                Assert.Equal(2167, assistant.missionId);
                Tile(player, 2167, assistant.mapType, assistant.areaType, assistant.x, assistant.y - 5, RoleDir.up);
                player.Frames(200);

                Assert.Equal((int)MissionState.UnLocked, M(2168).state);
                NPCLoadData rival = gd.GetTaskNPCLoadData("k10004");
                Assert.Equal(2168, rival.missionId);
                Assert.Equal(NPCBattleState.BattleAndSendMissionParam, rival.battleState);
                Assert.Equal(GameAreaType.FT_T1, rival.areaType);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

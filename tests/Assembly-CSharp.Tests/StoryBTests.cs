using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Story segment B: M_13_1 (2027) .. M_22_2 (2051), from yasi and colline in the Wood region to monika in
    /// the Water region, who then carries M_23_1 (2052).</summary>
    public class StoryBTests
    {
        static Mission M(int id) { return Story.M(id); }

        /// <summary>The save as M_12_3 leaves it: yasi carries M_13_1, colline stands beside him (both in area 40).</summary>
        static void FromM12(Player player)
        {
            Story.PlayAt(player, MapAreaType.TM_Wood, GameAreaType.WO_T1, 150, 59, RoleDir.down, d =>
            {
                Story.Reached(d, 2027, Enumerable.Range(2001, 26).ToArray());
                Story.Place(d, "k10010", MapAreaType.TM_Wood, Area40, Area40X, Area40Y, RoleDir.down, 2027).taskSignType = TaskSignType.AcceptM;
                Story.Place(d, "k10011", MapAreaType.TM_Wood, Area40, Area40X + 4, Area40Y, RoleDir.down, 0);
            });
        }

        // where segment A's area 40 puts yasi
        const int Area40X = 54, Area40Y = 170;
        static readonly GameAreaType Area40 = GameAreaType.WO_T3;

        /// <summary>M_15_2: the buried item that M_15_1 uncovered in WO_T3 is picked up with A, and the box confirmed.</summary>
        static void PickUpTheItem(Player player)
        {
            Story.Go(player, MapAreaType.TM_Wood, GameAreaType.WO_T3, 60, 159, RoleDir.up);
            player.Click(Story.Panels + "Panel_Control/btnA", 60);
            Story.Settle(player);
        }

        [Fact]
        public void B_M_13_1_To_M_22_2_FromYasiToMonika()
        {
            using (var player = new Player())
            {
                FromM12(player);
                Story.RunAll(player, 2027, 2028, 2029, 2030, 2031);
                PickUpTheItem(player);
                Assert.True(M(2032).state >= (int)MissionState.Finished, "M_15_2 " + M(2032).state);
                Story.RunAll(player, Enumerable.Range(2033, 19).ToArray());

                GameData gd = DataManager.I.currData;
                Assert.Equal((int)MissionState.UnLocked, M(2052).state);
                NPCLoadData monika = gd.GetTaskNPCLoadData("k10014");
                Assert.Equal(2052, monika.missionId);
                Assert.Equal(NPCBattleState.BattleAndSendMissionParam, monika.battleState);
                Assert.Equal(LoadState.LoadAndActive, monika.loadState);
                Assert.Equal((GameAreaType)200, monika.areaType);
                Assert.Equal(30013, gd.GetTaskNPCLoadData("k10033").missionId);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

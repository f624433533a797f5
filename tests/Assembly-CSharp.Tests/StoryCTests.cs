using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Segment C of the main story, M_23_1 .. M_31_2 (the water map TM_Water: areas 200, 201, 217, WA_T1; the wind
    /// map TM_Wind: areas 300, 312, 320, 339, WI_*), played from the save that M_22_2 leaves.</summary>
    public class StoryCTests
    {
        static Mission M(int id) { return Story.M(id); }

        /// <summary>The hero taken into that area (an NPC's saved map is the one it started on, so the story's NPCs moved
        /// into another map's area are visited from here).</summary>
        static void In(Player player, MapAreaType map, int area, int x, int y)
        {
            TransferManager tm = TransferManager.Instance;
            if (tm.currMapArea != map || tm.currGameArea != (GameAreaType)area)
            {
                bool there = false;
                MapManager.Instance.FastTravel(new FastTravelPoint { mapArea = map, gameArea = (GameAreaType)area, roleDir = RoleDir.down, x = x, y = y }, () => there = true);
                for (int i = 0; i < 900 && !there; i++) player.Frames(1);
                player.Frames(60);
            }
            Story.Go(player, map, (GameAreaType)area, x, y, RoleDir.down);
        }

        static void Done(params int[] ids)
        {
            foreach (int id in ids) Assert.True(M(id).state >= (int)MissionState.Finished, "step " + id + " ended in state " + M(id).state);
            Assert.Empty(Debug.exceptions);
        }

        static void Carries(string key, GameAreaType area, int missionId)
        {
            NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData(key);
            Assert.Equal(area, ld.areaType);
            Assert.Equal(missionId, ld.missionId);
            Assert.Equal(NPCBattleState.BattleAndSendMissionParam, ld.battleState);
        }

        [Fact]
        public void M_23_1_To_M_31_2_TheWaterAndWindRegionsToTheBicycleAndOnToTheFireIsland()
        {
            using (var player = new Player())
            {
                // as M_22_2 leaves it: k10014 in area 200 carries M_23_1; Dr. Cline k10008 stays in area 25 since M_10_2
                Story.PlayAt(player, MapAreaType.TM_Water, (GameAreaType)200, 110, 118, RoleDir.up, d =>
                {
                    Story.Reached(d, 2052, 2051);
                    Story.Place(d, "k10014", MapAreaType.TM_Water, (GameAreaType)200, 110, 120, RoleDir.down, 2052).taskSignType = TaskSignType.AcceptM;
                    Story.Place(d, "k10008", MapAreaType.TM_Wood, (GameAreaType)25, 225, 80, RoleDir.down, 0).battleState = NPCBattleState.DoNotBattle;
                });
                GameData gd = DataManager.I.currData;

                // miranda (k10021) in 201 leads to the three trainers of 217: each is one step of M_24_2, then her battle
                Story.RunAll(player, 2052, 2053, 2054);
                foreach (string trainer in new[] { "k11014", "k11033", "k11043" })
                {
                    Story.TalkTo(player, trainer);
                    Story.Settle(player);
                }
                Assert.Equal(3, M(2055).step);
                Done(2055);
                Story.RunAll(player, 2056);
                Carries("k10063", GameAreaType.WA_T1, 30103);

                // the rival in 200, then Dr. Cline sends the hero to the wind region (area 300)
                string dbg = TransferManager.Instance.currGameArea + " " + string.Join(",", ((System.Collections.Generic.List<RoleBase>)typeof(RoleManager).GetField("roles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(RoleManager.Instance)).ConvertAll(n => n == null ? "null" : (n is NPCBase ? ((NPCBase)n).nameKey : n.name) + "@" + n.tX + "," + n.tY + ":" + n.gameObject.activeSelf + (PlayerControl.Instance.henchman == n)));
                In(player, MapAreaType.TM_Water, 200, 120, 110);
                { var l = gd.GetTaskNPCLoadData("k10004"); Assert.True(RoleManager.Instance.GetNPCByNameKey("k10004") != null, "DBG " + dbg + " | " + l.areaType + " " + l.loadState + " " + l.mapType + " cur " + TransferManager.Instance.currGameArea + " k10014 " + (RoleManager.Instance.GetNPCByNameKey("k10014") != null) + " ex " + string.Join(";", Debug.exceptions) + " npcs " + string.Join(",", System.Array.ConvertAll(Object.FindObjectsOfType<NPCBase>(), n => n.nameKey + "@" + n.tX + "," + n.tY + ":" + n.gameObject.activeSelf)) + " " + string.Join(",", gd.taskNpcLoadData.FindAll(n => n.areaType == (GameAreaType)200).ConvertAll(n => n.key + ":" + n.loadState))); }
                Story.RunAll(player, 2057, 2058, 2059);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10004").loadState);
                Assert.Equal(30107, gd.GetTaskNPCLoadData("k12005").missionId);
                In(player, MapAreaType.TM_Wind, 300, 100, 35);
                Story.RunAll(player, 2060, 2061);
                Assert.Equal(LoadState.LoadAndActive, gd.GetTaskNPCLoadData("k12005").loadState);

                // M_27_2 is the story tile where darkelu and martha wait; after its battle betsy talks on (M_27_3)
                In(player, MapAreaType.TM_Wind, 300, 125, 34);
                Story.Run(player, 2062);
                Done(2062, 2063);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10007").loadState);

                // gena (k10022) in 312, then hetty's battle and borg in 320: the bicycle
                Story.RunAll(player, 2064, 2065);
                Carries("k10040", GameAreaType.WI_T1, 30037);
                In(player, MapAreaType.TM_Wind, 320, 110, 115);
                Story.TalkTo(player, "k10016");
                Story.Settle(player);
                Done(2066);
                Story.RunAll(player, 2067);
                Assert.True(gd.HasItem(3038), "the bicycle");
                player.Click(Story.Panels + "Panel_Control/btnY", 30);
                Assert.Equal(PlayState.bicycle_idle, PlayerControl.Instance.playState);
                player.Click(Story.Panels + "Panel_Control/btnY", 30);

                Story.RunAll(player, 2068, 2069, 2070, 2071);
                Carries("k10026", GameAreaType.FI_F1_A1, 2072);
                Assert.Equal(LoadState.LoadAndActive, gd.GetTaskNPCLoadData("k10026").loadState);
                Assert.Equal((int)MissionState.UnLocked, M(2072).state);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

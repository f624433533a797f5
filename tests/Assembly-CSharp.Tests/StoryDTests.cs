using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Segment D of the main story: M_32_1 (2072) .. M_42_3 (2097): the fire island (TM_Fire: xueli, dives,
    /// kaisi, the chairman, duke's dug item, yanhao) and the wind city tower's floors WZ_F2..F5 (carol, lubi, sandy's kills,
    /// the battle on the fifth floor).</summary>
    public class StoryDTests
    {
        static Mission M(int id) { return Story.M(id); }

        static MapAreaType MapOf(GameAreaType area)
        {
            // Only the areas of this segment: WZ areas lie on the wind map, all others on the fire
            // map.
            return area.ToString().StartsWith("WZ") ? MapAreaType.TM_Wind : MapAreaType.TM_Fire;
        }

        /// <summary>The hero taken into the area of the NPC that carries the step (below where the area puts it), then the
        /// step run as the game starts it.</summary>
        static void Run(Player player, int hashId)
        {
            // The first NPC whose load data is active, carries this id and battles with the
            // mission parameter; a step with no such NPC fails here.
            NPCLoadData carrier = DataManager.I.currData.taskNpcLoadData.Find(n => n.missionId == hashId && n.loadState == LoadState.LoadAndActive
                && n.battleState == NPCBattleState.BattleAndSendMissionParam);
            Assert.True(carrier != null, "no NPC carries " + hashId);
            // The hero is moved only when he is in another area; in the same area he stays where
            // the last step left him.
            if (carrier.areaType != TransferManager.Instance.currGameArea)
            {
                // The position comes from the area's own placement, not the saved one; an NPC
                // placed at 40,40 puts the hero at 40,39, facing up.
                NPCLoadData at = RoleManager.Instance.areaDatas.Find(a => a.gameArea == carrier.areaType).loadDatas.Find(l => l.key == carrier.key);
                Story.Go(player, MapOf(carrier.areaType), carrier.areaType, at.x, at.y - 1, RoleDir.up);
            }
            Story.Run(player, hashId);
        }

        /// <summary>One step of the stick that way.</summary>
        static void Step(Player player, RoleDir dir)
        {
            string stick = Story.Panels + "Panel_Control/btnMove";
            // The press lands 100 pixels right or left of 640,360.
            player.Press(stick, 640 + (dir == RoleDir.right ? 100 : -100), 360, 0, false);
            int x = PlayerControl.Instance.tX;
            // At most 30 frames, stopping as soon as tX changes, so exactly one tile is walked.
            for (int i = 0; i < 30 && PlayerControl.Instance.tX == x; i++) player.Frames(1);
            // The touches are released and the stick told of the release; without both the hero
            // would keep walking.
            Input.ReleaseTouches();
            UICamera.Notify(Engine.Find(stick), "OnPress", false);
            player.Frames(12);
        }

        /// <summary>As Mission_M_31_2 leaves the game: xueli k10026 in FI_F1_A1 carries M_32_1.</summary>
        static void AfterM31(GameData d)
        {
            // Range(2001, 71) gives 2001..2071 as done, with 2072 reached.
            Story.Reached(d, 2072, Enumerable.Range(2001, 71).ToArray());
            Story.Place(d, "k10026", MapAreaType.TM_Fire, GameAreaType.FI_F1_A1, 40, 40, RoleDir.down, 2072).taskSignType = TaskSignType.AcceptM;
        }

        [Fact]
        public void D_M_32_1_To_M_42_3_TheFireIslandAndTheWindTowerHandOnToM_43_1()
        {
            using (var player = new Player())
            {
                // The hero starts at 40,38 facing up, two tiles from xueli's 40,40, so no move is
                // needed for 2072.
                Story.PlayAt(player, MapAreaType.TM_Fire, GameAreaType.FI_F1_A1, 40, 38, RoleDir.up, AfterM31);
                GameData gd = DataManager.I.currData;
                foreach (int id in new[] { 2072, 2073, 2074, 2075, 2076, 2077, 2078 }) Run(player, id); // 2075: darkelu's battle
                // The ids are checked only after all seven runs, since each run starts from where
                // the previous one left the hero.
                Story.Done(2072, 2073, 2074, 2075, 2076, 2077, 2078);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10007").loadState);

                // After 2079 the hero stands inside FI_T1_H1_L1, where 2080 has already run.
                Run(player, 2079); // kaisi goes in at the door, the hero after him; the chairman then speaks: M_35_2
                Assert.Equal(GameAreaType.FI_T1_H1_L1, TransferManager.Instance.currGameArea);
                Story.Done(2079, 2080);
                Run(player, 2081);
                Run(player, 2082);
                Run(player, 2083); // duke: the item to dig shows in the town
                Story.Done(2081, 2082, 2083);

                // The dug item lies at the tile the hero faces from 140,59, and A picks it up for
                // 2084.
                Story.Go(player, MapAreaType.TM_Fire, GameAreaType.FI_T1, 140, 59, RoleDir.up);
                player.Click(Story.Panels + "Panel_Control/btnA", 60);
                Story.Settle(player);
                Story.Done(2084);
                Assert.Equal(2085, gd.GetTaskNPCLoadData("k10030").missionId);

                foreach (int id in new[] { 2085, 2086, 2087, 2088, 2089, 2090, 2091, 2092 }) Run(player, id); // 2087: yanhao's battle
                Story.Done(2085, 2086, 2087, 2088, 2089, 2090, 2091, 2092);
                // 2093 stays UnFinished until the kills in the fourth-floor grass.
                Assert.Equal((int)MissionState.UnFinished, M(2093).state);

                // sandy's task: two of species 10016 beaten in the fourth floor's grass
                Story.Go(player, MapAreaType.TM_Wind, GameAreaType.WZ_F4_A1, 32, 134, RoleDir.right);
                // At most 400 steps: five right, then five left (steps 0..4 right, 5..9 left), so
                // the hero stays in the grass; each battle is settled as it starts.
                for (int steps = 0; steps < 400 && M(2093).state < (int)MissionState.Finished; steps++)
                {
                    Step(player, steps / 5 % 2 == 0 ? RoleDir.right : RoleDir.left);
                    if (MonoSingleton<BattleMgr>.Instance.battling) Story.Settle(player);
                }
                Story.Settle(player);
                Story.Done(2093);
                Assert.Equal(2094, gd.GetTaskNPCLoadData("k10053").missionId);

                Run(player, 2094);
                Run(player, 2095);
                Story.Done(2094, 2095);
                Story.Go(player, MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 22, 175, RoleDir.down);
                // Story.Run is used here, not the local Run, because this step starts from a tile
                // and no NPC carries it.
                Story.Run(player, 2096); // its story tile: the hero goes up to lubi, the battle, darkelu and martha leave
                Story.Done(2096);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10006").loadState);
                Run(player, 2097);
                Story.Done(2097);

                Assert.Equal((int)MissionState.UnLocked, M(2098).state);
                Story.Carries("k10052", GameAreaType.WZ_F5_A1, 2098);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void D_M_42_2_ALostBattleOnTheFifthFloorIsFoughtAgainFromItsStoryTile()
        {
            using (var player = new Player())
            {
                PokemonData pd = null;
                var skills = new System.Collections.Generic.List<SkillData>();
                // as M_42_1 leaves it: lubi, darkelu and martha on the fifth floor; the hero beside the story tile
                Story.PlayAt(player, MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 23, 175, RoleDir.left, d =>
                {
                    // Range(2001, 95) gives 2001..2095 as done, with 2096 reached.
                    Story.Reached(d, 2096, Enumerable.Range(2001, 95).ToArray());
                    Story.Place(d, "k10052", MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 26, 171, RoleDir.left, 0);
                    Story.Place(d, "k10007", MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 27, 171, RoleDir.left, 0);
                    Story.Place(d, "k10006", MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 26, 172, RoleDir.down, 0);
                    pd = d.GetPokemon(0); // a move that does no harm, one HP left: the battle is lost
                    skills.AddRange(pd.skillEquiped);
                    pd.skillEquiped.Clear();
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1072).GetSkillData());
                    pd.hp = 1;
                });
                // One step left from 23,175 puts the hero on the story tile at 22,175.
                Step(player, RoleDir.left);
                for (int i = 0; i < 40 && !MonoSingleton<BattleMgr>.Instance.battling; i++)
                {
                    if (Engine.Find(Story.Dialog + "btnNext") != null) player.Click(Story.Dialog + "btnNext", 60); else player.Frames(30);
                }
                for (int i = 0; i < 60 && Engine.Find(Story.Fight + "selectPanel/selNodes2") == null; i++) player.Frames(30);
                player.Click(Story.Fight + "selectPanel/selNodes2");
                player.Click(Story.Fight + "selectPanel/skillPanel/0", 400);
                player.Click(Story.Fight + "losePanel/btnLose", 300);
                Assert.Equal((int)MissionState.UnLocked, M(2096).state);
                // After the loss 2096 stays UnLocked and is still the mission in progress.
                Assert.Same(M(2096), Mission.storying);
                Assert.True(Engine.Find(Story.Panels + "Panel_Control/btnA") != null, "control is back");

                // healed, the hero steps on the tile again: the walk, the battle won, darkelu and martha gone
                DataManager.I.currData.ResetAllHpAndPP();
                pd.skillEquiped.Clear();
                pd.skillEquiped.AddRange(skills);
                // The hero goes back to 23,175 so that one step left lands on the tile again.
                Story.Go(player, MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 23, 175, RoleDir.left);
                Step(player, RoleDir.left);
                Story.Settle(player);
                Story.Done(2096);
                Assert.Equal(2097, DataManager.I.currData.GetTaskNPCLoadData("k10052").missionId);
                Assert.Equal(LoadState.DoNotLoad, DataManager.I.currData.GetTaskNPCLoadData("k10007").loadState);
            }
        }
    }
}

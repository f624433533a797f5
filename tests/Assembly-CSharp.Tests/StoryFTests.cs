/*
 * Drives story missions 2127 to 2148 through a scripted Player and checks mission state, NPC
 * placement, the hero's tile and the control panel after each step. Each test seeds a save with
 * Story.PlayAt and a callback that calls Story.Reached and places NPCs, then alternates Story.Go
 * and Story.Run with Settle so speech bubbles are closed before Story.Done is given the finished
 * ids. The long test ends by finding a task object in the fixed data and pressing A beside it. The
 * two short tests cover a mission ending while the next NPC waits in another area, and a lost
 * story battle that leaves the mission open for a retry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Segment F of the main story: M_55_1 (2127) .. M_68_1 (2148): the Machinery town's tool and the anomaly,
    /// the Pasai island (TM_Pasai), the TH town, Dr. Halen, mark in WI_T2 and alimu's dig in SO_F1_A1.</summary>
    public class StoryFTests
    {
        /// <summary>
        /// Forwards to Story.M so asserts can read a mission's state by its id.
        /// </summary>
        static Mission M(int id) { return Story.M(id); }

        /// <summary>Story.Settle, and the speech bubble (pnl_bubbing_dialog) tapped on until it closes.</summary>
        static void Settle(Player player)
        {
            // At most five rounds: each round settles the story, then clicks the bubble's next
            // button for as long as it exists with an enabled collider, so a bubble that opens a
            // new story step is handled in the next round.
            for (int i = 0; i < 5; i++)
            {
                Story.Settle(player);
                GameObject next = Engine.Find(Story.Panels + "pnl_bubbing_dialog/btnNext");
                // A missing button or a disabled collider means no bubble is waiting, so settling
                // ends early; the null check comes first because GetComponent cannot be called on
                // a missing object.
                if (next == null || !next.GetComponent<Collider>().enabled) return;
                while (next != null && next.GetComponent<Collider>().enabled) player.Click(Story.Panels + "pnl_bubbing_dialog/btnNext", 30);
            }
        }

        /// <summary>The hero at that story tile, then the step run from it.</summary>
        static void RunAt(Player player, int hashId, MapAreaType map, GameAreaType area, int x, int y)
        {
            // The hero is put on the tile facing up before the mission is run, and Settle
            // afterwards closes any bubbles the step opened.
            Story.Go(player, map, area, x, y, RoleDir.up);
            Story.Run(player, hashId);
            Settle(player);
        }

        /// <summary>As Mission_M_54_2 leaves the game: potter k10062 in MA_T1 carries M_55_1; M_52_2's NPCs in their houses.</summary>
        static void AfterM54(GameData d)
        {
            // Seed callback: 2127 is marked reached together with 2125 and 2126, the potter is
            // given mission 2127 with a FinishM sign, and the two other NPCs are placed in their
            // houses with mission 0.
            Story.Reached(d, 2127, 2125, 2126);
            NPCLoadData potter = Story.Place(d, "k10062", MapAreaType.TM_Machinery, GameAreaType.MA_T1, 140, 123, RoleDir.down, 2127);
            potter.taskSignType = TaskSignType.FinishM;
            Story.Place(d, "k10059", MapAreaType.TM_Machinery, GameAreaType.MA_T1_H2_L1, 137, 217, RoleDir.down, 0);
            Story.Place(d, "k10057", MapAreaType.TM_Machinery, GameAreaType.MA_T1_H1_L1, 70, 245, RoleDir.down, 0);
        }

        [Fact]
        public void F_M_55_1_To_M_68_1_TheAnomalyThePasaiIslandAndAlimusDigHandOnToM_68_2()
        {
            using (var player = new Player())
            {
                // The hero starts at (140,121) facing up, two tiles below the potter at (140,123).
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 140, 121, RoleDir.up, AfterM54);
                GameData gd = DataManager.I.currData;
                Story.Run(player, 2127);
                Story.Run(player, 2128);
                Story.Done(2127, 2128);
                RunAt(player, 2129, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 132, 113); // out of house 2: the blast, then "!"
                // Running 2129 at (132,113) leaves the hero at (132,119), so the step itself moves
                // him six tiles.
                Assert.Equal(new Vector2(132, 119), new Vector2(PlayerControl.Instance.tX, PlayerControl.Instance.tY));
                Story.Run(player, 2130);
                Story.Run(player, 2131);
                Story.Done(2129, 2130, 2131);
                RunAt(player, 2132, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 123, 100); // a battle on the island
                Story.Run(player, 2133);
                Story.Run(player, 2134);
                Story.Done(2132, 2133, 2134);
                RunAt(player, 2135, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 115, 91); // the wind, the bubble, box k5230
                Story.Done(2135);
                // After 2135, k10069 must be loaded and active.
                Assert.Equal(LoadState.LoadAndActive, gd.GetTaskNPCLoadData("k10069").loadState);
                RunAt(player, 2136, MapAreaType.TM_Pasai, GameAreaType.PS_F1_A1, 80, 52); // to the fisher, who goes on to M_60_2
                Story.Done(2136, 2137);
                RunAt(player, 2138, MapAreaType.TM_Pasai, GameAreaType.PS_F1_A1, 81, 52); // M_61_1 hands straight on to M_61_2's battle
                // Running 2138 at (81,52) chains straight into M_61_2's battle, which ends with
                // the hero at (111,64).
                Assert.Equal(new Vector2(111, 64), new Vector2(PlayerControl.Instance.tX, PlayerControl.Instance.tY));
                Story.Done(2138, 2139);
                // No story is running here, so the walk back to PS_F3_A1 is free movement.
                Assert.Null(Mission.storying);
                Story.Go(player, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 110, 100, RoleDir.up); // the boatman shows on coming back
                Story.Run(player, 2140);
                // After 2140 the boatman k14043 carries mission 30105.
                Assert.Equal(30105, gd.GetTaskNPCLoadData("k14043").missionId);
                Story.Run(player, 2141);
                Story.Run(player, 2142); // lani's battle, then M_64_1 at once
                // 2143 is included without its own Run because 2142 hands straight on to it.
                Story.Done(2140, 2141, 2142, 2143);
                Story.Run(player, 2145);
                Story.Run(player, 2146);
                Story.Run(player, 2147);
                Story.Done(2145, 2146, 2147);
                // the dig: the task object alimu revealed, picked up with A
                MutableObjBase dig = TaskObject(2148);
                // One tile below the object's default position and facing up, so the A button acts
                // on it.
                Story.Go(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, dig.defX, dig.defY - 1, RoleDir.up);
                player.Click(Story.Panels + "Panel_Control/btnA", 60);
                Settle(player);
                Story.Done(2148);
                Assert.Equal((int)MissionState.UnLocked, M(2149).state);
                NPCLoadData dkl = gd.GetTaskNPCLoadData("k10007");
                Assert.Equal(GameAreaType.SO_F1_A1, dkl.areaType);
                Assert.Equal(LoadState.LoadAndInactive, dkl.loadState);
                Assert.True(RoleManager.Instance.GetNPCByNameKey("k10007") != null, "M_68_2 finds k10007 in SO_F1_A1");
                Assert.True(Story.StoryTile(2149) >= 125, "M_68_2 has its story tile");
                // The whole run must end without any exception having been logged.
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// Fetches every map's mutable objects into a list through the ref argument, walks each
        /// area's object list, and returns the first Task object whose taskID matches; if none
        /// matches, it throws rather than returning null.
        /// </summary>
        static MutableObjBase TaskObject(int taskId)
        {
            List<MutableObjData> datas = null;
            ProjFileManager.Instance.fixedDataMar.GetMutObjData(ref datas);
            foreach (MutableObjData ma in datas)
                foreach (MutableObjArea area in ma.areaDatas)
                    foreach (MutableObjBase mb in area.mutObjList)
                        if (mb.mType == MutObjType.Task && mb.taskID == taskId) return mb;
            throw new InvalidOperationException("no task object " + taskId);
        }

        [Fact]
        public void F_M_58_1_And_M_58_2_EndAndGiveControlBackWhenTheNextNPCIsInAnotherArea()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 106, 109, RoleDir.up, d =>
                {
                    // k10067 waits in PS_F1_A1 while k10068 stands in PS_F3_A1, so M_58_1 ends
                    // with its next NPC in a different area than the hero.
                    Story.Reached(d, 2132, 2131);
                    Story.Place(d, "k10067", MapAreaType.TM_Pasai, GameAreaType.PS_F1_A1, 80, 53, RoleDir.down, 0);
                    Story.Place(d, "k10068", MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 115, 103, RoleDir.down, 0);
                });
                RunAt(player, 2132, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 123, 100); // k10067 waits in PS_F1_A1
                Story.Done(2132);
                // Finding btnA means the control panel is shown again, so the player has control
                // back.
                Assert.True(Engine.Find(Story.Panels + "Panel_Control/btnA") != null, "control is back");
                Story.Run(player, 2133); // talked to in PS_F1_A1, k10068 is sent on in PS_F3_A1
                Story.Done(2132, 2133);
                // Talking to k10067 moves k10068 on to mission 2134.
                Assert.Equal(2134, DataManager.I.currData.GetTaskNPCLoadData("k10068").missionId);
                Assert.True(Engine.Find(Story.Panels + "Panel_Control/btnA") != null, "control is back");
            }
        }

        [Fact]
        public void F_M_58_1_ALostBattleGivesControlBackAndTheStoryTileFightsAgain()
        {
            using (var player = new Player())
            {
                PokemonData pd = null;
                var skills = new List<SkillData>();
                Story.PlayAt(player, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 106, 109, RoleDir.up, d =>
                {
                    Story.Reached(d, 2132, 2131);
                    Story.Place(d, "k10067", MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 114, 118, RoleDir.down, 0);
                    // The party's first creature keeps its moves in skills, gets only skill 1072
                    // equipped and is set to 1 HP, so the story battle is sure to be lost.
                    pd = d.GetPokemon(0); // a move that does no harm, one HP left: the battle is lost
                    skills.AddRange(pd.skillEquiped);
                    pd.skillEquiped.Clear();
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1072).GetSkillData());
                    pd.hp = 1;
                });
                Story.Go(player, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 123, 100, RoleDir.up);
                // (123,100) must be M_58_1's story tile; stepping on it and waiting 300 frames
                // starts the battle.
                Assert.True(MapManager.Instance.CheckTaskEventData(Story.StoryTile(2132)), "M_58_1's story tile");
                player.Frames(300);
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling, "the story battle");
                // Selects the fight option, uses the first skill, then confirms the loss.
                player.Click(Story.Fight + "selectPanel/selNodes2");
                player.Click(Story.Fight + "selectPanel/skillPanel/0", 400);
                player.Click(Story.Fight + "losePanel/btnLose", 300);
                // After the loss, 2132 stays UnLocked and no story is running, so the tile can
                // start the battle again.
                Assert.Equal((int)MissionState.UnLocked, M(2132).state);
                Assert.Null(Mission.storying);
                Assert.True(Engine.Find(Story.Panels + "Panel_Control/btnA") != null, "control is back");
                // healed and with its moves back, the hero steps on the tile again and wins
                DataManager.I.currData.ResetAllHpAndPP();
                pd.skillEquiped.Clear();
                pd.skillEquiped.AddRange(skills);
                Story.Go(player, MapAreaType.TM_Pasai, GameAreaType.PS_F3_A1, 123, 100, RoleDir.up);
                Story.Run(player, 2132);
                Story.Done(2132);
                // After the win, k10067 carries the next mission, 2133.
                Assert.Equal(2133, DataManager.I.currData.GetTaskNPCLoadData("k10067").missionId);
            }
        }
    }
}

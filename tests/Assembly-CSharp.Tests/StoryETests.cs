using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Segment E of the main story: M_43_1 (2098) .. M_54_2 (2126): the wind city tower's sixth floor (sinaike),
    /// the fire towns (k10003, heidi's animal lock) and the Machinery town (kevin, taobo, youbei's number lock, the floor
    /// switches of taobo's house, kim and manlin, the rival).</summary>
    public class StoryETests
    {
        /// <summary>
        /// Every animal-lock lookup is built on this prefix, so it must match the panel's path in
        /// the scene.
        /// </summary>
        const string Lock = Story.Panels + "Panel_AnimalLock/";
        const string Num = Story.Panels + "Panel_Numerical_decryption/root/root2/";

        static Mission M(int id) { return Story.M(id); }

        /// <summary>As Mission_M_42_3 leaves the game: lubi k10052 on the tower's fifth floor carries M_43_1.</summary>
        static void AfterM42(GameData d)
        {
            // Range(2001, 97) gives 2001..2097, which is every step before 2098.
            Story.Reached(d, 2098, Enumerable.Range(2001, 97).ToArray());
            // AcceptM makes the NPC offer 2098 rather than continue or finish it.
            Story.Place(d, "k10052", MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 26, 171, RoleDir.down, 2098).taskSignType = TaskSignType.AcceptM;
        }

        /// <summary>The hero walks one tile that way (the game's scripted walk, which steps on the tile's events).</summary>
        static void Walk(Player player, RoleDir dir)
        {
            // The scripted walk reports arrival only through the StartMove callback, so the loop
            // below polls this flag.
            bool there = false;
            MoveCtrlNode node = new MoveCtrlNode();
            node.moveDatas.Add(new MoveCtrlData(dir, 1, 0.1f));
            PlayerControl.Instance.StartMove(node, () => there = true);
            // This allows at most 120 frames for one tile. If the callback never comes, the assert
            // fails instead of the test hanging.
            for (int i = 0; i < 120 && !there; i++) player.Frames(1);
            Assert.True(there, "walked " + dir);
        }

        /// <summary>The hero, standing on that step's story tile, sets it off (as arriving on the tile does); everything clicked on.
        /// (Its NPC carries the step too, but it is the tile that starts it: the hero walks up to the NPC.)</summary>
        static void Tile(Player player, int hashId)
        {
            // CheckTaskEventData is false when the tile's event starts nothing, for example when
            // the step is not open yet.
            Assert.True(MapManager.Instance.CheckTaskEventData(Story.StoryTile(hashId)), "nothing starts " + hashId);
            Story.Settle(player);
        }

        /// <summary>Turns heidi's animal lock to lion, rabbit, duck, dog and opens it.</summary>
        static void OpenAnimalLock(Player player)
        {
            // Lock b is clicked until its child a<b> shows, so the wanted positions are a0..a3 in
            // block order.
            for (int b = 0; b < 4; b++)
                while (Engine.Find(Lock + "blocks/lock" + b + "/a" + b) == null) player.Click(Lock + "blocks/lock" + b, 15);
            // The lock is confirmed only after all four blocks are set; it gets 90 frames for the
            // result.
            player.Click(Lock + "ConfirmBtn", 90);
        }

        /// <summary>
        /// The digits are clicked in the order given, then confirmed. The code is compared as
        /// entered, so the order matters.
        /// </summary>
        static void EnterNumber(Player player, string code)
        {
            foreach (char c in code) player.Click(Num + "numsParent/n" + c);
            player.Click(Num + "btn_confrim", 60);
        }

        [Fact]
        public void E_M_43_1_To_M_54_2_TheSixthFloorTheFireTownsAndTheMachineryTownHandOnToM_55_1()
        {
            using (var player = new Player())
            {
                // The hero starts at 26,170 facing up, one tile from k10052, which AfterM42 places
                // at 26,171.
                Story.PlayAt(player, MapAreaType.TM_Wind, GameAreaType.WZ_F5_A1, 26, 170, RoleDir.up, AfterM42);
                GameData gd = DataManager.I.currData;
                Story.Run(player, 2098);
                Story.Done(2098);

                // the sixth floor's story tile: sinaike steps aside, the battle, the challenge poster flies the hero to FI_T1
                Story.Go(player, MapAreaType.TM_Wind, GameAreaType.WZ_F6_A1, 30, 196, RoleDir.up);
                Tile(player, 2099);
                Story.Done(2099);
                // After the tile, the sixth floor's NPC k10054 no longer loads.
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10054").loadState);
                // The 200 frames cover the flight to FI_T1 before the area is checked.
                player.Click(Story.Panels + "Panel_ToChallenge/btnGoto", 200);
                Assert.Equal(GameAreaType.FI_T1, TransferManager.Instance.currGameArea);

                Story.Run(player, 2100);
                // 2102 is never run here; 2101 hands on to it, and the Done below requires that.
                Story.Run(player, 2101); // heidi, then at once M_45_1
                Story.Done(2100, 2101, 2102);
                Story.TalkTo(player, "k10055");
                Story.Settle(player);
                OpenAnimalLock(player);
                Story.Settle(player);
                Story.Done(2103);

                Story.Run(player, 2104); // kevin in the Machinery town, then M_46_1
                // Finishing 2104 gives k12029 mission 30076.
                Assert.Equal(30076, gd.GetTaskNPCLoadData("k12029").missionId);
                Story.Run(player, 2106); // taobo, then M_47_1
                Story.Run(player, 2108); // youbei
                // 2105 and 2107 are not run directly; each follows from the step before it.
                Story.Done(2104, 2105, 2106, 2107, 2108);
                Story.TalkTo(player, "k10058");
                Story.Settle(player);
                EnterNumber(player, "33412");
                Story.Settle(player);
                Story.Done(2109);

                // taobo goes in at his door; kevin speaks; the hero goes in after taobo and taobo speaks (M_47_4 .. M_49_2)
                Story.Run(player, 2110);
                // Running 2110 finishes the chain through 2114 and leaves the hero inside
                // MA_T1_H1_L1.
                Story.Done(2110, 2111, 2112, 2113, 2114);
                Assert.Equal(GameAreaType.MA_T1_H1_L1, TransferManager.Instance.currGameArea);
                Story.Go(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1_H1_L1, 66, 241, RoleDir.down);
                // From 66,241 one tile down is the right switch. The second test reaches the same
                // tile from 64,241 by going over two columns.
                Walk(player, RoleDir.down); // onto the right floor switch
                Story.Settle(player);
                Story.Done(2115);

                Story.Run(player, 2116);
                Story.Run(player, 2117); // kim goes upstairs
                Story.Done(2116, 2117);
                Story.Go(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1_H1_L2, 71, 205, RoleDir.up);
                Tile(player, 2118); // the story tile: kim's battle, darkelu and martha leave
                Story.Done(2118);
                // After 2118, k10006 no longer loads.
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10006").loadState);

                Story.Run(player, 2119);
                Story.Run(player, 2120); // manlin, then M_52_1
                Story.Run(player, 2122); // kim's battle
                // 2121 follows from 2120 without its own Run.
                Story.Done(2119, 2120, 2121, 2122);
                Story.Go(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 155, 122, RoleDir.up); // the rival's record is the Wood's
                Story.Run(player, 2123); // the rival's battle and walk, then M_53_2
                Story.Run(player, 2125); // then M_54_2: the rival leads the hero to potter
                Story.Done(2123, 2124, 2125, 2126);

                // These are the states segment F starts from: potter k10062 in MA_T1 carrying
                // 2127.
                NPCLoadData potter = gd.GetTaskNPCLoadData("k10062");
                Assert.Equal((int)MissionState.UnLocked, M(2127).state);
                Assert.Equal(2127, potter.missionId);
                Assert.Equal(NPCBattleState.BattleAndSendMissionParam, potter.battleState);
                Assert.Equal(LoadState.LoadAndActive, potter.loadState);
                Assert.Equal(GameAreaType.MA_T1, potter.areaType);
                // Nothing anywhere in the segment may have logged an exception.
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E_AWrongFloorSwitchOrAnimalLockIsToldAndTheStepWaitsForAnotherTry()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1_H1_L1, 64, 241, RoleDir.down, d =>
                {
                    // Range(2001, 102) gives 2001..2102 as done, and 2103 as reached.
                    Story.Reached(d, 2103, Enumerable.Range(2001, 102).ToArray());
                    // 2115 is opened directly, so the floor switch works without playing
                    // 2110..2114.
                    d.missions.Add(new MissionData { hashId = 2115, state = (int)MissionState.UnLocked });
                    Story.Place(d, "k10055", MapAreaType.TM_Fire, GameAreaType.FI_T2, 50, 200, RoleDir.down, 2103).taskSignType = TaskSignType.ContinueM;
                    // Mission 0 means taobo carries nothing until 2115 is done; the assert below
                    // then expects 2116.
                    Story.Place(d, "k10057", MapAreaType.TM_Machinery, GameAreaType.MA_T1_H1_L1, 70, 245, RoleDir.down, 0);
                });
                GameData gd = DataManager.I.currData;

                // taobo's house (M_49_3): the wrong floor switch, then the right one
                Walk(player, RoleDir.down);
                player.Frames(60);
                Assert.EndsWith("dlg_45023_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                Assert.Equal((int)MissionState.UnLocked, M(2115).state);
                // Up, right, right, down moves the hero off the switch, over to column 66, and
                // down onto the right switch.
                Walk(player, RoleDir.up);
                Walk(player, RoleDir.right);
                Walk(player, RoleDir.right);
                Walk(player, RoleDir.down);
                Story.Settle(player);
                Story.Done(2115);
                Assert.Equal(2116, gd.GetTaskNPCLoadData("k10057").missionId);

                // heidi's animal lock (M_45_2): confirmed as it first shows, then turned right
                NPCLoadData heidi = gd.GetTaskNPCLoadData("k10055");
                Story.TalkTo(player, "k10055");
                Story.Settle(player);
                // Confirming the unturned lock must fail, because the start position is never the
                // answer.
                player.Click(Lock + "ConfirmBtn", 30); // the four start alike: never lion, rabbit, duck, dog
                Assert.Null(Engine.Find(Story.Panels + "Panel_AnimalLock"));
                Assert.EndsWith("dlg_45008_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                // A failed lock keeps the step open, and heidi still carries it with ContinueM, so
                // it can be tried again.
                Assert.Equal((int)MissionState.UnLocked, M(2103).state);
                Assert.Equal(TaskSignType.ContinueM, heidi.taskSignType);
                Assert.Equal(2103, heidi.missionId);
                Story.TalkTo(player, "k10055");
                Story.Settle(player);
                OpenAnimalLock(player);
                Story.Settle(player);
                Story.Done(2103);
            }
        }

        [Fact]
        public void E_TheRivalsBattleLostHealsTheTeamAndTheStoryGoesOn()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 155, 122, RoleDir.up, d =>
                {
                    PokemonData mine = d.GetPokemon(0);
                    mine.skillEquiped.Clear();
                    // With only move 1072, which does no damage, and 1 HP, the battle can only be
                    // lost.
                    mine.skillEquiped.Add(SkillDataMgr.Instance.GetData(1072).GetSkillData()); // does no damage
                    mine.hp = 1;
                    // Range(2001, 122) gives 2001..2122, with 2123 reached.
                    Story.Reached(d, 2123, Enumerable.Range(2001, 122).ToArray());
                    Story.Place(d, "k10004", MapAreaType.TM_Machinery, GameAreaType.MA_T1, 155, 123, RoleDir.left, 2123).taskSignType = TaskSignType.AcceptM;
                });
                GameData gd = DataManager.I.currData;
                Story.TalkTo(player, "k10004");
                // This runs at most 100 rounds. Each round advances a dialog, uses the first move,
                // or waits 30 frames, and the loop stops once the lose panel shows.
                for (int i = 0; i < 100 && Engine.Find(Story.Fight + "losePanel") == null; i++)
                {
                    if (Engine.Find(Story.Dialog + "btnNext") != null) player.Click(Story.Dialog + "btnNext", 60);
                    else if (Engine.Find(Story.Fight + "selectPanel/selNodes2") != null)
                    {
                        player.Click(Story.Fight + "selectPanel/selNodes2");
                        player.Click(Story.Fight + "selectPanel/skillPanel/0", 400);
                    }
                    else player.Frames(30);
                }
                player.Click(Story.Fight + "losePanel/btnLose", 300);
                // Losing this battle does not end the story: the dialog goes on, and below the
                // team comes back at full health.
                Assert.EndsWith("dlg_45032_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Assert.Equal(gd.GetPokemon(0).GetMaxHealth(), (int)gd.GetPokemon(0).hp);
                Story.Settle(player);
                // Both 2123 and 2124 finish despite the loss, and k10004 moves on to 2125.
                Story.Done(2123, 2124);
                Assert.Equal(2125, gd.GetTaskNPCLoadData("k10004").missionId);
                Assert.Equal(GameAreaType.MA_T1, TransferManager.Instance.currGameArea);
            }
        }
    }
}

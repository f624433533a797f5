/*
 * Plays side quests through the game's own input and dialog, from a save seeded in the PlayAt
 * callback, and checks mission states, gold, party contents and NPC battle state after each
 * hand-in. Each test places givers with Story.Place and marks missions reached before loading,
 * then drives the game with Story.Run, TalkTo, Settle and direct panel clicks. Every test ends by
 * asserting that Debug.exceptions is empty. The Dig table feeds one test that walks six quests in
 * array order. TaskTitle handles NPCs whose dialog lists several tasks.
 */
using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Segment S: the side quests S_8..S_31, DialogMission and SideFixed, each started as the game starts it (its
    /// giver carries it, or its task list offers it), played on and handed in (repo data: MissionDataMgr.txt 30016-30108,
    /// DialogMgr.json 48000-48118, NPCAreaDatas.txt, FixedDataMar.json task items).</summary>
    public class StorySideTests
    {
        /// <summary>
        /// All panel paths are built on Story.Panels, so moving that root moves all four; A is the
        /// on-screen button pressed to act on the faced tile.
        /// </summary>
        const string A = Story.Panels + "Panel_Control/btnA";
        const string Select = Story.Panels + "Backpack_SelectPanel/selectPanel/";
        const string Menu = Story.Panels + "Panel_Main/";
        const string Bag = Story.Panels + "Panel_Backpack/";

        static Mission M(int id) { return Story.M(id); }

        /// <summary>A dig-item quest: its giver at that place, its task item at (ix, iy). The main step whose end hands the
        /// giver its first step by its row (whenFinishedNPCs), else the giver carries it as the step's code leaves it;
        /// moved: that row also places the giver.</summary>
        class Dig
        {
            /// <summary>
            /// When main is 0 there is no main step, and the giver is placed carrying first. When
            /// moved is true the giver is not placed in the seeded save at all. The box field holds
            /// the text expected in the box's labBody after digging.
            /// </summary>
            public string giver; public int first, main; public bool moved; public MapAreaType map; public GameAreaType area, itemArea;
            public int x, y, ix, iy; public string box;
        }

        /// <summary>
        /// The test walks these quests in this order, one after another in a single session. The
        /// dig step is always first + 1: for the first entry, 30025 is the quest and 30026 is its
        /// dig step.
        /// </summary>
        static readonly Dig[] Digs =
        {
            new Dig { giver = "k10020", first = 30025, main = 2056, moved = true, box = "k130002", map = MapAreaType.TM_Water, area = GameAreaType.WA_T1, x = 195, y = 50, itemArea = GameAreaType.WA_T1, ix = 185, iy = 25 },
            new Dig { giver = "k10040", first = 30037, box = "k130003", map = MapAreaType.TM_Wind, area = GameAreaType.WI_T1, x = 120, y = 200, itemArea = GameAreaType.WI_T1, ix = 135, iy = 215 },
            new Dig { giver = "k10044", first = 30051, main = 2071, box = "k130004", map = MapAreaType.TM_Wind, area = GameAreaType.WI_T2_H5_L1, x = 230, y = 220, itemArea = GameAreaType.WI_T2, ix = 70, iy = 152 },
            new Dig { giver = "k10047", first = 30065, main = 2087, box = "k130005", map = MapAreaType.TM_Fire, area = GameAreaType.FI_T1_H9_L1, x = 180, y = 158, itemArea = GameAreaType.FI_T1, ix = 150, iy = 60 },
            new Dig { giver = "k12029", first = 30076, box = "k130006", map = MapAreaType.TM_Fire, area = GameAreaType.FI_T2, x = 60, y = 210, itemArea = GameAreaType.FI_T2, ix = 30, iy = 190 },
            new Dig { giver = "k10056", first = 30093, main = 2123, box = "k130007", map = MapAreaType.TM_Machinery, area = GameAreaType.MA_T1, x = 128, y = 122, itemArea = GameAreaType.MA_T1, ix = 152, iy = 114 },
        };

        /// <summary>
        /// Seeds all six quests in one save, then for each one: accepts it, checks that a repeat
        /// run does not finish it, digs the item, and hands it in for 300 gold.
        /// </summary>
        [Fact]
        public void DigItemQuestsAreAcceptedTheItemFoundAndHandedIn()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 139, 118, RoleDir.down, d =>
                {
                    foreach (Dig q in Digs)
                    {
                        // For k10040 (main 0) the giver is placed carrying 30037. For k10044 (main
                        // 2071) it is placed carrying 0, and the finish at 140 is what hands it
                        // 30051. The moved entry, k10020, is skipped here.
                        if (!q.moved) Story.Place(d, q.giver, q.map, q.area, q.x, q.y, RoleDir.down, q.main == 0 ? q.first : 0);
                        // Every quest's first mission is marked reached, whether or not its giver
                        // was placed.
                        Story.Reached(d, q.first);
                    }
                });
                GameData gd = DataManager.I.currData;
                foreach (Dig q in Digs)
                {
                    // Main steps are finished after loading, through SetState in the running game,
                    // so the giver hand-off happens live rather than in the seeded save.
                    if (q.main != 0) M(q.main).SetState(MissionState.Finished);
                }
                foreach (Dig q in Digs)
                {
                    // The second run must leave the quest UnFinished too: only the dig finishes
                    // it.
                    Story.Run(player, q.first);
                    Assert.Equal((int)MissionState.UnFinished, M(q.first).state);
                    Story.Run(player, q.first);
                    Assert.Equal((int)MissionState.UnFinished, M(q.first).state);
                    // Stands one tile off the item on y, facing up, so the A press lands on it.
                    // For k10020 that is (185, 24), facing (185, 25).
                    Story.Go(player, q.map, q.itemArea, q.ix, q.iy - 1, RoleDir.up);
                    player.Click(A, 60);
                    // For k10020 the box text must be k130002; each entry names its own key.
                    Assert.Equal(q.box, Player.Label(Story.Box + "labBody"));
                    player.Click(Story.Box + "btnAccept", 60);
                    Assert.Null(Engine.Find(Story.Box + "labBody")); // one box for one finish: no k130003 after it
                    Story.Settle(player);
                    // Accepting the box finishes both the dig step and the quest itself, for
                    // example 30026 and 30025.
                    Assert.Equal((int)MissionState.Finished, M(q.first + 1).state);
                    Assert.Equal((int)MissionState.Finished, M(q.first).state);
                    Assert.Equal(NPCBattleState.DoNotBattle, gd.GetTaskNPCLoadData(q.giver).battleState);
                    // Gold is read just before talking to the giver, so the check at 161 isolates
                    // this quest's 300 reward from earlier iterations.
                    int gold = gd.GetGold();
                    Story.TalkTo(player, q.giver);
                    Story.Settle(player);
                    Assert.Equal((int)MissionState.Awarded, M(q.first + 1).state);
                    Assert.Equal(gold + 300, gd.GetGold());
                    // This is checked inside the loop, so a thrown exception fails on the quest
                    // that caused it.
                    Assert.Empty(Debug.exceptions);
                }
            }
        }

        /// <summary>Clicks that mission's title in the NPC's task list (when it lists more than one), then everything on.</summary>
        static void TaskTitle(Player player, int hashId)
        {
            // Searches the dialog's left tab for a task row whose label equals the mission's
            // underlined title. Array.Find yields null when no row matches, and the assert then
            // names the hashId.
            GameObject list = Engine.Find(Story.Dialog + "tabLeft");
            UIDialogTask task = Array.Find(list.GetComponentsInChildren<UIDialogTask>(),
                t => t.GetComponentInChildren<UILabel>().text == M(hashId).GetTitleWithUnderLine());
            Assert.True(task != null, "no task " + hashId);
            // The row is found by its text, not by its path, so the click is sent straight to its
            // label through UICamera.Notify instead of Player.Click.
            UICamera.Notify(task.GetComponentInChildren<UILabel>().gameObject, "OnClick", null);
            player.Frames(60);
            Story.Settle(player);
        }

        /// <summary>
        /// The save starts with one pokemon. A level-50 10016 is caught before the trade. A
        /// selection of Item0 alone is refused; a second selection that includes Item1 is accepted.
        /// </summary>
        [Fact]
        public void S_28_ALevel50PokemonIsTradedForANewOneOnlyWhenTheRightOneIsGiven()
        {
            using (var player = new Player())
            {
                // as M_52_2 leaves him: k10061 in the Machinery town carrying 30097
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 139, 118, RoleDir.down, d =>
                {
                    Story.Place(d, "k10061", MapAreaType.TM_Machinery, GameAreaType.MA_T1, 131, 122, RoleDir.down, 30097);
                    Story.Reached(d, 30097);
                });
                GameData gd = DataManager.I.currData;
                // Running the quest accepts it; talking to the giver with no level-50 pokemon in
                // the party shows dlg_48072_0, and the quest stays UnFinished.
                Story.Run(player, 30097);
                Assert.Equal((int)MissionState.UnFinished, M(30097).state);
                Story.TalkTo(player, "k10061");
                Assert.Contains("dlg_48072_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);

                // Brings the party to two, as the assert at 202 confirms after the refused trade.
                gd.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10016).RandomPokemon(50));
                Story.TalkTo(player, "k10061");
                player.Click(Select + "ItemParent/Item0");
                player.Click(Select + "btnConfirm", 30);
                // The refused selection shows the k5018 tip and leaves both pokemon in the party.
                Assert.Equal("k5018", Player.Label(Story.Panels + "Panel_GetAwards/root/prefTipsPanel(Clone)/lab_Content"));
                Assert.Equal(2, gd.pokemons.Count);
                player.Click(Select + "ItemParent/Item0");
                player.Click(Select + "ItemParent/Item1");
                player.Click(Select + "btnConfirm", 60);
                Story.Settle(player);
                Assert.Equal((int)MissionState.Finished, M(30098).state);
                // The party still holds two, but 10016 is gone and 10128 has been received: one
                // given, one returned.
                Assert.Equal(new[] { 10160, 10128 }, gd.pokemons.ConvertAll(p => p.hashId).ToArray());
                // The trade step 30098 ends Finished, its follow-up 30099 is Awarded, and the
                // quest 30097 is Finished.
                Assert.Equal((int)MissionState.Awarded, M(30099).state);
                Assert.Equal((int)MissionState.Finished, M(30097).state);
                Assert.Equal(NPCBattleState.DoNotBattle, gd.GetTaskNPCLoadData("k10061").battleState);
                // Panel_Control being present again means the player has control back after the
                // trade.
                Assert.True(Engine.Find(Story.Panels + "Panel_Control") != null);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void S_29_TheTowerGuidesQuestEndsOnTheFifthLayer()
        {
            using (var player = new Player())
            {
                // the guide's quest taken (his task list offers it: as DialogMission's), the tower climbed to its fourth layer
                // and that layer cleaned: one step up onto the stairs reaches the fifth
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1_H8_L1, 100, 210, RoleDir.up, d =>
                {
                    // Both missions are added straight to the save as UnFinished, standing in for
                    // taking the quest from the guide's task list.
                    d.missions.Add(new MissionData { hashId = 30101, state = (int)MissionState.UnFinished });
                    d.missions.Add(new MissionData { hashId = 30102, state = (int)MissionState.UnFinished });
                    // With inLayer and maxLayer both at 4 and the lock state Clean, the single
                    // step up at 234 moves the hero to layer 5.
                    d.tsLayerData.inLayer = 4;
                    d.tsLayerData.maxLayer = 4;
                    d.tsLayerData.lockState = TimeSpaceMgr.Clean;
                });
                GameData gd = DataManager.I.currData;
                // Frames run before stepping so the tower scene is up.
                player.Frames(60);
                Story.Steps(player, RoleDir.up, 1);
                // The 300 frames cover the layer change, before the layer number and 30102 are
                // checked.
                player.Frames(300);
                Assert.Equal(5, gd.tsLayerData.inLayer);
                Assert.Equal((int)MissionState.Finished, M(30102).state);
                int gold = gd.GetGold();
                // down the stairs out of the tower
                Story.Go(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1_H8_L1, 103, 207, RoleDir.down);
                Story.Steps(player, RoleDir.down, 1);
                // Leaving the tower shows the k5192 box. Settling past it returns the hero to
                // MA_T1.
                Assert.Equal("k5192", Player.Label(Story.Box + "labBody"));
                Story.Settle(player);
                Assert.Equal(GameAreaType.MA_T1, TransferManager.Instance.currGameArea);
                Story.TalkTo(player, "npc_ma_guide");
                Story.Settle(player);
                Assert.Equal((int)MissionState.Awarded, M(30102).state);
                Assert.Equal((int)MissionState.Awarded, M(30101).state);
                // Handing in to npc_ma_guide awards both missions and adds 500 gold.
                Assert.Equal(gold + 500, gd.GetGold());
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// 30016 is given by the girl and finished at the boy; 30017 is given by the boy and
        /// finished at the girl. Each is handed in to its own giver.
        /// </summary>
        [Fact]
        public void DialogMissionAndSideFixedAreFinishedByTalkingToTheOtherNpc()
        {
            using (var player = new Player())
            {
                // No callback is passed, so this runs on the save PlayAt provides unchanged.
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 139, 118, RoleDir.down);
                GameData gd = DataManager.I.currData;
                Story.TalkTo(player, "npc_ma_girl");
                Story.Settle(player);
                Assert.Equal((int)MissionState.UnFinished, M(30016).state);
                Story.TalkTo(player, "npc_ma_boy");
                Assert.Contains("dlg_48114_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                Assert.Equal((int)MissionState.Finished, M(30016).state);
                // Finishing 30016 leaves 30017 UnLocked but not yet taken; the boy's next talk at
                // 273 takes it.
                Assert.Equal((int)MissionState.UnLocked, M(30017).state);
                Story.TalkTo(player, "npc_ma_girl");
                // At this point the girl lists more than one task, so 30016 is handed in by
                // clicking its title.
                TaskTitle(player, 30016);
                Assert.Equal((int)MissionState.Awarded, M(30016).state);

                Story.TalkTo(player, "npc_ma_boy");
                Story.Settle(player);
                Assert.Equal((int)MissionState.UnFinished, M(30017).state);
                Story.TalkTo(player, "npc_ma_girl");
                Assert.Contains("dlg_48118_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                Assert.Equal((int)MissionState.Finished, M(30017).state);
                Story.TalkTo(player, "npc_ma_boy");
                Story.Settle(player);
                Assert.Equal((int)MissionState.Awarded, M(30017).state);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The save starts with one pokemon, plus one 10016 caught at level 5; the second catch at
        /// 307 completes the request.
        /// </summary>
        [Fact]
        public void S_24_HeidiTakesTheTwoPokemonCaughtForHerAndGivesANewOne()
        {
            using (var player = new Player())
            {
                // as M_45_3 leaves her: Heidi in the second fire town carrying 30084; one of the two asked for in the party
                Story.PlayAt(player, MapAreaType.TM_Fire, GameAreaType.FI_T2, 50, 195, RoleDir.up, d =>
                {
                    d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10016).RandomPokemon(5));
                    Story.Place(d, "k10055", MapAreaType.TM_Fire, GameAreaType.FI_T2, 50, 200, RoleDir.down, 30084);
                    Story.Reached(d, 30084);
                });
                GameData gd = DataManager.I.currData;
                Story.Run(player, 30084);
                Assert.Equal((int)MissionState.UnFinished, M(30084).state);
                // With one of the two in the party, 30085 sits at step 1.
                Assert.Equal(1, M(30085).step);
                Story.TalkTo(player, "k10055");
                Assert.Contains("dlg_48062_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);

                // The second catch finishes 30085 on its own, with no talk needed.
                gd.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10016).RandomPokemon(5));
                Assert.Equal((int)MissionState.Finished, M(30085).state);
                Story.TalkTo(player, "k10055");
                // Items 1 and 2 are chosen and Item0 is left. The party of three becomes 10160
                // plus the new 10070, so both 10016 are given away.
                player.Click(Select + "ItemParent/Item1");
                player.Click(Select + "ItemParent/Item2");
                player.Click(Select + "btnConfirm", 60);
                Story.Settle(player);
                Assert.Equal(new[] { 10160, 10070 }, gd.pokemons.ConvertAll(p => p.hashId).ToArray());
                Assert.Equal((int)MissionState.Awarded, M(30086).state);
                Assert.Equal((int)MissionState.Finished, M(30084).state);
                Assert.Equal(NPCBattleState.DoNotBattle, gd.GetTaskNPCLoadData("k10055").battleState);
                Assert.True(Engine.Find(Story.Panels + "Panel_Control") != null);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void S_30_YaLiLeadsTheHeroSouthAndTheEliteUnlocksTheBlendingMachine()
        {
            using (var player = new Player())
            {
                // as M_24_3 leaves him: YaLi in WA_T1 carrying 30103; later (M_62_1) Gloria in TH_T1 carrying 30105
                Story.PlayAt(player, MapAreaType.TM_Water, GameAreaType.WA_T1, 200, 45, RoleDir.down, d =>
                {
                    // Both givers are placed and both quests reached up front; 30105's giver is in
                    // TH_T1 on the Pasai map.
                    Story.Place(d, "k10063", MapAreaType.TM_Water, GameAreaType.WA_T1, 210, 40, RoleDir.down, 30103);
                    Story.Place(d, "k14043", MapAreaType.TM_Pasai, GameAreaType.TH_T1, 165, 170, RoleDir.down, 30105);
                    Story.Reached(d, 30103);
                    Story.Reached(d, 30105);
                });
                GameData gd = DataManager.I.currData;
                // Running 30103 walks the hero to (209, 24) with YaLi beside him at (208, 24). It
                // finishes 30103 and 30104 and hands k14025 the follow-up 30106.
                Story.Run(player, 30103);
                NPCBase yali = RoleManager.Instance.GetNPCByNameKey("k10063");
                Assert.Equal(new[] { 209, 24 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
                Assert.Equal(new[] { 208, 24 }, new[] { yali.tX, yali.tY });
                Assert.Equal((int)MissionState.Finished, M(30103).state);
                Assert.Equal((int)MissionState.Finished, M(30104).state);
                Assert.Equal(NPCBattleState.DoNotBattle, gd.GetTaskNPCLoadData("k10063").battleState);
                Assert.Equal(30106, gd.GetTaskNPCLoadData("k14025").missionId);

                Story.Run(player, 30105);
                Assert.Equal((int)MissionState.UnFinished, M(30105).state);
                // The blending machine stays locked until 30106 finishes.
                Assert.False(gd.isCanClickTiaoheJiqi);
                // While locked, the menu's verList6 entry shows only the k1816 box. btnShow is
                // pressed again before the run.
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList6");
                Assert.Equal("k1816", Player.Label(Story.Box + "labBody"));
                player.Click(Story.Box + "btnAccept");
                player.Click(Menu + "btnShow", 30);
                Story.Run(player, 30106);
                Assert.True(gd.isCanClickTiaoheJiqi);
                Assert.Equal((int)MissionState.Finished, M(30106).state);
                int gold = gd.GetGold();
                Story.TalkTo(player, "k14025");
                Story.Settle(player);
                Assert.Equal((int)MissionState.Awarded, M(30106).state);
                Assert.Equal(gold + 500, gd.GetGold());

                // the blending machine (TM_Pasai_Event 30,205, a wall) three tiles right of the elite, faced from below
                Story.Steps(player, RoleDir.right, 3);
                Story.Steps(player, RoleDir.up, 1);
                // The A press opens the backpack with BG2, the blending view.
                player.Click(A, 10);
                Assert.NotNull(Engine.Find(Bag + "root/BG2"));
                player.Click(Bag + "btnReturn");
                // its first-time tutorial (k1814, k1815) opens blending once more; then the menu's blending opens it
                player.Click(Story.Panels + "Panel_tutorial_Tiaohe/root/ClickPanel", 30);
                player.Click(Story.Panels + "Panel_tutorial_Tiaohe/root/ClickPanel", 10);
                player.Click(Bag + "btnReturn");
                // After the tutorial, the menu entry that was refused at 351 now opens blending.
                player.Click(Menu + "verList6");
                Assert.NotNull(Engine.Find(Bag + "root/BG2"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The quest is given by ShuMai (k12005) and ended at the farmer k11005, who also pays the
        /// reward.
        /// </summary>
        [Fact]
        public void S_31_ShuMaiSendsTheHeroToTheFarmerWhoEndsTheQuest()
        {
            using (var player = new Player())
            {
                // as M_26_2 leaves her: ShuMai in WI_T1 carrying 30107
                Story.PlayAt(player, MapAreaType.TM_Wind, GameAreaType.WI_T1, 110, 195, RoleDir.up, d =>
                {
                    Story.Place(d, "k12005", MapAreaType.TM_Wind, GameAreaType.WI_T1, 110, 200, RoleDir.down, 30107);
                    Story.Reached(d, 30107);
                });
                GameData gd = DataManager.I.currData;
                Story.Run(player, 30107);
                Assert.Equal((int)MissionState.UnFinished, M(30107).state);
                Assert.Equal(NPCBattleState.DoNotBattle, gd.GetTaskNPCLoadData("k12005").battleState);
                // Running 30108 finishes both it and the parent quest 30107; the gold is then read
                // so the hand-in's 300 can be checked.
                Story.Run(player, 30108);
                Assert.Equal((int)MissionState.Finished, M(30108).state);
                Assert.Equal((int)MissionState.Finished, M(30107).state);
                int gold = gd.GetGold();
                // The hand-in goes to k11005, not the giver, and awards 30108.
                Story.TalkTo(player, "k11005");
                Story.Settle(player);
                Assert.Equal((int)MissionState.Awarded, M(30108).state);
                Assert.Equal(gold + 300, gd.GetGold());
                Assert.Empty(Debug.exceptions);
            }
        }

    }
}

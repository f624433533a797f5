using UnityEngine;
using Xunit;
using static GameTests.Story;

namespace GameTests
{
    /// <summary>Story segment A: M_3_1 (the assistant's town, the save tutorial) .. M_12_3 (yasi hands on to M_13_1),
    /// with the add-HP tutorial of M_3_2 and the first capture of M_5_2. Areas 1..47 are the ints the code casts.</summary>
    public class StoryATests
    {
        const MapAreaType Wood = MapAreaType.TM_Wood;

        /// <summary>
        /// Story.Done runs only after Run returns, so the step is checked once its whole run is
        /// over; the hero is not moved first.
        /// </summary>
        static void Step(Player player, int hashId)
        {
            Run(player, hashId);
            Story.Done(hashId);
        }

        /// <summary>The save as M_2_2 leaves it: the assistant in the dark field carries M_3_1, the rival gone.</summary>
        static void StartSegment(Player player)
        {
            // 2005 is the step reached; 2001..2004 are passed as the ones already behind it.
            PlayAt(player, Wood, GameAreaType.WO_F1_A1, 186, 58, RoleDir.up, d =>
            {
                Reached(d, 2005, 2001, 2002, 2003, 2004);
                Place(d, "k10003", Wood, GameAreaType.WO_F1_A1, 190, 60, RoleDir.left, 2005).usePositionSettings = false;
                NPCLoadData rival = Place(d, "k10004", Wood, GameAreaType.WO_F1_A1, 181, 58, RoleDir.down, 0);
                // The rival is kept out of the scene; M_6_1 .. M_7_1 bring him back as the
                // follower.
                rival.loadState = LoadState.DoNotLoad;
                rival.usePositionSettings = false;
            });
        }

        /// <summary>A story tile's step: the hero stands on its tile (as walking there would leave him) and it runs.</summary>
        static void OnTile(Player player, int hashId, int area, int x, int y)
        {
            // The hero is moved before Run because the step starts only from its own tile.
            Go(player, Wood, (GameAreaType)area, x, y, RoleDir.up);
            Run(player, hashId);
            Story.Done(hashId);
        }

        [Fact]
        public void SegmentA_FromTheAssistantsCallToYasiHandingOnToM_13_1()
        {
            using (var player = new Player())
            {
                StartSegment(player);
                GameData gd = DataManager.I.currData;

                // M_3_1: the assistant leaves for town 2; the save tutorial walks through the menu to the save slot
                Step(player, 2005);
                Assert.Equal(GameAreaType.WO_T2, gd.GetTaskNPCLoadData("k10003").areaType);
                const string save = Panels + "Panel_tutorial_Save/root/";
                // The three tips come in this order, one per click; after the third the tutorial
                // panel must be gone.
                foreach (string tip in new[] { "k8365", "k8366", "k8367" })
                {
                    Assert.Equal(Localization.Get(tip), Player.Label(save + "sp_tipsBG/labTips"));
                    player.Click(save + "ClickPanel", 60);
                }
                Assert.Null(Engine.Find(Panels + "Panel_tutorial_Save"));
                Assert.NotNull(Engine.Find(Panels + "Panel_SaveOrLoad"));
                // The save panel is closed here so control is back before M_3_1_Insert runs.
                player.Click(Panels + "Panel_SaveOrLoad/root/btn_Back", 60);

                // M_3_1_Insert in town 2, then M_3_2 in the lab: the heal tutorial waits for the A button at the machine
                OnTile(player, 2186, (int)GameAreaType.WO_T2, 36, 110);
                Assert.Equal(GameAreaType.WO_T2_H4_L1, gd.GetTaskNPCLoadData("k10005").areaType);
                Go(player, Wood, GameAreaType.WO_T2_H4_L1, 216, 21, RoleDir.up);
                // One HP left gives the machine something to heal, which the max-health check
                // below depends on.
                gd.GetPokemon(0).hp = 1;
                Run(player, 2006);
                Assert.NotNull(Engine.Find(Panels + "pnl_AddHP_tutorial/root/tip1"));
                // The tutorial has walked the hero from 216,21 to the machine at 212,27 before it
                // waits for A.
                Assert.Equal(new[] { 212, 27 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
                player.Click(Panels + "Panel_Control/btnA", 60);
                // The heal finishes only after the A press, so Settle comes before Done.
                Settle(player);
                Story.Done(2006);
                Assert.Null(Engine.Find(Panels + "pnl_AddHP_tutorial"));
                Assert.Equal(gd.GetPokemon(0).GetMaxHealth(), (int)gd.GetPokemon(0).hp);

                // M_4_1, M_4_2 (the professor), M_5_1: the assistant goes ahead to the field and gives five balls
                int balls = gd.GetItemAmount(3001);
                foreach (int id in new[] { 2007, 2008, 2009 }) Step(player, id);
                Assert.Equal(balls + 5, gd.GetItemAmount(3001));

                // M_5_2: the first capture, guided; then home to the sister
                Go(player, Wood, (GameAreaType)15, 85, 40, RoleDir.up);
                // The story tile must be found at 85,40 before waiting; without it the loop below
                // would only time out.
                Assert.True(MapManager.Instance.CheckTaskEventData(StoryTile(2010)));
                // At most 30 rounds, each clicking Next or waiting 30 frames, until the battle
                // tutorial shows.
                for (int i = 0; i < 30 && Engine.Find(Panels + "pnl_battle_tutorial2/root/container") == null; i++)
                {
                    if (Engine.Find(Dialog + "btnNext") != null) player.Click(Dialog + "btnNext", 30); else player.Frames(30);
                }
                // The party size is read before the capture so the check below counts exactly one
                // new Pokemon.
                int party = gd.GetPokemons().Count;
                for (int i = 0; i < 4; i++) player.Click(Panels + "pnl_battle_tutorial2/root/container", 10); // the tips: skill, HP bar, capture, ball
                Assert.Null(Engine.Find(Panels + "pnl_battle_tutorial2/root/container"));
                // The seed fixes Unity's random sequence, so the capture turns out the same on
                // every run.
                Random.InitState(1);
                // At most five throws; the loop stops as soon as the battle ends or the select
                // panel is gone.
                for (int i = 0; i < 5 && MonoSingleton<BattleMgr>.Instance.battling && Engine.Find(Fight + "selectPanel/selNodes0") != null; i++)
                {
                    player.Click(Fight + "selectPanel/selNodes0");
                    player.Click(Fight + "selectPanel/catchPanel/0", 600);
                }
                Settle(player);
                Story.Done(2010);
                Assert.Equal(party + 1, gd.GetPokemons().Count);
                Assert.Equal(GameAreaType.WO_T1_H4_L1, TransferManager.Instance.currGameArea);

                // M_6_1 (running shoes), M_6_2, M_6_3, M_7_1: the rival waits in area 1 and follows the hero
                foreach (int id in new[] { 2011, 2012, 2013, 2014 }) Step(player, id);
                NPCBase rival = PlayerControl.Instance.henchman;
                Assert.Equal("k10004", rival.nameKey);

                // M_7_2 .. M_9_2 in area 16: the rival faces darkelu and martha, a battle, cline leaves
                Go(player, Wood, (GameAreaType)16, 84, 114, RoleDir.up);
                // The rival is set on the tile in front of the hero (84,113 against 84,114), and
                // two frames let that move apply before M_7_2 runs.
                rival.SetRolePoint(84, 113);
                player.Frames(2);
                Run(player, 2015);
                Story.Done(2015);
                Assert.Null(PlayerControl.Instance.henchman);
                // 80,119 is where the rival stands in the M_8_2 test's setup.
                Assert.Equal(new[] { 80, 119 }, new[] { rival.tX, rival.tY });
                OnTile(player, 2016, 16, 84, 116);
                Step(player, 2017);
                Step(player, 2018);
                OnTile(player, 2019, 16, 76, 122);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10008").loadState);

                // M_10_1, M_10_2 (cline in area 25), M_11_1 (yasi's grandpa), M_11_2 (yasi), M_12_1, M_12_2 (darkelu), M_12_3
                Step(player, 2020);
                Step(player, 2021);
                Assert.Equal((GameAreaType)25, gd.GetTaskNPCLoadData("k10008").areaType); // where C's M_25_1 finds cline
                // the allot-experience tutorial M_10_2 opens: two tips, then the menu, the team, the first Pokemon, allot, max, accept
                const string allot = Panels + "pnl_allotexp_tutorial/root/", details = Panels + "Panel_Details/";
                // Ten points give the tutorial something to allot; max then apply hands out all of
                // it, so exp2 must end at 0.
                gd.exp2 += 10;
                // Two clicks, one for each of the tutorial's two tips.
                player.Click(allot + "container", 30);
                player.Click(allot + "container", 30);
                foreach (string button in new[] { Panels + "Panel_Main/btnShow", Panels + "Panel_Main/horList1", Panels + "pnl_elves/slots0",
                    details + "levelAdd", details + "expAllotPanel/maxBtn", details + "expAllotPanel/applyBtn" })
                {
                    // The finger must point at every one of the six buttons before it is pressed.
                    Assert.NotNull(Engine.Find(Panels + "pnl_allotexp_tutorial/root/finger"));
                    player.Click(button, 30);
                }
                Assert.Null(Engine.Find(Panels + "pnl_allotexp_tutorial"));
                Assert.Equal(0, (int)gd.exp2);
                OnTile(player, 2022, 35, 220, 162);
                OnTile(player, 2023, 40, 128, 106);
                Step(player, 2024);
                OnTile(player, 2025, 47, 180, 110);
                Step(player, 2026);

                Assert.Equal((int)MissionState.UnLocked, M(2027).state);
                NPCLoadData yasi = gd.GetTaskNPCLoadData("k10010");
                Assert.Equal(2027, yasi.missionId);
                Assert.Equal(LoadState.LoadAndActive, yasi.loadState);
                Assert.Equal(NPCBattleState.BattleAndSendMissionParam, yasi.battleState);
                Assert.Equal((GameAreaType)40, yasi.areaType);
                Assert.Equal(LoadState.LoadAndActive, gd.GetTaskNPCLoadData("k10011").loadState); // colline beside yasi for M_13_1
                Assert.Equal((GameAreaType)40, gd.GetTaskNPCLoadData("k10011").areaType);
                // Nothing may have been logged as an exception anywhere in the segment.
                Assert.Empty(Debug.exceptions);
            }
        }
        [Fact]
        public void M_8_2_AStoryBattleThatCannotBeWonLeavesTheRivalCarryingTheStepAndTheNextTalkFightsAgain()
        {
            using (var player = new Player())
            {
                // as M_8_1 leaves it: the hero below martha, the rival below darkelu carries M_8_2; no Pokemon able to fight
                PlayAt(player, Wood, (GameAreaType)16, 79, 119, RoleDir.up, d =>
                {
                    // The done list is 2186 plus 2001..2016: seventeen ids, with 2017 as the step
                    // reached.
                    var done = new System.Collections.Generic.List<int> { 2186 };
                    for (int id = 2001; id < 2017; id++) done.Add(id);
                    Reached(d, 2017, done.ToArray());
                    Place(d, "k10004", Wood, (GameAreaType)16, 80, 119, RoleDir.up, 2017).taskSignType = TaskSignType.FinishM;
                    Place(d, "k10007", Wood, (GameAreaType)16, 80, 120, RoleDir.left, 0);
                    Place(d, "k10006", Wood, (GameAreaType)16, 79, 120, RoleDir.right, 0);
                    // With no HP left, the battle M_8_2 starts cannot be won.
                    d.GetPokemon(0).hp = 0;
                });
                Run(player, 2017);
                GameData gd = DataManager.I.currData;
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                // A loss must not finish the step: the rival keeps 2017 and its FinishM sign.
                Assert.True(M(2017).state < (int)MissionState.Finished, "lost: the step stays open");
                NPCLoadData rival = gd.GetTaskNPCLoadData("k10004");
                Assert.Equal(2017, rival.missionId);
                Assert.Equal(TaskSignType.FinishM, rival.taskSignType);

                // Healed, the second talk can win, and the rival then moves on to 2018.
                gd.ResetAllHpAndPP();
                Run(player, 2017);
                Story.Done(2017);
                Assert.Equal(2018, rival.missionId);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10007").loadState);
            }
        }
    }
}

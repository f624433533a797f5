/*
 * Tests that play the overworld from a save loaded with the hero at a chosen tile. PlayAt writes
 * the area, tile and facing into the save, applies an optional edit, and loads it through
 * Player.Play. The tests then press A, click UI paths, walk with Story.Steps, and check GameData,
 * TransferManager.Instance and which panels exist. Lose and LoseTheLayersBattle carry a fight with
 * a 1 HP Pokemon to a loss. Travelled and AtLayer6 prepare the map and tower cases. The last test
 * calls TimeSpaceBattleData directly with seeded Random states.
 */
using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>M2 NPC talk, M3 world map, M7 towers: played as the host plays them (host/Scenes, repo data).</summary>
    public class NpcAndMapTests
    {
        const string Panels = "UI Root/panels/";
        const string Dialog = Panels + "pnl_dialog/root/";

        /// <summary>A saved game at that place, loaded: the hero stands there facing that way.</summary>
        static void PlayAt(Player player, GameAreaType area, int x, int y, RoleDir dir, Action<GameData> more = null)
        {
            player.Play(d =>
            {
                string a = area.ToString();
                // The map area comes from the prefix of the area's name: MA_ gives Machinery, WZ_
                // gives Wind, anything else Wood. For example, WO_T1 goes to TM_Wood and WZ_F1_A1
                // to TM_Wind.
                d.mapType = a.StartsWith("MA_") ? MapAreaType.TM_Machinery : a.StartsWith("WZ_") ? MapAreaType.TM_Wind : MapAreaType.TM_Wood;
                d.areaType = area; d.x = x; d.y = y; d.direction = dir;
                // The edit runs after the place and facing are set, so it may change them too.
                if (more != null) more(d);
                // Set on every PlayAt, after any edit.
                HandleLoadScene.bLoadSave = true;
            });
        }

        /// <summary>The A button; the dialog's text typed out.</summary>
        static void PressA(Player player) { player.Click(Panels + "Panel_Control/btnA", 60); }

        [Fact]
        public void M2_ANpcTalksAndItsFunctionMenuOpensEachPanel()
        {
            using (var player = new Player())
            {
                // The hero stands one tile off the sister's tile (137,31 in D1) and faces up, so A
                // talks to her.
                PlayAt(player, GameAreaType.WO_T1_H4_L1, 137, 30, RoleDir.up);
                PressA(player);
                Assert.Equal("k10001:", Player.Label(Dialog + "leftRoot/labLeftName"));
                Assert.Contains("dlg_40001_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                // While she talks the controls are gone; btnNext ends the one-page dialog and
                // brings them back.
                Assert.True(Engine.Find(Panels + "Panel_Control") == null, "the controls hide while she talks");
                player.Click(Dialog + "btnNext");
                Assert.Null(Engine.Find(Dialog));
                Assert.True(Engine.Find(Panels + "Panel_Control") != null);
            }
            using (var player = new Player())
            {
                // The clerk's function list by index: 0 shop, 1 heal, 2 ticket exchange, 3 a k5017
                // confirmation, 4 fight club, 5 monster exchange.
                PlayAt(player, GameAreaType.WO_T1, 144, 58, RoleDir.right);
                PressA(player);
                Assert.Equal("npc_wo_clerk:", Player.Label(Dialog + "leftRoot/labLeftName"));
                Assert.Equal("[u]func_OpenShop[/u]", Player.Label(Dialog + "tabLeft/funcPrefab(Clone)/labTitle"));
                Story.ClickFunction(player, 0);
                Assert.Null(Engine.Find(Dialog));
                Assert.True(Engine.Find(Panels + "panel_Mall") != null, "the shop opens");
                player.Click(Panels + "panel_Mall/btn_back");

                // Each function closes the dialog, so A is pressed again before the next one.
                PressA(player);
                Story.ClickFunction(player, 5);
                Assert.True(Engine.Find(Panels + "Panel_MonsterExchange/table/0") != null, "the monster exchange lists its offers");
                player.Click(Panels + "Panel_MonsterExchange/btnClose");

                PressA(player);
                Story.ClickFunction(player, 2);
                Assert.True(Engine.Find(Panels + "Panel_ExChangeReward") != null, "the ticket exchange opens");
                player.Click(Panels + "Panel_ExChangeReward/closeBtn");

                PressA(player);
                Story.ClickFunction(player, 3);
                Assert.Equal("k5017", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");

                PressA(player);
                Story.ClickFunction(player, 4);
                Assert.True(Engine.Find(Panels + "pnl_fightClub") != null, "the fight club opens");
                player.Click(Panels + "pnl_fightClub/btnBack");
                Assert.True(Engine.Find(Panels + "Panel_Control") != null);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// Adds a level-5 Pokemon of DB entry 10160 to the party; the tests then edit it through
        /// GetPokemon(0).
        /// </summary>
        static void Starter(GameData d)
        {
            d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5));
        }

        [Fact]
        public void ANpcGivesItsGiftOnceThenSaysItsDefaultDialog()
        {
            using (var player = new Player())
            {
                // The first talk plays dlg_40105 and gives two of item 3005; the second talk gives
                // the two-line default dlg_40102 and nothing more.
                PlayAt(player, GameAreaType.WO_T1, 130, 56, RoleDir.down);
                GameData data = DataManager.I.currData;
                PressA(player);
                Assert.Contains("dlg_40105_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                player.Click(Dialog + "btnNext", 30);
                Assert.Equal(2, data.GetItemAmount(3005));
                PressA(player);
                Assert.Contains("dlg_40102_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                player.Click(Dialog + "btnNext", 60);
                Assert.Contains("dlg_40102_1", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                player.Click(Dialog + "btnNext");
                Assert.Null(Engine.Find(Dialog));
                Assert.Equal(2, data.GetItemAmount(3005));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void TheMachineryTraderTradesOnlyItsSpecies10085For10086()
        {
            using (var player = new Player())
            {
                // The party is the starter (10160) at index 0 and a 10085 at index 1.
                PlayAt(player, GameAreaType.MA_T1, 144, 118, RoleDir.right, d =>
                {
                    Starter(d);
                    d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10085).RandomPokemon(5));
                });
                PressA(player);
                Story.ClickFunction(player, 0);
                // Offering Item0, the starter, brings up tip k5018 and the party keeps both
                // members.
                player.Click(Panels + "Backpack_SelectPanel/selectPanel/ItemParent/Item0");
                player.Click(Panels + "Backpack_SelectPanel/selectPanel/btnConfirm", 30);
                Assert.Equal("k5018", Player.Label(Panels + "Panel_GetAwards/root/prefTipsPanel(Clone)/lab_Content"));
                Assert.Equal(2, DataManager.I.currData.pokemons.Count);
                // Item0 is clicked again before Item1 is picked; the traded Pokemon comes back as
                // 10086 at the same index.
                player.Click(Panels + "Backpack_SelectPanel/selectPanel/ItemParent/Item0");
                player.Click(Panels + "Backpack_SelectPanel/selectPanel/ItemParent/Item1");
                player.Click(Panels + "Backpack_SelectPanel/selectPanel/btnConfirm", 30);
                Assert.Equal(new[] { 10160, 10086 }, DataManager.I.currData.pokemons.ConvertAll(p => p.hashId));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void TheHealingMachineRefusedLeavesThePartyAsItWas()
        {
            using (var player = new Player())
            {
                // The machine stands in area WO_T2_H4_L1; A asks with k8296 and Cancel must leave
                // HP at 1.
                PlayAt(player, GameAreaType.WO_T2_H4_L1, 212, 27, RoleDir.up, d => { Starter(d); d.GetPokemon(0).hp = 1; });
                PressA(player);
                Assert.Equal(Localization.Get("k8296"), Player.Label(Box + "labBody"));
                player.Click(Box + "btnCancel", 30);
                Assert.Equal(1, (int)DataManager.I.currData.GetPokemon(0).hp);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void TheHealFunctionRestoresThePartyAndSaysSo()
        {
            using (var player = new Player())
            {
                PlayAt(player, GameAreaType.WO_T1, 144, 58, RoleDir.right, d => { Starter(d); d.GetPokemon(0).hp = 1; });
                PressA(player);
                // The heal runs over the 40 frames below; after that k8012 is shown and HP is at
                // its maximum.
                Story.ClickFunction(player, 1);
                player.Frames(40);
                Assert.Equal("k8012", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                PokemonData pd = DataManager.I.currData.GetPokemon(0);
                Assert.Equal((int)pd.GetMaxHealth(), (int)pd.hp);
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void TheMonsterExchangeSellsAPokemonOnlyForEnoughMoney()
        {
            using (var player = new Player())
            {
                // ChangeGold adds a delta, so 1500 minus the current gold leaves exactly 1500.
                PlayAt(player, GameAreaType.WO_T1, 144, 58, RoleDir.right, d => { Starter(d); d.ChangeGold(1500 - d.GetGold()); });
                GameData data = DataManager.I.currData;
                PressA(player);
                Story.ClickFunction(player, 5);
                // Offer 1 cannot be paid, so k5037 is shown and the party stays at one.
                player.Click(Panels + "Panel_MonsterExchange/table/1");
                Assert.Equal("k5037", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                Assert.Single(data.pokemons);

                // Offer 0 costs 1000 (1500 to 500) and adds a 10016 at index 1.
                player.Click(Panels + "Panel_MonsterExchange/table/0", 30);
                Assert.Equal(500, data.GetGold());
                Assert.Equal(10016, data.GetPokemon(1).hashId);
                Assert.True(Engine.Find(Panels + "Panel_GetCeleMonsterData") != null, "the new Pokemon is shown");
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void ATrainerFightsWhenTalkedToAndStaysReadyToFightAfterBeatingTheHeroWhoWakesAtTheBornPoint()
        {
            using (var player = new Player())
            {
                // The trainer stands at 160,69; 300 frames let the talk lead into the battle.
                PlayAt(player, GameAreaType.WO_T1, 160, 69, RoleDir.up, d => { Starter(d); d.GetPokemon(0).hp = 1; });
                PressA(player);
                player.Frames(300);
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling, "the trainer's battle starts");
                Assert.Null(Engine.Find(Dialog));
                Lose(player);
                // After the win the trainer keeps BattleAndGetAwards, so he can fight again.
                Assert.Equal(NPCBattleState.BattleAndGetAwards, DataManager.I.currData.GetNPCLoadData("npc_wo_trainer", GameAreaType.WO_T1).battleState);
                // as a lost wild battle ends: at the born point, the team healed there, the controls back
                Assert.Equal(GameAreaType.WO_T1_H4_L1, TransferManager.Instance.currGameArea);
                Assert.True(DataManager.I.currData.GetPokemon(0).IsFullHpAndPP());
                Assert.True(Engine.Find(Panels + "Panel_Control/btnA") != null);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Fights with the first skill and loses (the hero's Pokemon at 1 HP).</summary>
        static void Lose(Player player)
        {
            // Opens the skill list through selNodes2, uses skill 0, waits 400 frames for the
            // round, then leaves through the lose panel.
            player.Click("Panel_Fighting/selectPanel/selNodes2");
            player.Click("Panel_Fighting/selectPanel/skillPanel/0", 400);
            player.Click("Panel_Fighting/losePanel/btnLose", 300);
        }

        /// <summary>
        /// Class constants can be used above where they are declared; Box is already used by the
        /// healing machine test.
        /// </summary>
        const string Map = Panels + "Panel_Map/";
        const string Box = Panels + "pnl_confirmation/root/";

        /// <summary>A hero who has been to the Machinery town and its tower.</summary>
        static void Travelled(GameData d)
        {
            // Two visited nodes: MA_T1 is where the map flight lands, MA_T1_H8_L1 where quick
            // travel goes.
            d.mapActAreas.Add(new MapActNode { mapArea = MapAreaType.TM_Machinery, gameArea = GameAreaType.MA_T1 });
            d.mapActAreas.Add(new MapActNode { mapArea = MapAreaType.TM_Machinery, gameArea = GameAreaType.MA_T1_H8_L1 });
        }

        static void OpenMap(Player player)
        {
            // btnShow opens the main menu; horList4 opens the map from it.
            player.Click(Panels + "Panel_Main/btnShow", 30);
            player.Click(Panels + "Panel_Main/horList4");
        }

        [Fact]
        public void M3_TheWorldMapShowsAnAreaAndFliesThereWithTheFlyingItem()
        {
            using (var player = new Player())
            {
                // Item 3049 is the flying item; one unit is enough for the flight.
                PlayAt(player, GameAreaType.WO_T1, 150, 60, RoleDir.down, d => { Travelled(d); d.UpdateItemAmount(3049, 1); });
                OpenMap(player);
                Assert.Equal("k100001", Player.Label(Map + "areaName"));
                // allArea/1 selects the second area; the name label follows the selection, from
                // k100001 to k100002.
                player.Click(Map + "allArea/1");
                Assert.Equal("k100002", Player.Label(Map + "areaName"));
                Assert.Equal("k102002", Player.Label(Map + "areaDes"));
                player.Click(Map + "btnEnter");
                Assert.Equal("Travel quickly to k100002?", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept", 200);
                Assert.Equal(GameAreaType.MA_T1, TransferManager.Instance.currGameArea);
                PlayerControl hero = PlayerControl.Instance;
                // The flight lands at MA_T1, tile 139,118, and closes the map.
                Assert.Equal(new[] { 139, 118 }, new[] { hero.tX, hero.tY });
                Assert.Null(Engine.Find(Panels + "Panel_Map"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void FlyingNeedsItsItemAndQuickTravelIsBoughtOnceFor50Diamonds()
        {
            using (var player = new Player())
            {
                PlayAt(player, GameAreaType.WO_T1, 150, 60, RoleDir.down, d => { Travelled(d); d.ChangeDiamond(60 - d.GetDiamond()); });
                GameData data = DataManager.I.currData;
                OpenMap(player);
                player.Click(Map + "allArea/1");
                player.Click(Map + "btnEnter");
                // With no flying item, k111018 is shown instead of the travel question.
                Assert.Equal("k111018", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");

                player.Click(Map + "quickEnterSiteItem");
                Assert.Equal("k1845", Player.Label(Box + "labBody"));
                // Quick travel is bought for 50 diamonds: 60 to 10.
                player.Click(Box + "btnAccept", 10);
                Assert.True(data.isOpenQuickEnter);
                Assert.Equal(10, data.GetDiamond());
                player.Click(Map + "quickEnterSiteItem");
                Assert.Equal("Travel quickly to k50539?", Player.Label(Box + "labBody"));
                // Once it is bought, quick travel costs nothing more, so diamonds stay at 10 after
                // the trip.
                player.Click(Box + "btnAccept", 200);
                Assert.Equal(GameAreaType.MA_T1_H8_L1, TransferManager.Instance.currGameArea);
                Assert.Equal(10, data.GetDiamond());
                Assert.Empty(Debug.exceptions);
            }
            using (var player = new Player())
            {
                // With 49 diamonds the purchase fails with k5037, and both the flag and the
                // diamonds stay as they were.
                PlayAt(player, GameAreaType.WO_T1, 150, 60, RoleDir.down, d => { Travelled(d); d.ChangeDiamond(49 - d.GetDiamond()); });
                OpenMap(player);
                player.Click(Map + "allArea/1");
                player.Click(Map + "quickEnterSiteItem");
                player.Click(Box + "btnAccept", 10);
                Assert.Equal("k5037", Player.Label(Box + "labBody"));
                Assert.False(DataManager.I.currData.isOpenQuickEnter);
                Assert.Equal(49, DataManager.I.currData.GetDiamond());
            }
        }

        [Fact]
        public void M7_TheTimeSpaceTowerClimbsLayersWithAChestOnTheFifth()
        {
            using (var player = new Player())
            {
                // maxLayer 5 sets how many layers the menu lists: grid/5 is there, grid/6 is not.
                PlayAt(player, GameAreaType.MA_T1, 137, 124, RoleDir.up, d => { Starter(d); d.tsLayerData.maxLayer = 5; });
                GameData data = DataManager.I.currData;
                PressA(player);
                Assert.True(Engine.Find(Panels + "pnl_timespace/grid/5") != null, "the menu offers the layers reached");
                Assert.Null(Engine.Find(Panels + "pnl_timespace/grid/6"));
                player.Click(Panels + "pnl_timespace/grid/5", 200);
                Assert.Equal(GameAreaType.MA_T1_H8_L1, TransferManager.Instance.currGameArea);
                Assert.Equal("5", Player.Label(Panels + "pnl_timespace_layer/root/labLayer"));
                // Two steps up reach the chest; k5191 asks, and accepting gives gold and marks the
                // layer cleaned.
                Story.Steps(player, RoleDir.up, 2);
                int gold = data.GetGold();
                PressA(player);
                Assert.Equal("k5191", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept", 100);
                Assert.True(data.GetGold() > gold, "the chest gives its gold");
                Assert.True(data.tsLayerData.IsCleaned());

                // This route reaches the next layer: inLayer goes to 6 at once, while maxLayer
                // reaches 6 within the 200 frames after.
                Story.Steps(player, RoleDir.left, 3);
                Story.Steps(player, RoleDir.up, 2);
                Assert.Equal(6, data.tsLayerData.inLayer);
                player.Frames(200);
                Assert.Equal(6, data.tsLayerData.maxLayer);
                Assert.Equal("6", Player.Label(Panels + "pnl_timespace_layer/root/labLayer"));
                Story.Steps(player, RoleDir.up, 2);
                Story.Steps(player, RoleDir.left, 3);
                Story.Steps(player, RoleDir.up, 2);
                // Walking the same route on layer 6 hits a k5195 confirmation; accepting it keeps
                // the hero on layer 6.
                Assert.Equal("k5195", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");
                Assert.Equal(6, data.tsLayerData.inLayer);
                // These steps lead to the layer's battle spot, where A asks with k5190 and
                // accepting starts the battle.
                Story.Steps(player, RoleDir.down, 1);
                Story.Steps(player, RoleDir.right, 3);
                Story.Steps(player, RoleDir.up, 1);
                PressA(player);
                Assert.Equal("k5190", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept", 300);
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling, "the layer's battle starts");
                Assert.Empty(Debug.exceptions);
            }
        }

        const string Wind = Panels + "Panel_WindCity/";

        [Fact]
        public void M7_TheWindCityTowerPicksAFloorAndMovesThere()
        {
            using (var player = new Player())
            {
                // Two steps up from 30,48 reach the tower's floor menu, which shows floor 1.
                PlayAt(player, GameAreaType.WZ_F1_A1, 30, 48, RoleDir.up);
                Story.Steps(player, RoleDir.up, 2);
                Assert.Equal("1", Player.Label(Wind + "labCurrent"));
                // Floor 3 moves the hero to WZ_F3_A1, tile 30,108, saves the floor, and passes the
                // wind city.
                player.Click(Wind + "grid/3", 150);
                Assert.Null(Engine.Find(Wind));
                Assert.Equal(GameAreaType.WZ_F3_A1, TransferManager.Instance.currGameArea);
                PlayerControl hero = PlayerControl.Instance;
                Assert.Equal(new[] { 30, 108 }, new[] { hero.tX, hero.tY });
                Assert.Equal(3, DataManager.I.currData.currentFloor_windCity);
                Assert.True(DataManager.I.currData.isPassWindCity, "the top floor passes the wind city");
                Assert.True(Engine.Find(Panels + "Panel_Control") != null);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void TheWindCityTowerKeepsTheFloorOnCloseAndStepsOffThePad()
        {
            using (var player = new Player())
            {
                PlayAt(player, GameAreaType.WZ_F1_A1, 30, 48, RoleDir.up);
                Story.Steps(player, RoleDir.up, 2);
                // Closing the menu keeps the floor and leaves the hero at row 49, off the pad.
                player.Click(Wind + "btnClose", 60);
                Assert.Equal(GameAreaType.WZ_F1_A1, TransferManager.Instance.currGameArea);
                Assert.Equal(49, PlayerControl.Instance.tY);
                Assert.False(DataManager.I.currData.isPassWindCity);
                Assert.True(Engine.Find(Panels + "Panel_Control") != null);
            }
        }

        [Fact]
        public void TheThirtiethLayerEndsTheRunAndItsGuardianComesOnce()
        {
            using (var player = new Player())
            {
                // A cleaned layer 30 with maxLayer 30; one step up after 60 frames settling ends
                // the run.
                PlayAt(player, GameAreaType.MA_T1_H8_L1, 100, 210, RoleDir.up, d =>
                {
                    d.tsLayerData.inLayer = 30;
                    d.tsLayerData.maxLayer = 30;
                    d.tsLayerData.lockState = TimeSpaceMgr.Clean;
                });
                player.Frames(60);
                GameData data = DataManager.I.currData;
                Story.Steps(player, RoleDir.up, 1);
                player.Frames(300);
                // The run resets inLayer to 0 but keeps maxLayer at 30.
                Assert.Equal(0, data.tsLayerData.inLayer);
                Assert.Equal(30, data.tsLayerData.maxLayer);
                Assert.Contains("dlg_40284_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                player.Click(Dialog + "btnNext", 60);
                // The dialog sets event_10128, and the guardian stands at 101,207.
                Assert.True(data.event_10128);
                NPCBase guardian = RoleManager.Instance.GetNPCByNameKey("k13029");
                Assert.Equal(new[] { 101, 207 }, new[] { guardian.tX, guardian.tY });
                Assert.True(Engine.Find(Panels + "Panel_Control") != null);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>A hero saved in the tower's room at layer 6 below its middle spot, his Pokemon at 1 HP.</summary>
        static void AtLayer6(Player player, int diamonds)
        {
            // Tile 103,209 facing up puts the layer's battle spot in front of the hero.
            PlayAt(player, GameAreaType.MA_T1_H8_L1, 103, 209, RoleDir.up, d =>
            {
                Starter(d);
                d.GetPokemon(0).hp = 1;
                d.tsLayerData.inLayer = 6;
                d.tsLayerData.maxLayer = 6;
                d.ChangeDiamond(diamonds - d.GetDiamond());
            });
            // 60 frames let the loaded room settle before the first A press.
            player.Frames(60);
        }

        /// <summary>Talks to the spot, fights with the first skill, and loses.</summary>
        static void LoseTheLayersBattle(Player player)
        {
            PressA(player);
            // Accepting the k5190 question starts the battle; 300 frames let it open.
            player.Click(Box + "btnAccept", 300);
            Lose(player);
        }

        [Fact]
        public void ALostTowerBattleOffersARevivalFor20DiamondsElseLeavesTheTower()
        {
            using (var player = new Player())
            {
                // With 30 diamonds the k5193 revival costs 20, leaving 10; it keeps layer 6 and
                // restores full HP.
                AtLayer6(player, 30);
                GameData data = DataManager.I.currData;
                LoseTheLayersBattle(player);
                Assert.Equal("k5193", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept", 30);
                Assert.Equal(10, data.GetDiamond());
                // After one revival reviveTimes reads 2.
                Assert.Equal(2, data.tsLayerData.reviveTimes);
                Assert.Equal(6, data.tsLayerData.inLayer);
                Assert.Equal((int)data.GetPokemon(0).GetMaxHealth(), (int)data.GetPokemon(0).hp);
                Assert.Empty(Debug.exceptions);
            }
            using (var player = new Player())
            {
                // With 10 diamonds, below the 20 needed, the run ends: inLayer 0, back to MA_T1,
                // diamonds untouched.
                AtLayer6(player, 10);
                LoseTheLayersBattle(player);
                player.Frames(200);
                GameData data = DataManager.I.currData;
                Assert.Equal(0, data.tsLayerData.inLayer);
                Assert.Equal(GameAreaType.MA_T1, TransferManager.Instance.currGameArea);
                Assert.Equal(10, data.GetDiamond());
            }
        }

        [Fact]
        public void TheTowersWeightedPickCanChooseEachMonster()
        {
            var seen = new System.Collections.Generic.HashSet<int>();
            // Four monsters with equal weights.
            var data = new TimeSpaceBattleData { aiIDOdds = new[] { 1, 1, 1, 1 } };
            data.SetAiID(new[] { 1, 2, 3, 4 });
            for (int seed = 0; seed < 20; seed++)
            {
                // Each seed makes the pick repeatable; every pick must give three distinct IDs.
                UnityEngine.Random.InitState(seed);
                data.FirstRandomAI();
                Assert.Equal(3, new System.Collections.Generic.HashSet<int>(data.aiIDAfter).Count);
                seen.UnionWith(data.aiIDAfter);
            }
            // Over 20 seeds the last ID, 4, must be picked at least once.
            Assert.Contains(4, seen);
        }
    }
}

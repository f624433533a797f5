/*
 * Drives the hero over the world maps through the on-screen controls. Each test builds a Player
 * (one test builds two in turn) and enters Play from a save with Continue, whose callback edits
 * the GameData first. The hero then moves with Walk, for a fixed number of frames, or Steps, for a
 * counted number of tile changes, and panels are clicked by scene path. Positions are read as [tX,
 * tY] through At and checked together with areas, play states, item counts and saved data;
 * SaveAndLoad and Load check that map changes survive a reload. Shared statics such as
 * PlayerPrefs, HandleLoadScene.bLoadSave and the manager singletons are set directly where a test
 * needs them.
 */
using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>M1, M4, M5, M6, M8: the hero on the Wood map (TM_Wood_Event), driven by Panel_Control as the host drives it.</summary>
    public class WorldTests
    {
        const string Control = "UI Root/panels/Panel_Control/";
        /// <summary>
        /// Walk and Steps press this button 100 pixels away from (640,360), the point they treat as
        /// its centre.
        /// </summary>
        const string Stick = Control + "btnMove";

        /// <summary>Holds the stick towards a direction (screen pixels from its centre) for that many frames.</summary>
        static void Walk(Player player, RoleDir dir, int frames)
        {
            // Only the four cardinal directions set an offset, and up is positive y: right presses
            // (740,360) and down presses (640,260); any other RoleDir presses the centre itself.
            float dx = dir == RoleDir.right ? 100 : dir == RoleDir.left ? -100 : 0;
            float dy = dir == RoleDir.up ? 100 : dir == RoleDir.down ? -100 : 0;
            player.Press(Stick, 640 + dx, 360 + dy, frames);
            // Twelve more frames run after the press before the caller reads the hero's state.
            player.Frames(12);
        }

        /// <summary>Play as a saved game continues it (Start to Play with a save): the hero stands where the data put him,
        /// by default in the start house one tile below the start (140,33), the first mission's story tile.</summary>
        static void Continue(Player player, Action<GameData> data = null)
        {
            // bLoadSave and y = 32 are set before the caller's action runs, so the action can
            // replace y or any other field; with no action the hero starts at (140,32), as M1
            // asserts.
            player.Play(d =>
            {
                HandleLoadScene.bLoadSave = true;
                d.y = 32;
                if (data != null) data(d);
            });
        }

        /// <summary>Holds the stick until the hero has taken that many steps (or a second has passed without one).</summary>
        static void Steps(Player player, RoleDir dir, int steps)
        {
            float dx = dir == RoleDir.right ? 100 : dir == RoleDir.left ? -100 : 0;
            float dy = dir == RoleDir.up ? 100 : dir == RoleDir.down ? -100 : 0;
            GameObject stick = Engine.Find(Stick);
            // The press is started without a frame count and is lifted by hand below, so the loop
            // can run frames while the stick stays held.
            player.Press(Stick, 640 + dx, 360 + dy, 0, false);
            int[] last = At();
            // Each frame compares the tile with the last one; any change of x or y counts as one
            // step and resets idle. Because idle++ runs after the reset, the wait ends after 29
            // quiet frames following a step, or after 30 before the first step, so a blocked move
            // simply returns.
            for (int idle = 0; steps > 0 && idle < 30; idle++)
            {
                player.Frames(1);
                int[] now = At();
                if (now[0] != last[0] || now[1] != last[1]) { steps--; idle = 0; last = now; }
            }
            // Both the touch input and the stick object, which was fetched before the press, are
            // told the press is over; 12 frames then pass.
            Input.ReleaseTouches();
            UICamera.Notify(stick, "OnPress", false);
            player.Frames(12);
        }

        /// <summary>
        /// Returns a new two-element array on each call, so Assert.Equal compares it element by
        /// element with the expected literals.
        /// </summary>
        static int[] At() { return new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY }; }

        [Fact]
        public void M1_TheStickWalksTheHeroUntilAWallStopsHim()
        {
            using (var player = new Player())
            {
                Continue(player);
                Assert.Equal(new[] { 140, 32 }, At());
                // Thirty frames move him only part of the way, to an x strictly between 134 and
                // 140; 200 more frames leave him at exactly 134, where he stays however long the
                // stick is held.
                Walk(player, RoleDir.left, 30);
                Assert.Equal(RoleDir.left, PlayerControl.Instance.roleDir);
                int x = PlayerControl.Instance.tX;
                Assert.True(x < 140 && x > 134, "walked " + x);
                Walk(player, RoleDir.left, 200);
                Assert.Equal(new[] { 134, 32 }, At());
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M1_WithTheOldControlsTheCrossKeyWalksTheHeroAndLightsItsArrow()
        {
            using (var player = new Player())
            {
                // Set before Continue, so the control panel built in Play includes the crosskey
                // checked next.
                PlayerPrefs.SetInt("oldOperation", 1);
                Continue(player);
                Assert.NotNull(Engine.Find(Control + "crosskey"));
                // Pressed at (640,260), 100 pixels below centre, for 20 frames and left down, so
                // the checks below run while the down arrow is held; after the zero-frame press
                // that follows, the arrow goes dark.
                player.Press(Control + "crosskey", 640, 260, 20, false);
                Assert.Equal(RoleDir.down, PlayerControl.Instance.roleDir);
                Assert.True(PlayerControl.Instance.tY < 32);
                Assert.True(Panel_Control.Instance.btnDown.isPass);
                Assert.False(Panel_Control.Instance.btnLeft.isPass);
                player.Press(Control + "crosskey", 640, 260, 0);
                Assert.False(Panel_Control.Instance.btnDown.isPass);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>The text of the tips the awards panel shows (GetAwardsManager.SetMallTips).</summary>
        static string Tips()
        {
            // Joins every label under the awards panel's root with '|', so a text key can be found
            // with Contains whichever label holds it.
            UILabel[] labels = GetAwardsManager.Instance.pg.root.GetComponentsInChildren<UILabel>();
            return string.Join("|", Array.ConvertAll(labels, l => l.text));
        }

        [Fact]
        public void M1_RunAndBicycleNeedTheirItemsAndTheBicycleStaysOutOfHouses()
        {
            using (var player = new Player())
            {
                // With neither item, the run and bicycle buttons are absent; the second Player
                // then starts with one of each item.
                Continue(player);
                Assert.Null(Engine.Find(Control + "btnB"));
                Assert.Null(Engine.Find(Control + "btnY"));
            }
            using (var player = new Player())
            {
                Continue(player, d => { d.UpdateItemAmount(3037, 1); d.UpdateItemAmount(3038, 1); });
                PlayerControl hero = PlayerControl.Instance;
                player.Click(Control + "btnB");
                Assert.True(hero.bRun);
                Walk(player, RoleDir.left, 6);
                // Running gives a step time of 0.15; on the bicycle below it is 0.075, half of
                // that.
                Assert.Equal(0.15f, hero.stepTime);
                Assert.Equal(PlayState.idle, hero.playState);

                player.Click(Control + "btnY");
                // Still in the house, Y only shows a tip: the state stays idle and running stays
                // on.
                Assert.Contains("k130018", Tips());
                Assert.Equal(PlayState.idle, hero.playState);
                Assert.True(hero.bRun);

                // out of the house the bicycle goes, and takes the place of running
                hero.ChangeStateAndIdle(PlayState.idle);
                // With the state reset to idle and the area set to WO_T1 without walking there, Y
                // mounts the bicycle and turns running off; a second Y returns the hero to idle.
                TransferManager.Instance.SetArea(MapAreaType.TM_Wood, GameAreaType.WO_T1);
                player.Click(Control + "btnY");
                Assert.Equal(PlayState.bicycle_idle, hero.playState);
                Assert.False(hero.bRun);
                Walk(player, RoleDir.right, 6);
                Assert.Equal(0.075f, hero.stepTime);
                Assert.Equal(PlayState.bicycle_idle, hero.playState);
                player.Click(Control + "btnY");
                Assert.Equal(PlayState.idle, hero.playState);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// Root of the confirmation dialog; its labBody and btnAccept are read and clicked
        /// throughout the tests.
        /// </summary>
        const string Confirm = "UI Root/panels/pnl_confirmation/root/";

        [Fact]
        public void M4_TheDoorLeadsToTheTownWhereTheDoorPlateAndTheSignShowTheirText()
        {
            using (var player = new Player())
            {
                Continue(player);
                // Down lowers y: four steps from (140,32) reach (140,28), which is still inside
                // the house area.
                Steps(player, RoleDir.down, 4);
                Assert.Equal(new[] { 140, 28 }, At());
                Assert.Equal(GameAreaType.WO_T1_H4_L1, TransferManager.Instance.currGameArea);
                // Three frames of stick input plus 60 idle frames carry him through the door to
                // (140,60) in WO_T1; bTransfer being false shows the transfer has ended.
                Walk(player, RoleDir.down, 3);
                player.Frames(60);
                Assert.Equal(GameAreaType.WO_T1, TransferManager.Instance.currGameArea);
                Assert.Equal(new[] { 140, 60 }, At());
                Assert.Equal(RoleDir.down, PlayerControl.Instance.roleDir);
                Assert.False(PlayerControl.Instance.bTransfer);

                // stepping back onto the door plate's tile shows the plate, with the hero's name
                Steps(player, RoleDir.left, 1);
                Assert.Equal(new[] { 139, 60 }, At());
                // Stepping left to 139 and back puts him on the plate's tile, (140,60), again; the
                // plate's label is read 20 frames later.
                Steps(player, RoleDir.right, 1);
                player.Frames(20);
                Assert.Equal("Ash's house", Player.Label("Panel_DoorPlateTips/root/lab"));

                // the sign post stops the walk; the A button facing it shows its text
                Walk(player, RoleDir.left, 40);
                // Forty frames of walking left end at 138: the post blocks the next tile, and the
                // hero still faces it when A is clicked.
                Assert.Equal(new[] { 138, 60 }, At());
                player.Click(Control + "btnA");
                Assert.Equal("tips_WO_T1_sign", Player.Label(Confirm + "labBody"));
                player.Click(Confirm + "btnAccept");

                // the door takes the hero back in
                Steps(player, RoleDir.right, 2);
                // After two steps right back to x 140, one step up goes through the door and lands
                // him at (140,29) inside.
                Steps(player, RoleDir.up, 1);
                player.Frames(60);
                Assert.Equal(GameAreaType.WO_T1_H4_L1, TransferManager.Instance.currGameArea);
                Assert.Equal(new[] { 140, 29 }, At());
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>The hero in the dark field's tall grass (WO_F1_A1, x 180-190, y 55-65), at its west edge.</summary>
        static void InField(Player player, Action<GameData> data = null)
        {
            // The caller's action runs after these fields and the captured entry from database id
            // 10160 are set, so it can add to or replace them.
            Continue(player, d =>
            {
                d.areaType = GameAreaType.WO_F1_A1;
                d.x = 180;
                d.y = 60;
                d.direction = RoleDir.right;
                d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5));
                if (data != null) data(d);
            });
        }

        /// <summary>Walks to and fro in the grass until a battle starts or that many steps are taken; the steps taken.</summary>
        static int WalkGrass(Player player, int max)
        {
            int taken = 0;
            // The battling flag is checked before each step, so the count stops at the step that
            // began a battle. The direction flips every five steps (taken 0 to 4 go right, 5 to 9
            // go left), pacing x from 180 to 185 and back inside the grass; a blocked step still
            // counts.
            for (; taken < max && !MonoSingleton<BattleMgr>.Instance.battling; taken++)
                Steps(player, taken / 5 % 2 == 0 ? RoleDir.right : RoleDir.left, 1);
            return taken;
        }

        [Fact]
        public void M8_AStepInTheGrassCanStartAWildBattleOfTheArea()
        {
            using (var player = new Player())
            {
                InField(player);
                int steps = WalkGrass(player, 60);
                // Encounters are random, so the message reports how many steps were taken when no
                // battle came within 60.
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling, "no battle in " + steps + " steps");
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M8_InsecticideFromTheBagKeepsTheGrassQuietForItsStepsThenSaysSo()
        {
            using (var player = new Player())
            {
                InField(player, d => d.UpdateItemAmount(3043, 1));
                // Opens the main menu, the bag, its tab 1 and its first slot, and uses that item;
                // the counts below show it is 3043.
                player.Click("UI Root/panels/Panel_Main/btnShow", 30);
                player.Click("UI Root/panels/Panel_Main/horList2");
                player.Click("UI Root/panels/Panel_Backpack/tabs/1");
                player.Click("UI Root/panels/Panel_Backpack/nodesParent/0");
                player.Click("UI Root/panels/Panel_Backpack/btnUse");
                // Using the item sets noEncountCount to 100, the same figure as in the dialog
                // text.
                Assert.Equal(100, DataManager.I.currData.noEncountCount);
                Assert.Equal("No wild Pokemon will come near for 100 steps.", Player.Label(Confirm + "labBody"));
                player.Click(Confirm + "btnAccept");
                player.Click("UI Root/panels/Panel_Backpack/btnReturn");
                player.Click("UI Root/panels/Panel_Main/btnShow", 30);
                Assert.Equal(0, DataManager.I.currData.GetItemAmount(3043));

                // All 40 steps pass without a battle, and each takes one off the count: 100 - 40 =
                // 60.
                Assert.Equal(40, WalkGrass(player, 40));
                Assert.Equal(60, DataManager.I.currData.noEncountCount);
                // With the count at 1, one more step brings it to zero and shows the k150000
                // dialog; after that, the grass can start a battle again within 60 steps.
                DataManager.I.currData.noEncountCount = 1;
                Steps(player, RoleDir.right, 1);
                Assert.Equal("k150000", Player.Label(Confirm + "labBody"));
                player.Click(Confirm + "btnAccept");
                WalkGrass(player, 60);
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Saves, then loads that save as the save panel does (Play to Play behind the loading screen).</summary>
        static void SaveAndLoad(Player player)
        {
            DataManager.I.SaveData("world");
            Load(player);
        }

        static void Load(Player player)
        {
            // Reloads the slot at currIndex into the current data, then raises bLoadSave and
            // reloads Play so the scene is built from it.
            DataManager.I.LoadData(DataManager.I.currIndex);
            HandleLoadScene.bLoadSave = true;
            LoadSceneManager.Instance.LoadSceneByName("Play");
            // Two frames pass before bLoading is polled; the poll gives up after 300 frames even
            // if loading has not ended, and 10 more frames follow.
            player.Frames(2);
            for (int i = 0; i < 300 && HandleLoadScene.bLoading; i++) player.Frames(1);
            player.Frames(10);
        }

        [Fact]
        public void M5_APushedBlockOpensTheGateByItsPlateStopsAtTheChestAndTheChestGivesItsGoldOnce()
        {
            using (var player = new Player())
            {
                Continue(player, d => { d.areaType = GameAreaType.WO_T1; d.x = 148; d.y = 45; d.direction = RoleDir.right; });
                // The gate object stands at (155,44) before the push.
                Assert.NotNull(MapManager.Instance.GetMutObjCtrlInPoint(155, 44));
                MutableObjControl block = MapManager.Instance.GetMutObjCtrlInPoint(150, 45);
                Assert.Equal(MutObjType.Push, block.fixedData.mType);
                // Of eight single-step calls, only five move the hero, from 148 to 153, while the
                // block goes from 150 to 154.
                for (int i = 0; i < 8; i++) Steps(player, RoleDir.right, 1);
                Assert.Equal(new[] { 153, 45 }, At());
                Assert.Equal(154, block.tX);
                // A ninth push moves neither the hero nor the block: the block is held at 154,
                // next to the chest at (155,45).
                Steps(player, RoleDir.right, 1);
                Assert.Equal(154, block.tX);
                Assert.Equal(new[] { 153, 45 }, At());

                // the block passed over the plate, which opened the gate below the chest for good
                MutableObjControl gate = MapManager.Instance.GetMutObjCtrlInPoint(155, 44);
                Assert.Null(gate);
                Steps(player, RoleDir.down, 1);
                Steps(player, RoleDir.right, 2);
                // The chest at (155,45) blocks this step up, so he stays at (155,44) with the
                // chest ahead of him for the A press.
                Steps(player, RoleDir.up, 1);
                Assert.Equal(new[] { 155, 44 }, At());
                int gold = DataManager.I.currData.GetGold();
                player.Click(Control + "btnA", 60);
                // The gold dialog ends in x500, and accepting it adds exactly 500; the chest
                // object is then gone, so a second A adds nothing.
                Assert.EndsWith(" x500!", Player.Label(Confirm + "labBody"));
                player.Click(Confirm + "btnAccept");
                Assert.Equal(gold + 500, DataManager.I.currData.GetGold());
                Assert.Null(MapManager.Instance.GetMutObjCtrlInPoint(155, 45));
                player.Click(Control + "btnA", 60);
                Assert.Equal(gold + 500, DataManager.I.currData.GetGold());

                // After the save and reload, the block is still at 154 and the gate and chest stay
                // gone.
                SaveAndLoad(player);
                Assert.Equal(154, MapManager.Instance.GetMutObjCtrlInPoint(154, 45).tX);
                Assert.Null(MapManager.Instance.GetMutObjCtrlInPoint(155, 44));
                Assert.Null(MapManager.Instance.GetMutObjCtrlInPoint(155, 45));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M6_TheDarkFieldHasItsLightMaskWhichKeepsItsValuesAcrossASaveAndLoad()
        {
            using (var player = new Player())
            {
                Continue(player, d => { d.areaType = GameAreaType.WO_T1; d.x = 170; d.y = 60; d.direction = RoleDir.right; });
                LightMaskCtrl mask = LightMaskCtrl.Instance;
                Assert.False(mask.enabled);
                Steps(player, RoleDir.right, 1);
                Assert.Equal(GameAreaType.WO_F1_A1, TransferManager.Instance.currGameArea);
                Assert.True(mask.enabled);
                // Entering the field enables the mask at scale 4.91; ToMax below brings the scale
                // to 1.5 within 30 frames.
                Assert.Equal(4.91f, mask.scale);
                player.Frames(20);
                Assert.Equal("k101001", Player.Label("Panel_DoorPlateTips/root/lab"));

                mask.ToMax();
                player.Frames(30);
                Assert.Equal(1.5f, mask.scale);
                Steps(player, RoleDir.right, 1);
                Steps(player, RoleDir.left, 1);
                // Out in WO_T1 the mask is off; on return it is on again with 1.5 kept rather than
                // reset to 4.91.
                Assert.Equal(GameAreaType.WO_T1, TransferManager.Instance.currGameArea);
                Assert.False(mask.enabled);
                Steps(player, RoleDir.left, 1);
                Steps(player, RoleDir.right, 1);
                Assert.True(mask.enabled);
                Assert.Equal(1.5f, mask.scale);

                // Saved while in the field and then left, so the mask is off when Load restores
                // the save; the reload puts him back at (171,60) with the mask on at 1.5.
                DataManager.I.SaveData("dark");
                Steps(player, RoleDir.right, 1);
                Steps(player, RoleDir.left, 1);
                Assert.False(mask.enabled);
                Load(player);
                Assert.Equal(new[] { 171, 60 }, At());
                Assert.True(mask.enabled);
                Assert.Equal(1.5f, mask.scale);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M8_ARodThatHooksNothingHidesAAsItComesInThenGivesTheHeroBack()
        {
            using (var player = new Player())
            {
                Continue(player, d => { d.areaType = GameAreaType.WO_T1; d.x = 120; d.y = 74; d.direction = RoleDir.left; d.UpdateItemAmount(3042, 1); });
                // Zero odds on every fishing pole means the cast hooks nothing.
                MonoSingleton<ItemMgr>.Instance.GetItems<FishingPole>().ForEach(pole => pole.odds = 0f);
                // The second step is blocked by water and opens a confirmation; accepting it
                // brings up Panel_UseItems, whose first button uses the rod.
                Steps(player, RoleDir.left, 2);
                player.Click(Confirm + "btnAccept");
                player.Click("UI Root/panels/Panel_UseItems/btnItems0");
                // Runs 115 frames (4 × 30 - 5), then up to 30 more while the state is still
                // fishing; by then the state must have moved to fishing_finish.
                player.Frames(4 * 30 - 5);
                for (int i = 0; i < 30 && PlayerControl.Instance.playState == PlayState.fishing; i++) player.Frames(1);
                Assert.Equal(PlayState.fishing_finish, PlayerControl.Instance.playState);
                Assert.Null(Engine.Find(Control + "btnA")); // no A to press while the rod comes in
                player.Frames(30);
                Assert.Contains("dlg_6003_0", Player.Label("UI Root/panels/pnl_dialog/root/rightRoot/labRightDialog"));
                // The dialog's next button closes it, after which he is idle, no longer fishing,
                // and has the A button again.
                player.Click("UI Root/panels/pnl_dialog/root/btnNext", 30);
                Assert.Equal(PlayState.idle, PlayerControl.Instance.playState);
                Assert.False(PlayerControl.Instance.bFishing);
                Assert.NotNull(Engine.Find(Control + "btnA"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M8_TheRodOnTheShoreHooksAPokemonWhenAIsPressedInTimeAndABattleBegins()
        {
            using (var player = new Player())
            {
                Continue(player, d =>
                {
                    d.areaType = GameAreaType.WO_T1;
                    d.x = 120;
                    d.y = 74;
                    d.direction = RoleDir.left;
                    d.UpdateItemAmount(3042, 1);
                    d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5));
                });
                // The item panel is absent until the water stops him.
                Assert.Null(Engine.Find("UI Root/panels/Panel_UseItems"));
                Steps(player, RoleDir.left, 1);
                Assert.Equal(new[] { 119, 74 }, At());
                // the water stops a hero who cannot swim
                Steps(player, RoleDir.left, 1);
                Assert.Equal(new[] { 119, 74 }, At());
                // With no way across, bumping into the water shows k111013; once that is accepted,
                // the item panel appears, and its btnItems0 starts fishing.
                Assert.Equal("k111013", Player.Label(Confirm + "labBody"));
                player.Click(Confirm + "btnAccept");
                player.Click("UI Root/panels/Panel_UseItems/btnItems0");
                Assert.Equal(PlayState.fishing, PlayerControl.Instance.playState);
                Assert.True(PlayerControl.Instance.bFishing);
                // Waits 130 frames (4 × 30 + 10) before A is pressed; with the poles' odds left as
                // loaded, that press hooks a catch, and the dialog that follows leads into a
                // battle.
                player.Frames(4 * 30 + 10);
                player.Click(Control + "btnA", 60);
                Assert.Contains("dlg_6004_0", Player.Label("UI Root/panels/pnl_dialog/root/rightRoot/labRightDialog"));
                player.Click("UI Root/panels/pnl_dialog/root/btnNext", 300);
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.True(Engine.Find("Panel_Fighting/selectPanel/selNodes2") != null, "the hooked Pokemon is fought on the battle screen");
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M5_Item3048SurfsAcrossThePondAndItem3046BreaksTheRock()
        {
            using (var player = new Player())
            {
                Continue(player, d =>
                {
                    d.areaType = GameAreaType.WO_T1; d.x = 120; d.y = 74; d.direction = RoleDir.left;
                    d.UpdateItemAmount(3048, 1);
                });
                // With item 3048, the nine steps left carry him across the pond from 120 to 111,
                // where bSwim is off again.
                Steps(player, RoleDir.left, 9);
                Assert.Equal(new[] { 111, 74 }, At());
                Assert.False(PlayerControl.Instance.bSwim, "ashore on the west bank");
                Steps(player, RoleDir.down, 5);
                Steps(player, RoleDir.right, 4);
                Assert.Equal(new[] { 115, 69 }, At());
                // The rock at (115,68) blocks the step down; A then shows k111010 while item 3046
                // is missing.
                Steps(player, RoleDir.down, 1);
                Assert.Equal(new[] { 115, 69 }, At());
                player.Click(Control + "btnA", 30);
                Assert.Equal("k111010", Player.Label(Confirm + "labBody"));
                player.Click(Confirm + "btnAccept");
                // The item is added to the live data, and the next A shows k111001; accepting that
                // removes the rock.
                DataManager.I.currData.UpdateItemAmount(3046, 1);
                player.Click(Control + "btnA", 30);
                Assert.Equal("k111001", Player.Label(Confirm + "labBody"));
                player.Click(Confirm + "btnAccept", 60);
                Assert.Null(MapManager.Instance.GetMutObjCtrlInPoint(115, 68));
                Steps(player, RoleDir.down, 1);
                Assert.Equal(new[] { 115, 68 }, At());
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void ABeatenHeroIsSentToTheNearestBornPointHealedAndOutOfTheDark()
        {
            using (var player = new Player())
            {
                InField(player);
                Assert.True(LightMaskCtrl.Instance.enabled);
                PokemonData pkm = DataManager.I.currData.pokemons[0];
                // The same PokemonData object zeroed here is checked as fully healed after
                // ForceToBornPoint, so the heal changes the party entry in place.
                pkm.hp = 0;
                MapManager.Instance.ForceToBornPoint();
                player.Frames(60);
                // Sixty frames later he is in the house at (140,31), facing down, with the mask
                // off and the stick back.
                Assert.Equal(GameAreaType.WO_T1_H4_L1, TransferManager.Instance.currGameArea);
                Assert.Equal(new[] { 140, 31 }, At());
                Assert.Equal(RoleDir.down, PlayerControl.Instance.roleDir);
                Assert.False(LightMaskCtrl.Instance.enabled);
                Assert.True(pkm.IsFullHpAndPP());
                Assert.NotNull(Engine.Find(Stick));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M5_ATaskItemLiesThereOnlyOnceItsMissionAsksForItAndIsPickedOnce()
        {
            using (var player = new Player())
            {
                Continue(player, d => { d.areaType = GameAreaType.WO_T1; d.x = 130; d.y = 44; d.direction = RoleDir.up; });
                Assert.Null(MapManager.Instance.GetMutObjCtrlInPoint(130, 45));
                // No task item is at (130,45) until ActiveTaskMutObj is called for WO_T1 with 1;
                // after 30 frames the item shows the Task1 sprite.
                MapManager.Instance.ActiveTaskMutObj(MapAreaType.TM_Wood, GameAreaType.WO_T1, 1);
                player.Frames(30);
                MutableObjControl item = MapManager.Instance.GetMutObjCtrlInPoint(130, 45);
                Assert.Equal("Task1", item.mSprite.CurrentSprite.name);
                // The item blocks the step up, so A is pressed while he faces it.
                Steps(player, RoleDir.up, 1);
                Assert.Equal(new[] { 130, 44 }, At());
                player.Click(Control + "btnA", 5);
                Assert.Null(MapManager.Instance.GetMutObjCtrlInPoint(130, 45));
                // Picking the item up sets load data entry 5 of WO_T1 to DoNotLoad, which the save
                // and reload below keep, so the item does not return.
                Assert.Equal(LoadState.DoNotLoad, DataManager.I.currData.GetItemLoadData(5, MapAreaType.TM_Wood, GameAreaType.WO_T1).loadState);
                SaveAndLoad(player);
                Assert.Null(MapManager.Instance.GetMutObjCtrlInPoint(130, 45));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void M4_TheRoadNorthLoadsTheMachineryMapBehindTheLoadingScreenAndLeadsBack()
        {
            using (var player = new Player())
            {
                Continue(player, d => { d.areaType = GameAreaType.WO_T1; d.x = 165; d.y = 79; d.direction = RoleDir.up; });
                // One step reaches (165,80); the next crosses to the machinery map, which is given
                // 90 frames behind the loading screen, and he arrives at (130,111) facing up.
                Steps(player, RoleDir.up, 1);
                Assert.Equal(new[] { 165, 80 }, At());
                Steps(player, RoleDir.up, 1);
                player.Frames(90);
                Assert.Equal(MapAreaType.TM_Machinery, TransferManager.Instance.currMapArea);
                Assert.Equal(GameAreaType.MA_T1, TransferManager.Instance.currGameArea);
                Assert.Equal("TM_Machinery_Event(Clone)", MapManager.Instance.currMap.eventMap.name);
                Assert.Equal(new[] { 130, 111 }, At());
                Assert.Equal(RoleDir.up, PlayerControl.Instance.roleDir);
                Assert.False(PlayerControl.Instance.bTransfer);

                // Two steps down and 90 frames return him to (165,79), the tile he left from, with
                // the stick shown.
                Steps(player, RoleDir.down, 1);
                Steps(player, RoleDir.down, 1);
                player.Frames(90);
                Assert.Equal(GameAreaType.WO_T1, TransferManager.Instance.currGameArea);
                Assert.Equal(new[] { 165, 79 }, At());
                Assert.NotNull(Engine.Find(Stick));
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

/*
 * Plays the item and Pokemon screens through their UI in the Play scene and checks GameData after
 * each step. Play and GoToPlot seed a saved game with the starter (10160, level 5) and items given
 * as id/amount pairs, and the tests then open the bag, the details, the Pokedex, the incubator or
 * the fruit land and click through them. Labels show localization keys, so expected texts are keys
 * or Localization formats filled with keys. The fruit land tests run a TestServer for the network
 * time; HoursPass moves the stored stamps back to make hours pass. The last two tests call
 * Exchange and FruitLandData directly, without the UI.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>I1-I7: the bag from the main menu, using and holding items, details, Pokedex, fruit land, incubator.</summary>
    public class ItemTests
    {
        /// <summary>
        /// Roots of the panels these tests click; widget paths are built by appending child names.
        /// </summary>
        const string Panels = "UI Root/panels/";
        const string Menu = Panels + "Panel_Main/";
        const string Bag = Panels + "Panel_Backpack/";
        const string Select = Panels + "Backpack_SelectPanel/selectPanel/";
        const string Box = Panels + "pnl_confirmation/root/";

        /// <summary>A new hero with the starter (level 5) and these items, in the Play scene.</summary>
        static void Play(Player player, params int[] idAmounts)
        {
            // idAmounts is read in pairs, so Play(player, 3005, 5, 3090, 1) gives 5 of item 3005
            // and 1 of 3090; an odd count would index past the end.
            player.Play(d =>
            {
                d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5));
                for (int i = 0; i < idAmounts.Length; i += 2) d.UpdateItemAmount(idAmounts[i], idAmounts[i + 1]);
            });
        }

        /// <summary>The bag from the main menu, on a tab (0..7), the first item chosen.</summary>
        static void OpenBag(Player player, int tab)
        {
            player.Click(Menu + "btnShow", 30);
            player.Click(Menu + "horList2");
            player.Click(Bag + "tabs/" + tab);
            // nodesParent children are the item slots of the open tab in order; 0 is the first
            // item.
            player.Click(Bag + "nodesParent/0");
        }

        /// <summary>Use the chosen item on the first party Pokemon; the message it gives.</summary>
        static string UseOnFirst(Player player)
        {
            // Item0 is the first party slot. The box text is read before the accept click that
            // closes the box.
            player.Click(Bag + "btnUse");
            player.Click(Select + "ItemParent/Item0");
            player.Click(Select + "btnConfirm");
            string text = Player.Label(Box + "labBody");
            player.Click(Box + "btnAccept");
            return text;
        }

        /// <summary>
        /// Reads DataManager.I.currData on every access, so the data that is current after each
        /// step is the data checked.
        /// </summary>
        static GameData Data { get { return DataManager.I.currData; } }

        /// <summary>
        /// Tab 1 shows 3005 with its count, a sale price of 100 and its description, tab 3 holds
        /// 3090, and the empty tab 2 shows k8354 and a mall button. Selling one pays 100 and leaves
        /// 4; Max then sells the other 4.
        /// </summary>
        [Fact]
        public void I1_TheBagListsEachTabWithItsDetailsAndSellingPaysGoldAndLowersTheCount()
        {
            using (var player = new Player())
            {
                Play(player, 3005, 5, 3090, 1);
                OpenBag(player, 1);
                Assert.Equal("item_3005", Player.Label(Bag + "itemName"));
                Assert.Equal("5", Player.Label(Bag + "itemNumber"));
                Assert.Equal("100", Player.Label(Bag + "priceL"));
                Assert.Equal("item_3005_desc", Player.Label(Bag + "desScroll/Table/des"));

                player.Click(Bag + "tabs/3");
                player.Click(Bag + "nodesParent/0");
                Assert.Equal("item_3090", Player.Label(Bag + "itemName"));
                player.Click(Bag + "tabs/2");
                Assert.Equal("k8354", Player.Label(Bag + "desScroll/Table/des"));
                Assert.NotNull(Engine.Find(Bag + "btnMall"));

                player.Click(Bag + "tabs/1");
                player.Click(Bag + "nodesParent/0");
                int gold = Data.GetGold();
                player.Click(Bag + "btnSell");
                Assert.Equal("100", Player.Label(Bag + "sellPanel/gainL"));
                player.Click(Bag + "sellPanel/btn_SellConfirm");
                Assert.Equal(gold + 100, Data.GetGold());
                Assert.Equal("4", Player.Label(Bag + "itemNumber"));
                player.Click(Bag + "btnSell");
                player.Click(Bag + "sellPanel/btnMax");
                // 4 left × 100 each = 400, so gold ends 500 above its start and the item is gone.
                Assert.Equal("400", Player.Label(Bag + "sellPanel/gainL"));
                player.Click(Bag + "sellPanel/btn_SellConfirm");
                Assert.Equal(gold + 500, Data.GetGold());
                Assert.Equal(0, Data.GetItemAmount(3005));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The medicine heals exactly the 10 HP lost, which fills the Pokemon, and uses one item;
        /// on a full Pokemon it gives k8239 and no item is used.
        /// </summary>
        [Fact]
        public void I2_AnHPMedicineHealsAHurtPokemonOnceAndIsRefusedOnAFullOne()
        {
            using (var player = new Player())
            {
                Play(player, 3005, 2);
                PokemonData pkm = Data.pokemons[0];
                pkm.ChangeHP(-10);
                OpenBag(player, 1);
                Assert.Equal("Used item_3005 on pkm_10160: pkm_10160 recovered 10 HP.", UseOnFirst(player));
                Assert.True(pkm.IsFullHealth());
                Assert.Equal(1, Data.GetItemAmount(3005));

                player.Click(Bag + "nodesParent/0");
                Assert.Equal(string.Format(Localization.Get("k8239"), "pkm_10160"), UseOnFirst(player));
                Assert.Equal(1, Data.GetItemAmount(3005));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The starter's struggling values are set near or at 255. Fruit 3050 raises health from
        /// 250 to the cap of 255 (a 5 in the message) and is used. Used again at the cap it gives
        /// k5142 and is kept, as is 3051 when attack is already 255 (k5131).
        /// </summary>
        [Fact]
        public void I2_AStatFruitRaisesTheEffortValueAndIsUsedUpUpToTheCaps()
        {
            using (var player = new Player())
            {
                Play(player, 3050, 3, 3051, 1);
                PokemonAbility ev = Data.pokemons[0].struggling;
                ev.health = 250;
                OpenBag(player, 1);
                Assert.Equal(string.Format(Localization.Get("k5143"), "pkm_10160", 5), UseOnFirst(player));
                Assert.Equal(255, ev.health);
                Assert.Equal(2, Data.GetItemAmount(3050));

                player.Click(Bag + "nodesParent/0");
                Assert.Equal(string.Format(Localization.Get("k5142"), "pkm_10160"), UseOnFirst(player));
                Assert.Equal(2, Data.GetItemAmount(3050));

                ev.attack = 255;
                // Node 1 is 3051 because two of 3050 are still in slot 0.
                player.Click(Bag + "nodesParent/1");
                Assert.Equal(string.Format(Localization.Get("k5131"), "pkm_10160"), UseOnFirst(player));
                Assert.Equal(1, Data.GetItemAmount(3051));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// 3053 pays 1000 gold (k5140), 3054 10 diamonds, 3055 1000 pool exp (k4009), and one 3056
        /// another 10 diamonds plus 3 of item 3005. Each use leaves the tab's next item in slot 0.
        /// </summary>
        [Fact]
        public void I2_GoldAndDiamondFruitsPayAndGiftAndExpPackagesGiveTheirContents()
        {
            using (var player = new Player())
            {
                Play(player, 3053, 1, 3054, 1, 3055, 1, 3056, 2);
                int gold = Data.GetGold(), diamond = Data.GetDiamond(), exp = Data.exp2;
                OpenBag(player, 1);
                player.Click(Bag + "btnUse");
                Assert.Equal(string.Format(Localization.Get("k5140"), "item_3053", 1000), Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");
                Assert.Equal(gold + 1000, Data.GetGold());
                Assert.Equal(0, Data.GetItemAmount(3053));

                // 3053 is used up, so slot 0 now holds 3054; the same happens before each later
                // use.
                player.Click(Bag + "nodesParent/0");
                player.Click(Bag + "btnUse");
                player.Click(Box + "btnAccept");
                Assert.Equal(diamond + 10, Data.GetDiamond());

                player.Click(Bag + "nodesParent/0");
                player.Click(Bag + "btnUse");
                Assert.Equal(string.Format(Localization.Get("k4009"), "item_3055"), Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");
                Assert.Equal(exp + 1000, (int)Data.exp2);
                Assert.Equal(0, Data.GetItemAmount(3055));

                player.Click(Bag + "nodesParent/0");
                player.Click(Bag + "btnUse");
                player.Click(Box + "btnAccept");
                // 10 from 3054 and 10 from one 3056 make the 20; one of the two 3056 is left.
                Assert.Equal(diamond + 20, Data.GetDiamond());
                Assert.Equal(3, Data.GetItemAmount(3005));
                Assert.Equal(1, Data.GetItemAmount(3056));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// Holding the stone 3092 from the bag makes an EffectStone the held item and adds 15 to
        /// health. Unloading it in the details restores health and returns the stone, and with
        /// nothing held the same button lists held items, from which 3090 becomes a GoldMachine.
        /// </summary>
        [Fact]
        public void I3_AStoneIsHeldFromTheBagAndSwappedForAMachineInTheDetails()
        {
            using (var player = new Player())
            {
                Play(player, 3090, 1, 3092, 1);
                PokemonData pkm = Data.pokemons[0];
                int hp = pkm.GetAbility().health;
                OpenBag(player, 3);
                // Node 1 on tab 3 is 3092; node 0 is 3090.
                player.Click(Bag + "nodesParent/1");
                Assert.Equal(string.Format(Localization.Get("k8234"), "item_3092", "pkm_10160", "item_3092"), UseOnFirst(player));
                Assert.IsType<EffectStone>(pkm.GetEquipItem());
                Assert.Equal(hp + 15, pkm.GetAbility().health);
                Assert.Equal(0, Data.GetItemAmount(3092));
                player.Click(Bag + "btnReturn");

                player.Click(Menu + "horList1");
                player.Click(Panels + "pnl_elves/slots0");
                const string Details = Panels + "Panel_Details/";
                Assert.Equal("item_3092_desc", Player.Label(Details + "nowequipdes"));
                player.Click(Details + "equipbtn0");
                player.Click(Details + "nowequippanel/nowequip_unload");
                Assert.Null(pkm.GetEquipItem());
                Assert.Equal(hp, pkm.GetAbility().health);
                Assert.Equal(1, Data.GetItemAmount(3092));

                // with nothing held the button lists the held items in the bag
                player.Click(Details + "equipbtn0");
                // Only 3090 is offered here, since 3092 is back in the bag but the clone path
                // names a single entry.
                player.Click(Details + "equiplist/equip_table/equip_prefab(Clone)/equip");
                Assert.IsType<GoldMachine>(pkm.GetEquipItem());
                Assert.Equal(0, Data.GetItemAmount(3090));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The pool exp is set to exactly what the first Pokemon lacks for its next level, so Max
        /// and Apply take it from 5 to 6 and empty the pool. Storing the second Pokemon leaves a
        /// party of one, and the storage screen swaps them back.
        /// </summary>
        [Fact]
        public void I4_TheDetailsGivePoolExpAndStoreAPokemonThatTheStorageSwapsBackIn()
        {
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5));
                    d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10004).RandomPokemon(5));
                });
                PokemonData first = Data.pokemons[0], second = Data.pokemons[1];
                // GetExpNeed minus GetExp is what remains to the next level.
                Data.exp2 = first.GetExpNeed() - first.GetExp();
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList1");
                player.Click(Panels + "pnl_elves/slots0");
                const string Details = Panels + "Panel_Details/";
                Assert.Equal("pkm_10160", Player.Label(Details + "elvesName"));
                Assert.Equal("5", Player.Label(Details + "levelVal"));
                player.Click(Details + "levelAdd");
                Assert.Equal(Data.exp2.ToString(), Player.Label(Details + "expAllotPanel/haveExp"));
                player.Click(Details + "expAllotPanel/maxBtn");
                player.Click(Details + "expAllotPanel/applyBtn");
                Assert.Equal(6, (int)first.lv);
                Assert.Equal(0, (int)Data.exp2);
                Assert.Equal("6", Player.Label(Details + "levelVal"));
                // Reaching level 6 opens the level-up panel, which must be confirmed before the
                // details take clicks again.
                player.Click(Panels + "Panel_LevelUp/btnConfirm");

                player.Click(Details + "rightBtn");
                Assert.Equal("pkm_10004", Player.Label(Details + "elvesName"));
                player.Click(Details + "putToStoreBtn");
                player.Click(Box + "btnAccept");
                Assert.Equal(new[] { second }, Data.store.ToArray());
                Assert.Equal(new[] { first }, Data.pokemons.ToArray());
                Assert.NotNull(Engine.Find(Panels + "pnl_elves"));

                // the storage, from the town clerk's menu: a stored Pokemon, then the party place it swaps with
                player.Click(Panels + "pnl_elves/closeBtn");
                player.Click(Menu + "btnShow", 30);
                // Walks the hero to (144,58) in WO_T1 facing right; the A press and function 3
                // then open the storage.
                Story.Go(player, MapAreaType.TM_Wood, GameAreaType.WO_T1, 144, 58, RoleDir.right);
                player.Click(Panels + "Panel_Control/btnA", 60);
                Story.ClickFunction(player, 3);
                const string Store = Panels + "pnl_store/";
                Assert.Equal("pkm_10004", Player.Label(Store + "store/icons/0/labName"));
                player.Click(Store + "store/icons/0");
                // Choosing stored slot 0 and then party slot 0 and accepting swaps them: the
                // second Pokemon returns to the party and the first goes to storage.
                player.Click(Store + "bag/pkm0");
                player.Click(Store + "bag/btnAccept");
                Assert.Equal(new[] { first }, Data.store.ToArray());
                Assert.Equal(new[] { second }, Data.pokemons.ToArray());
                Assert.Equal("pkm_10160", Player.Label(Store + "store/icons/0/labName"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The stat rows are found by Abilities' enum names and compared with GetAbilityParam(i) in
        /// enum order, so the scene's row names and that index order have to match the enum. Two
        /// set values (speed effort 6, attack individual 31) show that the right source feeds each
        /// column.
        /// </summary>
        [Fact]
        public void I4_TheAbilityButtonShowsTheSixStatsWithTheirEffortAndIndividualValues()
        {
            using (var player = new Player())
            {
                PokemonData pd = null;
                player.Play(d =>
                {
                    pd = PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5);
                    pd.struggling.speed = 6;
                    pd.individual.attack = 31;
                    d.CapturePokemon(pd);
                });
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList1");
                player.Click(Panels + "pnl_elves/slots0");
                player.Click(Panels + "Panel_Details/abilityBtn", 10);
                const string Ability = Panels + "pnl_ability/root/";
                Assert.Equal("pkm_10160", Player.Label(Ability + "labName"));
                string[] stats = Enum.GetNames(typeof(Abilities));
                Assert.Equal(6, stats.Length);
                for (int i = 0; i < stats.Length; i++)
                {
                    Assert.Equal(pd.GetAbility().GetAbilityParam(i).ToString(), Player.Label(Ability + "stats/" + stats[i] + "/value"));
                    Assert.Equal(pd.struggling.GetAbilityParam(i).ToString(), Player.Label(Ability + "stats/" + stats[i] + "/effort"));
                    Assert.Equal(pd.individual.GetAbilityParam(i).ToString(), Player.Label(Ability + "stats/" + stats[i] + "/individual"));
                }
                Assert.Equal("6", Player.Label(Ability + "stats/Speed/effort"));
                Assert.Equal("31", Player.Label(Ability + "stats/Attack/individual"));
                player.Click(Ability + "closeBtn");
                Assert.Null(Engine.Find(Panels + "pnl_ability"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The starter counts as caught and 10161 is only met, giving 1 caught and 2 found. On
        /// bookmark 2 the caught icon's red channel is 1 and the met-only one's is 0, and opening
        /// 10161 shows its number, height and weight.
        /// </summary>
        [Fact]
        public void I5_ThePokedexCountsAndTintsWhatWasSeenAndCaughtAndOpensAnEntry()
        {
            using (var player = new Player())
            {
                Play(player);
                Data.MeetPokemon(10161);
                int all = PokemonMgr.Instance.GetPokemonSize();
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList1");
                player.Click(Panels + "pnl_elves/handbookBtn");
                const string Book = Panels + "Panel_Handbook/";
                Assert.Equal("1/" + all, Player.Label(Book + "haveCount"));
                Assert.Equal("2/" + all, Player.Label(Book + "findCount"));
                player.Click(Book + "bookmark01/2");
                Assert.Equal("k8015", Player.Label(Book + "title"));
                Assert.Equal("pkm_10160", Player.Label(Book + "nsLeft/0/elvesIcon/elvesName"));
                Assert.Equal(1f, Engine.Find(Book + "nsLeft/0/elvesIcon").GetComponent<UISprite>().color.r);
                Assert.Equal("pkm_10161", Player.Label(Book + "nsLeft/1/elvesIcon/elvesName"));
                Assert.Equal(0f, Engine.Find(Book + "nsLeft/1/elvesIcon").GetComponent<UISprite>().color.r);
                // the places past this tab's species show no name (the first tab's were full)
                Assert.Empty(Engine.Find(Book + "nsRight/11").GetComponentsInChildren<UILabel>());

                player.Click(Book + "nsLeft/1");
                Assert.Equal("pkm_10161", Player.Label(Panels + "Panel_HBMsg/labName"));
                Assert.Equal(new[] { "161", "1.1 m", "25.0 kg" }, new[] { "labId", "labHeight", "labWeight" }.Select(l => Player.Label(Panels + "Panel_HBMsg/" + l)));
                player.Click(Panels + "Panel_HBMsg/btnBack");
                Assert.Equal("k8015", Player.Label(Book + "title"));
                player.Click(Book + "btnClose");
                Assert.NotNull(Engine.Find(Panels + "pnl_elves"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// The egg 3154 (node 1 on tab 6) closes the bag and opens the incubator; 30 × 6 frames
        /// after the button it has hatched 10070 at level 1, using one egg and the only incubator
        /// 3146. A second try without an incubator gives k1800 and keeps the egg and the party
        /// size.
        /// </summary>
        [Fact]
        public void I7_AnEggHatchesInTheIncubatorWhichItUsesUpAndNeeds()
        {
            using (var player = new Player())
            {
                Play(player, 3154, 2, 3146, 1);
                OpenBag(player, 6);
                player.Click(Bag + "nodesParent/1");
                Assert.Equal("item_3154", Player.Label(Bag + "itemName"));
                player.Click(Bag + "btnUse");
                const string Incubator = Panels + "Panel_PokemonIncubator/";
                Assert.Null(Engine.Find(Panels + "Panel_Backpack"));
                player.Click(Incubator + "panel1/fuhuaBtn", 30 * 6);
                Assert.Equal(string.Format(Localization.Get("k1813"), "pkm_10070"), Player.Label(Incubator + "panel2/lab_fuhuaEnd"));
                PokemonData hatched = Data.pokemons[1];
                Assert.Equal(10070, hatched.hashId);
                Assert.Equal(1, (int)hatched.lv);
                Assert.Equal(1, Data.GetItemAmount(3154));
                Assert.Equal(0, Data.GetItemAmount(3146));
                player.Click(Incubator + "panel2/continueBtn");
                Assert.Null(Engine.Find(Panels + "Panel_PokemonIncubator"));

                // without an incubator the second egg stays
                player.Click(Menu + "horList2");
                player.Click(Bag + "tabs/6");
                player.Click(Bag + "btnUse");
                player.Click(Incubator + "panel1/fuhuaBtn");
                Assert.Equal("k1800", Player.Label(Box + "labBody"));
                Assert.Equal(1, Data.GetItemAmount(3154));
                Assert.Equal(2, Data.pokemons.Count);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Frames until the condition holds (a network-time request is answered).</summary>
        static void Until(Player player, Func<bool> done)
        {
            // Frames only, at most 300, with no real-time sleep between them; two more frames once
            // done.
            for (int i = 0; i < 300 && !done(); i++) player.Frames(1);
            Assert.True(done(), "timed out");
            player.Frames(2);
        }

        /// <summary>A saved game with the starter and these items, the hero in the town beside the fruit land's gate (111,60):
        /// one step left through it he stands in the fruit land (area 317) facing plot 1 (20,30), where the A button finds it.</summary>
        static void GoToPlot(Player player, params int[] idAmounts)
        {
            // Placing the hero at (112,60) facing left with bLoadSave set makes the Play scene
            // start at that spot instead of the default.
            player.Play(d =>
            {
                d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5));
                for (int i = 0; i < idAmounts.Length; i += 2) d.UpdateItemAmount(idAmounts[i], idAmounts[i + 1]);
                d.areaType = GameAreaType.WO_T1; d.x = 112; d.y = 60; d.direction = RoleDir.left;
                HandleLoadScene.bLoadSave = true;
            });
            const string Stick = Panels + "Panel_Control/btnMove";
            // The loop stops as soon as tX leaves 112, so the hero starts one step and no more.
            player.Press(Stick, 540, 360, 0, false);
            for (int i = 0; i < 60 && PlayerControl.Instance.tX == 112; i++) player.Frames(1);
            // Both the touch and the UI press are ended, so the stick no longer drives the hero;
            // 60 frames then let the step and the area change finish.
            Input.ReleaseTouches();
            UICamera.Notify(Engine.Find(Stick), "OnPress", false);
            player.Frames(60);
            Assert.Equal(317, (int)TransferManager.Instance.currGameArea);
            // One step left from 112 crosses into area 317 at tile (20,29), facing up.
            Assert.Equal(new[] { 20, 29 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
            Assert.Equal(RoleDir.up, PlayerControl.Instance.roleDir);
        }

        /// <summary>The A button on the map (Panel_Control), facing the plot: tile event 82.</summary>
        static void PressA(Player player) { player.Click(Panels + "Panel_Control/btnA", 2); }

        /// <summary>The last update of the fruit land (and the auto-picking end it set) as if it was that many hours ago.</summary>
        static void HoursPass(int hours)
        {
            // Each stamp is read through GetWorldDate, moved back by the hours and written back,
            // so both go back together and keep their distance; each must already hold a stamp
            // that GetWorldDate can read.
            Data.fruitLand_cd = DateTimeHelper.GetTimeStamp(DateTimeHelper.GetWorldDate(Data.fruitLand_cd).AddHours(-hours));
            Data.fruitLand_auto = DateTimeHelper.GetTimeStamp(DateTimeHelper.GetWorldDate(Data.fruitLand_auto).AddHours(-hours));
        }

        /// <summary>
        /// With 1500 gold, unlocking plot 1 costs 1000 (k237). Then a 3 h seed 3132 and the
        /// fertilizer 3140 are each used from Panel_UseItems's first button. After one hour the
        /// plot is still growing; three hours on, pressing A harvests 2 of 3850 and empties the
        /// plot.
        /// </summary>
        [Fact]
        public void I6_APlotIsUnlockedPlantedFertilizedAndHarvestedAsTimePasses()
        {
            using (var time = new TestServer())
            using (var player = new Player())
            {
                GoToPlot(player, 3132, 1, 3140, 1);
                Data.ChangeGold(1500);
                FruitLandData land = Data.GetFruitLandData(1);
                Assert.False(land.unlocked);
                PressA(player);
                Assert.Equal(Localization.Format("k237", 1000), Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");
                // The unlock is done once fruitLand_cd holds a stamp, which comes from the
                // TestServer's network time.
                Until(player, () => Data.fruitLand_cd != null && Data.fruitLand_cd.Length > 0);
                Assert.True(land.unlocked);
                Assert.Equal(500, Data.GetGold());

                PressA(player);
                Until(player, () => Engine.Find(Panels + "Panel_UseItems") != null);
                player.Click(Panels + "Panel_UseItems/btnItems0");
                Until(player, () => land.state == FruitLandData.State.Planting);
                Assert.Equal(0, Data.GetItemAmount(3132));

                PressA(player);
                Until(player, () => Engine.Find(Panels + "Panel_UseItems") != null);
                player.Click(Panels + "Panel_UseItems/btnItems0");
                Until(player, () => land.usedFertilizer);
                Assert.Equal(0, Data.GetItemAmount(3140));

                // a 3 h seed, a quarter sooner with the ripener: not ready after an hour, ripe three hours on
                HoursPass(1);
                PressA(player);
                Until(player, () => Engine.Find(Panels + "Panel_UseItems") != null);
                Assert.Equal(FruitLandData.State.Planting, land.state);
                // Closes the item panel that the press opened, so the next PressA acts on the plot
                // from the map again.
                GameUIControl.Instance.DeletePanel(GameUIType.Panel_UseItems);
                HoursPass(2);
                PressA(player);
                Until(player, () => land.state == FruitLandData.State.Nothing);
                Assert.Equal(2, Data.GetItemAmount(3850));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// Plants a seed, walks back through the gate, buys auto picking from the gardener for all
        /// 5000 gold, and after three hours picks up the ripe fruit (2 of 3850 becoming 4). His
        /// exchange then turns the 4 fruits into 2 of item 3601.
        /// </summary>
        [Fact]
        public void I6_AutoPickingGathersRipeFruitThatTheExchangeTradesForCoins()
        {
            using (var time = new TestServer())
            using (var player = new Player())
            {
                GoToPlot(player, 3132, 1, 3850, 2);
                Data.ChangeGold(5000);
                FruitLandData land = Data.GetFruitLandData(1);
                land.unlocked = true;
                PressA(player);
                Until(player, () => Engine.Find(Panels + "Panel_UseItems") != null);
                player.Click(Panels + "Panel_UseItems/btnItems0");
                Until(player, () => land.state == FruitLandData.State.Planting);

                // back through the gate to the town's gardener: his menu's auto pick-up
                Story.Steps(player, RoleDir.down, 2);
                Until(player, () => TransferManager.Instance.currGameArea == GameAreaType.WO_T1 && !HandleLoadScene.bLoading);
                Story.TalkTo(player, "npc_wo_gardener");
                Story.ClickFunction(player, 1);
                const string Auto = Panels + "pnl_auto_pickup/";
                Assert.Equal("k_autopick_1", Player.Label(Auto + "sv/tab/prefab(Clone)/labTitle"));
                player.Click(Auto + "sv/tab/prefab(Clone)/btnBuy");
                Until(player, () => Engine.Find(Box + "labBody") != null);
                Assert.Equal("k4062", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");
                Assert.Equal(0, Data.GetGold());
                // The bought auto picking ends more than 23 hours after now.
                Assert.True(DateTimeHelper.GetWorldDate(Data.fruitLand_auto) > DateTime.Now.AddHours(23));

                HoursPass(3);
                player.Click(Auto + "btnPickUp");
                Until(player, () => Engine.Find(Box + "labBody") != null);
                Assert.Equal("k234", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");
                Assert.Equal(FruitLandData.State.Nothing, land.state);
                Assert.Equal(4, Data.GetItemAmount(3850));
                player.Click(Auto + "btnBack");

                // his fruit exchange: two fruits for a coin, until the fruits run out
                player.Click(Panels + "Panel_Control/btnA", 60);
                Story.ClickFunction(player, 0);
                const string Exchange = Panels + "pnl_fruit_exchange/";
                Assert.Equal("[b]0[/b]", Player.Label(Exchange + "labFruitNum"));
                player.Click(Exchange + "sv/tab/prefab(Clone)/btnBuy");
                // Three accepts for 4 fruits at 2 each: two exchanges and one more box; the label
                // goes from 0 to 2 as 3601 reaches 2 and 3850 reaches 0.
                for (int i = 0; i < 3; i++) player.Click(Exchange + "tips/root/btnAccept");
                Assert.Equal("[b]2[/b]", Player.Label(Exchange + "labFruitNum"));
                Assert.Equal(0, Data.GetItemAmount(3850));
                Assert.Equal(2, Data.GetItemAmount(3601));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>
        /// An Exchange whose input is one 10160 and output one 10085: with the starter in the bag
        /// it has enough input, PayAndGet swaps one for the other, and then the input is no longer
        /// there.
        /// </summary>
        [Fact]
        public void AnExchangeThatNamesPokemonTakesThemFromTheBagAndGivesItsOwn()
        {
            using (var player = new Player())
            {
                Play(player);
                Exchange ech = new Exchange();
                ech.input.pkmIds.Add(10160);
                ech.input.pkmAmounts.Add(1);
                ech.output.pkmIds.Add(10085);
                ech.output.pkmAmounts.Add(1);
                Assert.True(ech.HasEnoughInput());
                ech.PayAndGet();
                Assert.Equal(0, Data.GetPkmAmountInBag(10160));
                Assert.Equal(1, Data.GetPkmAmountInBag(10085));
                Assert.False(ech.HasEnoughInput());
            }
        }

        /// <summary>
        /// Calls FruitLandData directly with elapsed seconds instead of the clock.
        /// </summary>
        [Fact]
        public void FruitGrowsOneStepAnHourKeepingTheSecondsLeftOver()
        {
            using (var player = new Player())
            {
                Play(player, 3132, 1);
                FruitLandData land = Data.GetFruitLandData(1);
                // A locked plot refuses to plant.
                Assert.False(land.TryPlant(3132));
                land.unlocked = true;
                Assert.True(land.TryPlant(3132)); // 3 h: the first hour is counted at once
                Assert.Equal(new[] { 2, 0, 0 }, land.plantRemain);
                // 3600 s is one hour, one step off plantRemain.
                land.OnUpdate(false, 3600);
                Assert.Equal(new[] { 1, 0, 0 }, land.plantRemain);
                // 5400 s = one full hour + 1800 s; the hour ends the growth so the state turns
                // Rotten, and the leftover 1800 s is kept as updateRemain.
                land.OnUpdate(false, 5400);
                Assert.Equal(FruitLandData.State.Rotten, land.state);
                Assert.Equal("1800", land.updateRemain);
                land.OnUpdate(false, 1800); // the rot clock: two hours before a fruit is lost
                // The kept 1800 s and these 1800 s make one hour, which counts one hour off the
                // rot clock.
                Assert.Equal(new[] { 1, 0, 0 }, land.rottenRemain);
            }
        }
    }
}

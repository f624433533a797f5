/*
 * Drives the Pokemon care features through the same clicks the host sends, then checks the save. A
 * test seeds the save in the callback that Player.Play or InTown runs before Play loads. It then
 * moves through panels by hierarchy paths and Player.Click, letting frames pass. It asserts on
 * label text, bag counts, gold, the party list and Debug.exceptions. Each test owns its own Player
 * in a using block, so Dispose resets the engine and the static battle list and deletes that
 * test's temporary folders. The Menu, Bag, Select and Box path prefixes are declared further down;
 * as consts, they are usable anywhere in the class.
 */
using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>I8-I14: feeding, blending, super evolution, fusion, auto pools, rental, skill books; played as the menu opens them.</summary>
    public class PokemonCareTests
    {
        /// <summary>
        /// Root of every UI panel path; the other prefixes are built on it.
        /// </summary>
        const string Panels = "UI Root/panels/";
        const string SE = Panels + "Panel_SuperEvolution/";

        /// <summary>
        /// Generates a Pokemon of that species and level and appends it to the save's list, so it
        /// sits after the starter. The draw can still repeat from run to run, because Player seeds
        /// UnityEngine.Random with 1.
        /// </summary>
        static PokemonData Pkm(GameData d, int id, int lv)
        {
            // RandomPokemon randomises the generated data; the asserts below depend only on
            // species, level and what the UI does.
            PokemonData pd = PokemonMgr.Instance.GetPokemonDataInDB(id).RandomPokemon(lv);
            // Must run inside the Play callback, before the save's missions and the Play scene are
            // set up from currData.
            d.pokemons.Add(pd);
            return pd;
        }

        /// <summary>
        /// Reads the bag amount of one item id from the current save; the tests compare it before
        /// and after a UI action.
        /// </summary>
        static int Count(int item) { return DataManager.I.currData.GetItemAmount(item, false); }

        /// <summary>A saved game (a level 20 starter and that data), the hero out of the start house's door in the town (140,57).</summary>
        static void InTown(Player player, Action<GameData> data)
        {
            // Places the hero at tile (140,57) facing down; WalkToTile's steps are counted from
            // this spot.
            Story.PlayAt(player, MapAreaType.TM_Wood, GameAreaType.WO_T1, 140, 57, RoleDir.down, data);
        }

        /// <summary>Three steps down, one to that side, and the A button: the tile faced there (209 right, 208 left).</summary>
        static void WalkToTile(Player player, RoleDir side)
        {
            // The walk must end next to the tile, because the A button acts on the tile the hero
            // faces.
            Story.Steps(player, RoleDir.down, 3);
            Story.Steps(player, side, 1);
            // Ten frames give the opened panel time to build before the caller reads its labels.
            player.Click(Panels + "Panel_Control/btnA", 10);
        }

        [Fact]
        public void ACloneKeepsTheHeldItemAndTheFeedLevel()
        {
            // Sets only the fields under test; the clone must carry the held item and the feeding
            // level and experience.
            var p = new PokemonData { hashId = 10160, itemId = 3092, fLv = 3, fExp = 40 };
            PokemonData c = p.Clone();
            Assert.Equal(3092, c.itemId);
            Assert.Equal(3, (int)c.fLv);
            Assert.Equal(40, (int)c.fExp);
        }

        [Fact]
        public void I8_FeedingALegendaryPaysAFruitAndGoldAndMovesItsFeedingExp()
        {
            using (var player = new Player())
            {
                PokemonData legend = null;
                player.Play(d =>
                {
                    // Captured so that later asserts can refer to this exact instance.
                    legend = Pkm(d, 10070, 60);
                    d.UpdateItemAmount(3850, 1);
                    d.UpdateItemAmount(3851, 1);
                    // ChangeGold adds a difference, so passing 150 minus the current gold leaves
                    // exactly 150, whatever the default data started with.
                    d.ChangeGold(150 - d.GetGold());
                });
                // Thirty frames let the main menu unfold before its list buttons are clicked.
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList1");
                // slots0 is the first party slot in the elves panel, and Panel_Details opens from
                // it.
                player.Click(Panels + "pnl_elves/slots0");
                const string Feed = Panels + "Panel_Details/feed/";
                player.Click(Panels + "Panel_Details/feedBtn");
                // Before any feeding: level 1, experience 0 of 100, and an empty tip because this
                // species can be fed.
                Assert.Equal("1", Player.Label(Feed + "labLevel"));
                Assert.Equal("0/100", Player.Label(Feed + "labExp"));
                Assert.Equal("", Player.Label(Feed + "labTips"));

                // the liked fruit: up a feeding level; the fruit and its price are gone
                player.Click(Feed + "fruits/fruit(Clone)/feedBtn");
                // The tip is a cloned prefab, so its path ends in "(Clone)".
                Assert.Equal("pkm_10070 ate the item_3850 and reached a new feeding level!", Player.Label(Feed + "tip(Clone)/lab_tips"));
                Assert.Equal("2", Player.Label(Feed + "labLevel"));
                // From 0/100 to level 2 with 50/200: one fruit carried the experience past the
                // first threshold, and the remainder rolled over.
                Assert.Equal("50/200", Player.Label(Feed + "labExp"));
                Assert.Equal(0, Count(3850));
                // Gold went from 150 to 50, so this fruit cost 100.
                Assert.Equal(50, DataManager.I.currData.GetGold());
                // the other fruit: too little gold, refused
                player.Click(Feed + "fruits/fruit(Clone)/feedBtn", 40);
                Assert.Equal(1, Count(3851));
                Assert.Equal("50/200", Player.Label(Feed + "labExp"));
                // Every test ends by checking that no exception was logged during the clicks.
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void I8_ASpeciesThatCannotSuperEvolveShowsWhyAndHasNoFeedButton()
        {
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    // A species whose details show a tip text in place of fruits; the tip's text
                    // is asserted as it stands.
                    Pkm(d, 10016, 20);
                    d.UpdateItemAmount(3850, 1);
                });
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList1");
                player.Click(Panels + "pnl_elves/slots0");
                player.Click(Panels + "Panel_Details/feedBtn");
                Assert.Equal("k226", Player.Label(Panels + "Panel_Details/feed/labTips"));
                // No fruit row was cloned, so no feed button exists under fruits.
                Assert.Null(Engine.Find(Panels + "Panel_Details/feed/fruits/fruit(Clone)/feedBtn"));
            }
        }

        [Fact]
        public void I9_BlendingTakesTheMaterialsForItsResultAndALockedRecipeIsBoughtFirst()
        {
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    // Sets the save flag that the blending button checks, so the bag's blend entry
                    // can be used.
                    d.isCanClickTiaoheBtn = true;
                    d.UpdateItemAmount(3850, 2);
                    d.UpdateItemAmount(3851, 1);
                    d.UpdateItemAmount(3121, 1);
                    d.UpdateItemAmount(3122, 1);
                    d.ChangeGold(1500 - d.GetGold());
                });
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList6");
                // Tab 1 of the bag lists the blendable item used first; tab 6, used later, lists
                // recipes.
                player.Click(Bag + "tabs/1");
                player.Click(Bag + "nodesParent/0");
                player.Click(Bag + "btnblend", 10);
                const string Blend = SE + "Compose/";
                // All materials are present, so the compose view shows a 100% rate before
                // blending.
                Assert.Equal("Success rate 100%", Player.Label(Blend + "lb"));
                player.Click(Blend + "composeBtn");
                // One result (3005) for two of 3850 and one of 3851; both counts drop to zero.
                Assert.Equal(1, Count(3005));
                Assert.Equal(0, Count(3850));
                Assert.Equal(0, Count(3851));
                // Second press with the materials used up: the result count stays at 1.
                player.Click(Blend + "composeBtn");          // nothing left to blend: refused
                Assert.Equal(1, Count(3005));
                player.Click(Blend + "closeBtn", 10);

                // a recipe bought with gold; two of its three materials are not enough
                player.Click(Bag + "tabs/6");
                player.Click(Bag + "nodesParent/0");
                player.Click(Bag + "btnRec");
                // Confirms the purchase in the shared confirmation box.
                player.Click(Box + "btnAccept");
                // Gold went from 1500 to 500, so the recipe cost 1000; after that, 3120 is among
                // the known item ids.
                Assert.Equal(500, DataManager.I.currData.GetGold());
                Assert.Contains(3120, DataManager.I.currData.ItemhashId);
                player.Click(Bag + "btnblend", 10);
                // Only 3121 and 3122 are held, so this compose is refused and no 3120 is made.
                player.Click(Blend + "composeBtn");
                Assert.Equal(0, Count(3120));
                Assert.Equal(1, Count(3121));
                Assert.Equal(1, Count(3122));
                player.Click(Blend + "closeBtn", 10);
                player.Click(Bag + "btnReturn");
                // the first time, a tutorial shows the way back: the menu, then its blending button
                const string Tutorial = Panels + "Panel_tutorial_Tiaohe/root/";
                Assert.Equal("k1814", Player.Label(Tutorial + "sp_tipsBG/labTips"));
                player.Click(Tutorial + "ClickPanel", 30);
                Assert.Equal("k1815", Player.Label(Tutorial + "sp_tipsBG/labTips"));
                player.Click(Tutorial + "ClickPanel", 10);
                // The tutorial's second click leads back into the bag, where BG2 is present.
                Assert.NotNull(Engine.Find(Bag + "root/BG2"));
                player.Click(Bag + "btnReturn");
                Assert.Null(Engine.Find(Panels + "Panel_tutorial_Tiaohe"));
                // Leaving the second time closes the tutorial and clears the bag's static recipe
                // flag.
                Assert.False(Panel_Backpack.OpenBPrec);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void I10_ComposeTheItemThenSuperEvolveTakesItsItemsAndGivesTheNewForm()
        {
            using (var player = new Player())
            {
                PokemonData legend = null;
                InTown(player, d =>
                {
                    legend = Pkm(d, 10070, 60);
                    // A large feed-experience grant so the Pokemon reaches the maximum feed level
                    // that super evolution requires.
                    legend.CalFeedExp(100000);
                    d.UpdateItemAmount(3120, 1);
                    d.UpdateItemAmount(3121, 2);
                    d.UpdateItemAmount(3122, 1);
                    d.UpdateItemAmount(3123, 1);
                });
                // Checked before the walk so that a failure here points at the seeding and not at
                // the panel.
                Assert.True(legend.IsMaxFeedLevel());
                // the A button facing the town's tile 209 (142,54) opens it when a candidate exists
                WalkToTile(player, RoleDir.right);
                // The count label confirms the panel found exactly the one candidate seeded above.
                Assert.Equal("Super-evolvable Pokemon: 1", Player.Label(SE + "root/PMCount"));

                // one evolution item of the two it takes: refused, nothing taken
                player.Click(SE + "root/EvoBtn", 90);
                Assert.Contains(legend, DataManager.I.currData.pokemons);
                Assert.Equal(1, Count(3120));

                // the item's compose view: three materials make one more
                player.Click(SE + "root/seiList/0/item");
                // The compose side's first material shows held/needed; 2/2 matches the two 3121
                // seeded.
                Assert.Equal("2/2", Player.Label(SE + "Compose/Side/0/itemNum"));
                player.Click(SE + "Compose/composeBtn");
                // Composing turns the materials into a second 3120: 3121 goes 2 to 0 and 3123 goes
                // 1 to 0.
                Assert.Equal(2, Count(3120));
                Assert.Equal(0, Count(3121));
                Assert.Equal(0, Count(3123));
                player.Click(SE + "Compose/composeBtn");   // without materials: nothing
                Assert.Equal(2, Count(3120));
                player.Click(SE + "Compose/closeBtn");

                // With two 3120, evolution goes ahead: both items are taken, and the old data is
                // replaced by species 11001.
                player.Click(SE + "root/EvoBtn", 90);
                Assert.Equal(0, Count(3120));
                Assert.DoesNotContain(legend, DataManager.I.currData.pokemons);
                PokemonData evolved = DataManager.I.currData.pokemons.Find(p => p.hashId == 11001);
                Assert.NotNull(evolved);
                // The new form keeps the level of the Pokemon it replaced (60).
                Assert.Equal(60, (int)evolved.lv);
                // Accepting the new-form panel leads to the new-skill panel, whose name label
                // starts with the learned skill.
                player.Click(Panels + "Panel_GetCeleMonsterData/root/btnAccept", 10);
                Assert.StartsWith("skill_1103", Player.Label(Panels + "Panel_GetSkill/root/newSkill/lab_SkillName"));
                Assert.Contains(evolved.skillEquiped, s => s.hashId == 1103);
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>From the main menu's bag: the skill book tab, the book, Use, its confirmation, then a party Pokemon.</summary>
        static string UseBookOn(Player player, int slot)
        {
            // The menu is unfolded only when it is folded, so repeated calls start from the same
            // open menu.
            if (Panel_Main.Instance.IsFolding()) player.Click(Menu + "btnShow", 30);
            player.Click(Menu + "horList2");
            // Tab 5 is the skill book tab; nodesParent/0 is its first book.
            player.Click(Bag + "tabs/5");
            player.Click(Bag + "nodesParent/0");
            player.Click(Bag + "btnUse");
            player.Click(Box + "btnAccept");
            // slot indexes the chooser's party rows: 0 is the starter and 1 is the next Pokemon
            // added.
            player.Click(Select + "ItemParent/Item" + slot);
            player.Click(Select + "btnConfirm");
            // When the new-skill panel opens, the Pokemon had four skills and the caller must
            // finish the swap, so there is no message to read.
            if (Engine.Find(Panels + "Panel_GetSkill/root") != null) return null;
            // Otherwise the result comes back as the confirmation box's body text, which is read
            // before the box is closed.
            string text = Player.Label(Box + "labBody");
            player.Click(Box + "btnAccept");
            player.Click(Bag + "btnReturn");
            return text;
        }

        const string Menu = Panels + "Panel_Main/";
        const string Bag = Panels + "Panel_Backpack/";
        const string Select = Panels + "Backpack_SelectPanel/selectPanel/";
        const string Box = Panels + "pnl_confirmation/root/";

        /// <summary>
        /// Lists the equipped skill ids in order, so that swaps and appends can be compared as
        /// arrays.
        /// </summary>
        static int[] Equipped(PokemonData p) { return p.skillEquiped.ConvertAll(s => s.hashId).ToArray(); }

        [Fact]
        public void I14_ASkillBookTeachesItsSkillOnceAndWithFourSkillsSwapsOneOut()
        {
            using (var player = new Player())
            {
                PokemonData one = null, full = null;
                player.Play(d =>
                {
                    one = Pkm(d, 10070, 30);
                    // The second Pokemon learns three more skills; with its starting one that
                    // makes four equipped.
                    full = Pkm(d, 10070, 30);
                    foreach (int s in new[] { 1001, 1072, 1160 }) full.TryLearnSkill(s);
                    d.UpdateItemAmount(1102, 2);
                });
                Assert.Equal("pkm_10070 learned skill_1102!", UseBookOn(player, 0));
                // The first book adds 1102 after the starting 1101 and uses up one of the two
                // books.
                Assert.Equal(new[] { 1101, 1102 }, Equipped(one));
                Assert.Equal(1, Count(1102));
                // Using it on the same Pokemon again is refused and takes no book, so the count
                // stays at 1.
                Assert.Equal("pkm_10070 already knows skill_1102.", UseBookOn(player, 0));
                Assert.Equal(1, Count(1102));

                // four equipped: the new-skill panel swaps out the one chosen (the first), and takes the book
                Assert.Null(UseBookOn(player, 1));
                player.Click(Panels + "Panel_GetSkill/root/btn_Confirm", 20);
                // The swapped-out 1101, the first equipped skill, leaves the list; 1102 is
                // appended and 1101 becomes the first learned skill.
                Assert.Equal(new[] { 1001, 1072, 1160, 1102 }, Equipped(full));
                Assert.Equal(1101, full.skillLearned[0].hashId);
                Assert.Equal(0, Count(1102));

                // the skill memory (an NPC's function): the remembered skill back in place of another
                UIDialogMenu.openFunctionUI(FunctionUIs.Memoryskills);
                player.Frames(10);
                player.Click(Select + "ItemParent/Item1");
                player.Click(Select + "btnConfirm", 10);
                const string Skills = Panels + "pnl_skill/root/";
                Assert.Equal("pkm_10070", Player.Label(Skills + "labName"));
                // Four skills are still equipped, so restoring a learned one is refused and the
                // count stays at 4.
                player.Click(Skills + "learned0");          // four equipped: refused
                Assert.Equal(4, full.skillEquiped.Count);
                // Putting 1001 away frees a place; 1101 stays first in the learned list.
                player.Click(Skills + "equiped0");          // 1001 put away, after 1101
                player.Click(Skills + "learned0");
                // The restored 1101 is appended at the end: 1072, 1160, 1102, 1101.
                Assert.Equal(new[] { 1072, 1160, 1102, 1101 }, Equipped(full));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>A round's "+" opens the chooser; the party Pokemon in that slot is confirmed.</summary>
        static void PickForFusion(Player player, int round, int slot)
        {
            // The round's AddElves opens the shared Backpack_SelectPanel chooser, in which the
            // slot is confirmed.
            player.Click(Panels + "Panel_pokemonCompositing/root/Round floor/round" + round + "/AddElves");
            player.Click(Select + "ItemParent/Item" + slot);
            player.Click(Select + "btnConfirm");
        }

        [Fact]
        public void I11_FusionTakesGoldStonesAndThePairAndGivesTheSecondAttributeOnlyWithTenStones()
        {
            using (var player = new Player())
            {
                PokemonData main = null, pair = null, next = null;
                InTown(player, d =>
                {
                    // Party order after the starter: main at 1, pair at 2, next at 3.
                    main = Pkm(d, 10070, 50);
                    pair = Pkm(d, 10016, 50);
                    next = Pkm(d, 10016, 60);
                    d.ChangeGold(30000 - d.GetGold());
                    // Fifteen stones, so one fusion (ten) can succeed and a second one, with five
                    // left, cannot.
                    d.UpdateItemAmount(3109, 15);
                    d.UpdateItemAmount(3112, 2);
                });
                // the A button facing the town's tile 208 (138,54); the starter is the party's first
                WalkToTile(player, RoleDir.left);
                const string Root = Panels + "Panel_pokemonCompositing/root/";
                PickForFusion(player, 1, 1);
                PickForFusion(player, 2, 2);
                // The fusion manager's static pairPoke points at the instance picked for round 2.
                Assert.Same(pair, pokemonUImgr.pairPoke);
                Assert.Equal("Success rate 80%", Player.Label(Root + "btmUI/go/Lb"));
                // Each press on round 5's jia adds one 3112; two presses take the rate from 80% to
                // 100%, 10% per stone.
                player.Click(Root + "Round floor/round5/jia");
                player.Click(Root + "Round floor/round5/jia");
                Assert.Equal("Success rate 100%", Player.Label(Root + "btmUI/go/Lb"));

                // A long wait for the fusion to run before the save is read.
                player.Click(Root + "btmUI/go", 150);
                Assert.Equal(3, main.battleAttribute2);
                Assert.DoesNotContain(pair, DataManager.I.currData.pokemons);
                // Gold goes from 30000 to 20000, so the fusion cost 10000; stones go from 15 to 5,
                // and both 3112 are used up.
                Assert.Equal(20000, DataManager.I.currData.GetGold());
                Assert.Equal(5, Count(3109));
                Assert.Equal(0, Count(3112));

                // five stones left: a second fusion in the same visit is refused and costs nothing
                PickForFusion(player, 2, 2);
                Assert.Same(next, pokemonUImgr.pairPoke);
                player.Click(Root + "btmUI/go", 150);
                // The refusal message; next stays in the party, and gold and stones are unchanged.
                Assert.Equal("k1051005", Player.Label(Box + "labBody"));
                Assert.Contains(next, DataManager.I.currData.pokemons);
                Assert.Equal(20000, DataManager.I.currData.GetGold());
                Assert.Equal(5, Count(3109));
                player.Click(Root + "exitBtn");
                // Closing the panel clears its static button flag.
                Assert.False(Panel_pokemonCompositing.ComPositonPanelBtn);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void I13_TheProfileCardCountsAndPicksItsPokemonAndTheRentalChoiceComesBack()
        {
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    Pkm(d, 10016, 50);
                    Pkm(d, 10070, 100);
                    d.UpdateItemAmount(3029, 1);
                });
                // opened and filled as Panel_Main opens its sister card, Panel_PersonalInformation
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_PokemonRent, gu => gu.GetComponent<Panel_PokemonRent>().GetData());
                player.Frames(10);
                const string Rent = Panels + "Panel_PokemonRent/";
                Assert.Equal("2", Player.Label(Rent + "root/lab_havePokemonNum"));
                Assert.Equal("1", Player.Label(Rent + "root/lab_fullLevelPokemonNum"));
                Assert.Equal("1", Player.Label(Rent + "root/lab_huizhangNum"));
                // Opening the card set the save's rent icon to the first species.
                Assert.Equal("icon_10016", DataManager.I.currData.pokemonRentIcon);

                // the card's picture: another owned species
                player.Click(Rent + "root/tex_leftPokemon");
                Assert.Equal("2", Player.Label(Panels + "Panel_HavePokemon/root/labNum"));
                // The sprite name is read before the click, because the chooser panel is gone
                // afterwards.
                string second = Engine.Find(Panels + "Panel_HavePokemon/root/icons/1").GetComponent<UISprite>().spriteName;
                player.Click(Panels + "Panel_HavePokemon/root/icons/1");
                Assert.Equal(second, DataManager.I.currData.pokemonRentIcon);
                Assert.Null(Engine.Find(Panels + "Panel_HavePokemon"));

                // my Pokemon: the rarest first
                player.Click(Rent + "root/pokemonBtn");
                Assert.Equal("pkm_10070", Player.Label(Rent + "pokemonPan/pokemonScrollView/havePokemonTable/pokemonPrefab(Clone)/labName"));
                player.Click(Rent + "pokemonPan/closePokemonBtn");

                // rent for a fight: the card hides while one is chosen, its details offer it, and the card comes back
                player.Click(Rent + "root/fightingPokemonBtn");
                // The card's root is hidden while the chooser is open and returns after the
                // details' zhuzhanBtn.
                Assert.Null(Engine.Find(Rent + "root"));
                player.Click(Select + "ItemParent/Item1");
                player.Click(Select + "btnConfirm", 10);
                player.Click(Panels + "Panel_Details/zhuzhanBtn", 10);
                Assert.NotNull(Engine.Find(Rent + "root"));
                Assert.Null(Engine.Find(Panels + "Panel_Details"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void I12_BuyingAnHpPoolPaysGoldAndHealsTheHurtTeamFromIt()
        {
            using (var player = new Player())
            {
                PokemonData hurt = null;
                player.Play(d =>
                {
                    hurt = Pkm(d, 10070, 30);
                    // HP of 1 leaves room for the potion and then for the pool to show how much it
                    // healed.
                    hurt.hp = 1;
                    d.ChangeGold(6000 - d.GetGold());
                    // One potion (3005) for the details' healing list.
                    d.UpdateItemAmount(3005, 1);
                });
                // the team's details: its healing list uses a potion of the bag (50 HP), then Panel_Recover's button opens the pools
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList1");
                player.Click(Panels + "pnl_elves/slots0");
                player.Click(Panels + "Panel_Details/healBtn", 10);
                // The accepted potion heals 50, so HP is 51 unless the maximum is lower; hence
                // Math.Min.
                player.Click(Panels + "Panel_Details/recoverlist/recover_sv/recover_table/recover_prefab(Clone)/accept");
                Assert.Equal(0, Count(3005));
                Assert.Equal(System.Math.Min(51, hurt.GetMaxHealth()), (int)hurt.hp);
                player.Click(Panels + "Panel_Details/recoverlist/recoverback_btn");
                // HP goes back to 1 so the pool's purchase heals a known amount, which is kept in
                // missing.
                hurt.hp = 1;
                int missing = hurt.GetMaxHealth() - 1;
                player.Click(Panels + "Panel_Details/recoverbtn", 10);
                const string P = Panels + "pnl_autohppp/root/";
                Assert.Equal("X5000", Player.Label(P + "pay/price"));
                player.Click(P + "pay/yesBtn");
                // Gold goes from 6000 to 1000 at a price of 5000, and the pool of 10000 pays for
                // the missing HP at once.
                Assert.Equal(1000, DataManager.I.currData.GetGold());
                Assert.Equal(hurt.GetMaxHealth(), (int)hurt.hp);
                Assert.Equal((10000 - missing).ToString(), Player.Label(P + "autoHPCount"));
                // too little gold for a second one: refused
                Assert.False(Engine.Find(P + "pay/yesBtn").GetComponent<UIButton>().isEnabled);
                player.Click(P + "pay/yesBtn");
                Assert.Equal(1000, DataManager.I.currData.GetGold());
                Assert.Equal(10000 - missing, (int)DataManager.I.currData.autoHPCount2);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void I12_ThePoolsRefillTheTeamWhenABattleEnds()
        {
            using (var player = new Player())
            {
                PokemonData hurt = null;
                player.Play(d =>
                {
                    hurt = Pkm(d, 10070, 30);
                    // Half HP and a burn, so both the HP pool and the status pool have work when
                    // the battle ends.
                    hurt.hp = hurt.GetMaxHealth() / 2;
                    hurt.abnormal = AbnormalState.Burn;
                    d.autoHPCount2 = 10000;
                    d.autoBUFFCount2 = 5;
                });
                // a wild battle as the grass starts one, left by running away
                BattlePkm.Clear();
                BattleMgr battleMgr = MonoSingleton<BattleMgr>.Instance;
                battleMgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
                // The AI side is built from the id list with 1001 in it, as a wild encounter would
                // be.
                battleMgr.AddPlayer(BattlePlayer.GenerateAIPlayer(new System.Collections.Generic.List<int> { 1001 }, false, false));
                battleMgr.StartBattle(BattleMode.FieldMonster, FightSceneType.Default);
                // Three hundred frames to get through the battle's opening before any command.
                player.Frames(300);
                // HP is measured only now, after the opening frames, so missing is what the pool
                // must refill.
                int hpBefore = hurt.hp, missing = hurt.GetMaxHealth() - hpBefore;
                // The fourth command node leaves the battle; the frames let it end and the pools
                // apply.
                player.Click("Panel_Fighting/selectPanel/selNodes4", 300);
                Assert.False(battleMgr.battling);
                Assert.Equal(hurt.GetMaxHealth(), (int)hurt.hp);
                Assert.Equal(10000 - missing, (int)DataManager.I.currData.autoHPCount2);
                Assert.Equal(AbnormalState.None, hurt.abnormal);
                // One status cure was drawn: the burn is gone and autoBUFFCount2 goes from 5 to 4.
                Assert.Equal(4, (int)DataManager.I.currData.autoBUFFCount2);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

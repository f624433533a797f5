/*
 * Xunit tests play the mall, lotteries, gift activities, arcade machines, ticket and club
 * exchanges, achievements, gym puzzles, locks and the profile through the Player harness, each
 * from a game started by player.Play, whose callback mostly sets exact balances. Each test clears
 * Debug.exceptions after setup, so only exceptions from the played steps count, and most end by
 * asserting it empty. Row picks the active clone under a table, Click forwards to the harness with
 * a frame count, OpenArcade walks the hero to a machine and OpenMonsterLottery uses item 3000 from
 * the bag. Several tests seed UnityEngine.Random or zero a prize weight so chance-driven results
 * are fixed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>The mall, lotteries, gifts, arcade, exchanges, achievements, gym puzzles and the profile,
    /// played from the Play scene's main menu as the host plays them.</summary>
    public class ShopTests
    {
        /// <summary>
        /// Full object paths from the UI root, as Engine.Find takes them.
        /// </summary>
        const string Panels = "UI Root/panels/";
        const string Menu = Panels + "Panel_Main/";
        const string Mall = Panels + "panel_Mall/";

        /// <summary>The active copy of a row template under a table (inactive copies of other groups share its name).</summary>
        static GameObject Row(string table, int index = 0)
        {
            // Cast lists the table's direct children in order, Where keeps the active ones and
            // ElementAt picks the index-th; fewer active rows than index + 1 throw here, so a
            // missing row fails the test at this call.
            return Engine.Find(table).transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).ElementAt(index).gameObject;
        }

        static void Click(Player player, GameObject go, int frames = 5)
        {
            // Clicks a GameObject already found and then runs the given frames; 5 by default, as
            // used for row buttons.
            player.Click(go, frames);
        }

        [Fact]
        public void E1_TheMallSellsForGoldAndDiamondsAndRefusesTooLittleMoney()
        {
            using (var player = new Player())
            {
                // Each balance is set by adding its difference to the current one: 300 gold and
                // 150 diamonds whatever the new game starts with.
                player.Play(d => { d.ChangeGold(300 - d.GetGold()); d.ChangeDiamond(150 - d.GetDiamond()); });
                GameData data = DataManager.I.currData;
                // Cleared after Play so exceptions from starting the game are not counted.
                Debug.exceptions.Clear();
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList0");
                player.Click(Mall + "btn_CheapGoods");
                UIMallItem potion = Row(Mall + "item_table2").GetComponent<UIMallItem>();
                // The potion's price reads 200; buying and confirming leaves 300 - 200 = 100 gold
                // and one item 3005.
                Assert.Equal("200", potion.lab_forDiamond.text);
                Click(player, potion.btn_buy);
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 10);
                Assert.Equal(100, data.GetGold());
                Assert.Equal(1, data.GetItemAmount(3005, false));
                Assert.Equal("item_3005", Player.Label(Panels + "Panel_GetAwards/root/CloneUi(Clone)/lab_Name"));
                // 100 gold left: refused with a tip, nothing bought
                Click(player, potion.btn_buy);
                // The refusal comes before any confirmation box: no tipsPanel_Buy click was
                // needed.
                Assert.Equal("k8230", Player.Label(Panels + "Panel_GetAwards/root/prefTipsPanel(Clone)/lab_Content"));
                Assert.Equal(100, data.GetGold());
                Assert.Equal(1, data.GetItemAmount(3005, false));

                // a gift package is paid in diamonds and used at once: its gold is shown after the confirmation
                player.Click(Mall + "btn_SuperGiftPackage");
                Click(player, Row(Mall + "item_table").GetComponent<UIMallItem>().btn_buy);
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 10);
                // 150 - 100 = 50 diamonds left; gold goes from 100 to 10100, so the package gave
                // 10000, and no item 3040 stays in the bag.
                Assert.Equal(50, data.GetDiamond());
                Assert.Equal(10100, data.GetGold());
                Assert.Equal(0, data.GetItemAmount(3040, false));
                Assert.Equal("k4004", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 10);
                // The search includes inactive children; some award must have a first label
                // reading k80001.
                Assert.Contains(Engine.Find(Panels + "Panel_GetAwards/root").GetComponentsInChildren<AwardsItem>(true), a => a.GetComponentInChildren<UILabel>().text == "k80001");
                player.Click(Mall + "btn_back");
                // btn_back removes the mall itself, not just its content.
                Assert.Null(Engine.Find(Panels + "panel_Mall"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E1_APackThatWouldPassTheCapOf9999999IsRefusedAndGoldFromAGiftStopsAtTheCap()
        {
            using (var player = new Player())
            {
                // Diamonds 9999950 and gold 9995000 sit near the cap.
                player.Play(d => { d.ChangeDiamond(9999950 - d.GetDiamond()); d.ChangeGold(9995000 - d.GetGold()); });
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                // The money bar is shown directly rather than from the menu; its diamond button
                // opens the mall on the pack table.
                UISingleton<Panel_Money>.Instance.Show(true);
                player.Click(Panels + "Panel_Money/root/diamond/btnToBuyDiamond", 10);
                Click(player, Row(Mall + "item_table4").GetComponent<UIMallItem>().btn_buy);
                // Zero frames after the confirm: the refusal box must already be up and no payment
                // mask opened.
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 0);
                Assert.Equal("k4002", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                Assert.Null(Engine.Find(Mall + "panel_Mask"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");

                player.Click(Mall + "btn_SuperGiftPackage");
                Click(player, Row(Mall + "item_table").GetComponent<UIMallItem>().btn_buy);
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 10);
                // The package costs 100 diamonds (9999950 - 100 = 9999850), and its 10000 gold
                // would make 10005000, which stops at 9999999.
                Assert.Equal(9999999, data.GetGold());
                Assert.Equal(9999850, data.GetDiamond());
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E2_E3_ARealMoneyPackEndsUnpaidAndTimeLimitedGoodsAreOver()
        {
            using (var player = new Player())
            {
                // 150 diamonds, so the assert after the failed purchase shows nothing was added.
                player.Play(d => d.ChangeDiamond(150 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                // the money bar's diamond button opens the mall on the diamond packs
                UISingleton<Panel_Money>.Instance.Show(true);
                player.Click(Panels + "Panel_Money/root/diamond/btnToBuyDiamond", 10);
                UIMallItem pack = Row(Mall + "item_table4").GetComponent<UIMallItem>();
                Assert.Equal("$0.99", pack.lab_forDiamond.text);
                Click(player, pack.btn_buy);
                // Zero frames so the mask's first text is read before the store answers; 10 frames
                // later it reads User canceled., and 40 more remove the mask.
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 0);
                Assert.Equal("k900043", Player.Label(Mall + "panel_Mask/lab_mask"));
                player.Frames(10);
                Assert.Equal("User canceled.", Player.Label(Mall + "panel_Mask/lab_mask"));
                player.Frames(40);
                Assert.Null(Engine.Find(Mall + "panel_Mask"));
                Assert.Equal(150, data.GetDiamond());
                // recharged stays false since no payment completed.
                Assert.False(data.recharged);

                // the diamond tab, once the store has answered: the catalogue lists the pack each time
                player.Click(Mall + "btn_CheapGoods");
                // The tab is left and reopened so the price is read on a second show too.
                player.Click(Mall + "btn_DiamondRecharge");
                Assert.Equal("$0.99", Row(Mall + "item_table4").GetComponent<UIMallItem>().lab_forDiamond.text);
                player.Click(Mall + "btn_back");

                // the time-limited goods: by the network time (the server stand-in's, this machine's clock) their end,
                // 2018-10-11, has passed, so the mall says so and their buy button is disabled
                using (new TestServer())
                {
                    // The mall was closed by btn_back, so it is opened again from the menu inside
                    // the TestServer block; btn_Selected4 then shows the time-limited group.
                    player.Click(Menu + "btnShow", 30);
                    player.Click(Menu + "verList0", 60);
                    player.Click(Mall + "btn_CheapGoods");
                    player.Click(Mall + "btn_Selected4", 30);
                    UIMallItem offer = Row(Mall + "item_table").GetComponent<UIMallItem>();
                    Assert.Equal("[b]k900042[/b]", Player.Label(Mall + "timeLbel"));
                    // Sprite 226 and a disabled collider mark the buy button as off.
                    Assert.Equal("226", offer.btn_buy.GetComponent<UISprite>().spriteName);
                    Assert.False(offer.btn_buy.GetComponent<Collider>().enabled);
                    // a click on the disabled button does not reach it: nothing to confirm, nothing bought
                    Click(player, offer.btn_buy);
                    Assert.Null(Engine.Find(Mall + "tipsPanel_Buy"));
                    Assert.Equal(150, data.GetDiamond());
                }
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E4_LotteryDrawsPayGiveAwardsAndTheFirstOfEachKindIsFree()
        {
            using (var player = new Player())
            {
                // Exact balances: 100000 gold and 1000 diamonds.
                player.Play(d => { d.ChangeGold(100000 - d.GetGold()); d.ChangeDiamond(1000 - d.GetDiamond()); });
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Lot = Panels + "Panel_lottery/";
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList4");
                // gold_one_free marks the first gold draw as free: gold stays 100000 and
                // CoinLotteryForFree turns false.
                Assert.NotNull(Engine.Find(Lot + "root/btn_gold_one/gold_one_free"));
                player.Click(Lot + "root/btn_gold_one", 20);
                Assert.Equal(100000, data.GetGold());
                Assert.False(data.CoinLotteryForFree);
                // The drawn prize fills the first slot's label.
                Assert.NotEqual("", Engine.Find(Lot + "root2/pan1/litem_pan1").GetComponent<LotteryItem>().GetComponentInChildren<UILabel>(true).text);
                // Again on the single result pays 10000: 100000 - 10000 = 90000; item 3005 is
                // checked in a range because the prizes are random.
                player.Click(Lot + "root2/pan1/btn_pan1_again", 20);
                Assert.Equal(90000, data.GetGold());
                Assert.InRange(data.GetItemAmount(3005, false), 2, 10);
                player.Click(Lot + "root2/btn_back");
                // After the free draw the button shows its paid marker.
                Assert.NotNull(Engine.Find(Lot + "root/btn_gold_one/gold_one_pay"));

                Assert.NotNull(Engine.Find(Lot + "root/btn_diamond_one/diamond_one_free"));
                // The first diamond draw is free too, so 1000 stay; the ten draw then costs 900,
                // leaving 100.
                player.Click(Lot + "root/btn_diamond_one", 20);
                Assert.Equal(1000, data.GetDiamond());
                player.Click(Lot + "root2/btn_back");
                player.Click(Lot + "root/btn_diamond_ten", 30);
                Assert.Equal(100, data.GetDiamond());
                player.Click(Lot + "root2/btn_back");
                // 100 diamonds: one more draw, then too few
                player.Click(Lot + "root/btn_diamond_one", 20);
                Assert.Equal(0, data.GetDiamond());
                player.Click(Lot + "root2/btn_back");
                player.Click(Lot + "root/btn_diamond_one", 20);
                // With 0 diamonds the tip shows k8229 and no result screen root2 opens.
                Assert.Equal("k8229", Player.Label(Panels + "Panel_GetAwards/root/prefTipsPanel(Clone)/lab_Content"));
                Assert.Null(Engine.Find(Lot + "root2"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E4_AnAgainClickWhileTheTenDrawRunsIsIgnored()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeDiamond(1800 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Lot = Panels + "Panel_lottery/";
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList4");
                // One frame after the ten draw starts, again is clicked while it still runs; 1800
                // - 900 = 900 left shows no second ten draw ran.
                player.Click(Lot + "root/btn_diamond_ten", 1);
                player.Click(Lot + "root2/pan2/btn_pan2_again", 30);
                Assert.Equal(900, data.GetDiamond());
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E4_ADiamondTenDrawWithoutARarePrizeRaisesTheRareWeightOfTheNextAndEachGivesTenPrizes()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeDiamond(1800 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                // A fixed seed makes the draws repeat from run to run.
                UnityEngine.Random.InitState(7);
                LotteryManager.Instance.GetLotteryAward(4)[0].weight = 0;   // no rare prize but through the pity weight
                const string Lot = Panels + "Panel_lottery/";
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList4");
                // Counts particle systems named from psList2 under the lottery panel; the test
                // counts one rare prize for each.
                Func<int> rares = () => Engine.Find(Panels + "Panel_lottery").GetComponentsInChildren<ParticleSystem>().Count(p => p.name.StartsWith("psList2"));

                // First ten draw: no rare prize, and 30 of item 3005, three for each of the ten
                // prizes.
                player.Click(Lot + "root/btn_diamond_ten", 30);
                Assert.Equal(0, rares());
                Assert.Equal(30, data.GetItemAmount(3005, false));
                player.Click(Lot + "root2/pan2/btn_pan2_again", 30);
                // 1800 - 2 × 900 = 0.
                Assert.Equal(0, data.GetDiamond());
                Assert.InRange(rares(), 1, 10);
                // Each prize that is not rare adds 3 of item 3005: with 2 rares, 8 × 3 = 24 more,
                // 54 in all, and 24 / 3 + 2 = 10.
                Assert.Equal(10, (data.GetItemAmount(3005, false) - 30) / 3 + rares());
            }
        }

        [Fact]
        public void E10_ASecondKindOfPokemonEarnsAnAchievementThatIsClaimedOnceAndItsPointsOpenAChestOnce()
        {
            using (var player = new Player())
            {
                // A level-5 capture of kind 10160 makes the free draw's legendary the second kind;
                // gold goes to 0 and one item 3000 opens the monster lottery.
                player.Play(d => { d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5)); d.ChangeGold(-d.GetGold()); d.UpdateItemAmount(3000, 1); });
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Achi = Panels + "Panel_Achievement/";
                OpenMonsterLottery(player);
                player.Click(Panels + "Panel_MonsterLottery/root/btn_buy", 10);   // the free draw: a legendary, the second kind
                player.Click(Panels + "Panel_MonsterLottery/root2/btn_back");
                // Leaving the lottery, then the bag, and unfolding the menu brings the game back
                // to the map, where the achievement tip appears.
                player.Click(Panels + "Panel_MonsterLottery/root/btn_return");
                player.Click(Panels + "Panel_Backpack/btnReturn");
                player.Click(Menu + "btnShow", 30);
                // back on the map, the earned achievement shows
                for (int i = 0; i < 90 && Engine.Find(Panels + "Panel_AchievementTip") == null; i++) player.Frames(1);
                player.Frames(10);
                Assert.Equal("achi_5001", Player.Label(Panels + "Panel_AchievementTip/lName"));
                Assert.NotNull(Engine.Find(Menu + "achiMark"));
                player.Frames(60);
                Assert.Null(Engine.Find(Panels + "Panel_AchievementTip"));

                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList2");
                player.Click(Achi + "pmBtn");
                // One row after the PM tab, its third label giving progress 2/2.
                AchievementItem[] rows = Engine.Find(Achi + "uiGrid").GetComponentsInChildren<AchievementItem>();
                Assert.Equal(new[] { "2/2" }, rows.Select(r => r.GetComponentsInChildren<UILabel>()[2].text));
                // Claiming gives 1500 achievement points and 1000 gold from 0, and no row keeps an
                // active btnGet.
                Click(player, rows[0].transform.Find("btnGet").gameObject);
                Assert.Equal(1500, data.achiPoint);
                Assert.Equal(1000, data.GetGold());
                Assert.Equal("1500", Player.Label(Achi + "achiLabel"));
                Assert.Null(Engine.Find(Achi + "uiGrid").GetComponentsInChildren<AchievementItem>().Select(r => r.transform.Find("btnGet")).FirstOrDefault(b => b != null && b.gameObject.activeSelf));

                // The first chest opens with the points: 1000 + 2000 = 3000 gold and sprite A2;
                // clicking it again or the second chest adds nothing.
                player.Click(Achi + "box/Sprite1");
                Assert.Equal(3000, data.GetGold());
                Assert.Equal("A2", Engine.Find(Achi + "box/Sprite1").GetComponent<UISprite>().spriteName);
                player.Click(Achi + "box/Sprite1");
                player.Click(Achi + "box/Sprite2");
                Assert.Equal(3000, data.GetGold());

                // closed and opened again, the claimed achievement cannot be claimed twice
                player.Click(Achi + "closeBtn");
                player.Click(Menu + "verList2");
                player.Click(Achi + "pmBtn");
                // After reopening, each row is looked up by its own path and none has a btnGet at
                // all.
                Assert.All(Engine.Find(Achi + "uiGrid").GetComponentsInChildren<AchievementItem>(), r => Assert.Null(Engine.Find(Engine.PathOf(r.gameObject) + "/btnGet")));
                Assert.Equal(1500, data.achiPoint);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void D5_TheProfileShowsTheHerosStatsAndBadgesAndRenamesWithOneToSixLetters()
        {
            using (var player = new Player())
            {
                player.Play(d => { d.GetStrPlayTime(); d.AddItem(new ItemData { hashId = 3029, amount = 1 }); });   // the clock the new-game guide starts
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Pro = Panels + "Panel_PersonalInformation/";
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList0");
                Assert.Equal("Ash", Player.Label(Pro + "playerNameLab1"));
                // Item 3029 is expected to count as the one badge: the count reads 1 and only the
                // first of the 8 icons is white.
                Assert.Equal("1", Player.Label(Pro + "haveBadgeCount"));
                Assert.Equal(data.GetPokemonSize().ToString(), Player.Label(Pro + "havePokeAmount"));
                // Play time shows as two two-digit fields.
                Assert.Matches("^\\d\\d:\\d\\d$", Player.Label(Pro + "playeTime"));

                player.Click(Pro + "badgeViewBtn");
                UIBadgeItem[] badges = Engine.Find(Pro + "badge/badgeSV/table").GetComponentsInChildren<UIBadgeItem>();
                Assert.Equal(8, badges.Length);
                Assert.Equal(new[] { true, false }, badges.Take(2).Select(b => b.texIcon.color == Color.white));
                player.Click(Pro + "badge/badgeCloseBtn");

                // A seven-letter name is refused with renameTips shown and the old name kept; a
                // five-letter one closes the rename box and updates the data and the label.
                player.Click(Pro + "renameBtn");
                player.Frames(1);
                Engine.Find(Pro + "rename/inputName").GetComponent<UIInput>().value = "Brendan";
                player.Click(Pro + "rename/renameConfirmBtn");
                Assert.NotNull(Engine.Find(Pro + "rename/renameTips"));
                Assert.Equal("Ash", data.playerName);
                Engine.Find(Pro + "rename/inputName").GetComponent<UIInput>().value = "Misty";
                player.Click(Pro + "rename/renameConfirmBtn");
                Assert.Null(Engine.Find(Pro + "rename"));
                Assert.Equal("Misty", data.playerName);
                Assert.Equal("Misty", Player.Label(Pro + "playerNameLab1"));
                player.Click(Pro + "closeBtn");
                Assert.Null(Engine.Find(Panels + "Panel_PersonalInformation"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>The hero walks up to a machine of the arcade in WO_T1 (TM_Wood_Event layer 8: the slot machine at
        /// x 150, the five colour bead 152, dig the chest 154; y 76) and presses A.</summary>
        static void OpenArcade(Player player, int machineX)
        {
            // The hero starts at (machineX, 72) facing up; five steps are asked but the hero stops
            // at y 75, next to the machine at y 76, and A then opens it.
            Story.Go(player, MapAreaType.TM_Wood, GameAreaType.WO_T1, machineX, 72, RoleDir.up);
            Story.Steps(player, RoleDir.up, 5);
            Assert.Equal(75, PlayerControl.Instance.tY);
            player.Click(Panels + "Panel_Control/btnA", 10);
        }

        [Fact]
        public void E8_TheSlotMachineTakesItsPricePaysTicketsOnThreeEqualSymbolsAndGivesTheControlsBack()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeGold(1000 - d.GetGold()));
                GameData data = DataManager.I.currData;
                // Tickets read before play; the loop ends when the count changes.
                int tickets = data.GetGameCenterTicket();
                Debug.exceptions.Clear();
                // Seed 3 fixes the symbols, so the loop ends in the same number of plays each run.
                UnityEngine.Random.InitState(3);
                const string Slot = Panels + "Panel_SlotMachine/";
                OpenArcade(player, 150);
                // The main menu is gone while the machine is open, so the controls are locked.
                Assert.Null(Engine.Find(Panels + "Panel_Main"));
                // the third machine: 200 gold a play, three equal symbols 65 times in 100
                int plays = 0;
                while (data.GetGameCenterTicket() == tickets)
                {
                    // Each door2 play takes 200 at once: after n plays gold is 1000 - 200n, e.g.
                    // 600 after the second; 400 frames pass before the tickets are checked again.
                    player.Click(Slot + "playgame/door2/btn", 1);
                    Assert.Equal(1000 - 200 * ++plays, data.GetGold());
                    player.Frames(400);
                }
                int won = data.GetGameCenterTicket() - tickets;
                // The win must be one of these amounts, and the box body is k6032 filled with it.
                Assert.Contains(won, new[] { 5, 10, 15, 20, 30, 40, 50 });
                Assert.Equal(string.Format(Localization.Get("k6032"), won), Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 10);
                // the first machine costs 50; with less, the player is sent to the mall's gift packages
                while (data.GetGold() >= 50) { player.Click(Slot + "playgame/door0/btn", 1); player.Frames(400); if (Engine.Find(Panels + "pnl_confirmation/root/btnAccept") != null) player.Click(Panels + "pnl_confirmation/root/btnAccept", 10); }
                int gold = data.GetGold();
                player.Click(Slot + "playgame/door0/btn", 3);
                Assert.Equal(gold, data.GetGold());
                Assert.Equal("k8184", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnCancel");
                player.Click(Slot + "playgame/returnbtn");
                // Return closes the machine and the main menu's btnShow is back.
                Assert.Null(Engine.Find(Panels + "Panel_SlotMachine"));
                Assert.NotNull(Engine.Find(Menu + "btnShow"));
                // the controls are locked again by the next game, and given back when it ends
                OpenArcade(player, 150);
                Assert.Null(Engine.Find(Panels + "Panel_Main"));
                player.Click(Slot + "playgame/returnbtn");
                Assert.NotNull(Engine.Find(Menu + "btnShow"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E9_TicketsBuyTheGameCentreRewardsWhileTheyLast()
        {
            using (var player = new Player())
            {
                // 50 tickets and no gold, so each reward's gain is an exact amount.
                player.Play(d => { d.ChangeGCTicket(50 - d.GetGameCenterTicket()); d.ChangeGold(-d.GetGold()); });
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Ex = Panels + "Panel_ExChangeReward/";
                UIDialogMenu.openFunctionUI(FunctionUIs.ExChangeReward);   // the game-centre clerk's "exchange" answer
                player.Frames(10);
                // Three rows in grid order, named by their award data.
                GameCenterAwardItem[] rows = Engine.Find(Ex + "uiGrid").GetComponentsInChildren<GameCenterAwardItem>();
                Assert.Equal(new[] { "k80001", "k80003", "item_3005" }, rows.Select(r => r.awardData.awardName));
                Assert.Equal("50", Player.Label(Ex + "ticketLabel"));
                // The first row gives 5000 gold and the third makes item 3005 reach 2; tickets go
                // 50 → 10, so the two cost 40 together.
                Click(player, rows[0].transform.Find("exchangeBtn").gameObject);
                Assert.Equal(5000, data.GetGold());
                Click(player, rows[2].transform.Find("exchangeBtn").gameObject);
                Assert.Equal(2, data.GetItemAmount(3005, false));
                Assert.Equal("10", Player.Label(Ex + "ticketLabel"));
                // 10 tickets left: the 20-ticket diamonds are greyed and cannot be had
                Assert.Equal(Color.black, rows[1].transform.Find("exchangeBtn/exchangeBack").GetComponent<UISprite>().color);
                // Clicking the greyed row leaves the 10 tickets.
                Click(player, rows[1].transform.Find("exchangeBtn").gameObject);
                Assert.Equal(10, data.GetGameCenterTicket());
                player.Click(Ex + "closeBtn");
                Assert.Null(Engine.Find(Panels + "Panel_ExChangeReward"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E7_TheFreeGiftIsTakenOnceThePaidGiftEndsUnpaidAndTheFirstRechargeGiftLeadsToTheMall()
        {
            using (var player = new Player())
            {
                player.Play();
                GameData data = DataManager.I.currData;
                // Kept to check the failed paid gift gave no gold.
                int gold = data.GetGold();
                Debug.exceptions.Clear();
                const string Act = Panels + "pnl_activities/";
                player.Click(Menu + "btnActivities");
                // Taking the btn3 gift gives 5 of item 3005 and 1 of 3040, records gift 1002,
                // changes the label, disables the button's collider and removes the gantanhao
                // marker.
                player.Click(Act + "root/Sprite/btns/btn3");
                Assert.Equal("k900079", Player.Label(Act + "btn/Label"));
                player.Click(Act + "btn");
                Assert.Equal(5, data.GetItemAmount(3005, false));
                Assert.Equal(1, data.GetItemAmount(3040, false));
                Assert.Contains(1002, data.GiftID);
                Assert.Equal("k900084", Player.Label(Act + "btn/Label"));
                Assert.False(Engine.Find(Act + "btn").GetComponent<BoxCollider>().enabled);
                Assert.Null(Engine.Find(Act + "root/Sprite/btns/btn3/gantanhao"));
                player.Click(Act + "btn");   // taken: the click does not reach the button
                Assert.Equal(5, data.GetItemAmount(3005, false));
                Assert.Equal(1, data.GetItemAmount(3040, false));

                // the paid gift: the store answers unpaid, so the failure shows and nothing is given
                player.Click(Act + "root/Sprite/btns/btn2");
                Assert.Equal("k4036", Player.Label(Act + "btn/Label"));
                // Zero frames, then 5: the mask's text turns into the store's answer; after 40
                // more the mask is gone, gift 1001 is not recorded and gold and items are
                // unchanged.
                player.Click(Act + "btn", 0);
                Assert.Equal("k900043", Player.Label(Act + "mask/mask_label"));
                player.Frames(5);
                Assert.Equal("User canceled.", Player.Label(Act + "mask/mask_label"));
                player.Frames(40);
                Assert.Null(Engine.Find(Act + "mask"));
                Assert.DoesNotContain(1001, data.GiftID);
                Assert.Equal(gold, data.GetGold());
                Assert.Equal(5, data.GetItemAmount(3005, false));
                Assert.False(data.recharged);

                // Closed and reopened, the free gift still reads as taken.
                player.Click(Act + "btnAccept");
                player.Click(Menu + "btnActivities");
                player.Click(Act + "root/Sprite/btns/btn3");
                Assert.Equal("k900084", Player.Label(Act + "btn/Label"));
                // the first-recharge gift needs a recharge first: its button opens the mall's diamond packs
                player.Click(Act + "root/Sprite/btns/btn1");
                Assert.Equal("k900078", Player.Label(Act + "btn/Label"));
                // The activities panel closes and the mall shows its item_table4 rows.
                player.Click(Act + "btn", 10);
                Assert.Null(Engine.Find(Panels + "pnl_activities"));
                Assert.NotNull(Row(Mall + "item_table4").GetComponent<UIMallItem>());
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Drags the match-3 block at (row, column) one place left or right, as the player's finger does.</summary>
        static void Drag(Player player, int row, int column, int toColumn)
        {
            // Blocks are matched by their row and column fields; OnDrag gets a vector whose x is
            // the column difference, +1 right and -1 left, and 60 frames then pass.
            RemoveBlock block = Engine.Find(Panels + "Panel_RemovStar/blockParent").GetComponentsInChildren<RemoveBlock>().First(b => b.row == row && b.column == column);
            UICamera.Notify(block.gameObject, "OnDrag", new Vector2(toColumn - column, 0));
            player.Frames(60);
        }

        [Fact]
        public void G1_TheWaterGymPuzzleIsSolvedInFourMovesOrShownForTenDiamondsAndACancelledResetLetsPlayOn()
        {
            using (var player = new Player())
            {
                // Exactly 10 diamonds, the quick pass price, so 0 remain after it.
                player.Play(d => d.ChangeDiamond(10 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Rem = Panels + "Panel_RemovStar/";
                Story.Go(player, MapAreaType.TM_Water, GameAreaType.WA_T1, 200, 38, RoleDir.up);
                Story.Steps(player, RoleDir.up, 2);   // onto the water gym's puzzle tile 200,40
                // The step counter starts at 4.
                Assert.Equal("4", Player.Label(Rem + "stepLabel"));
                // reset, then cancel: the board still takes a move
                player.Click(Rem + "resetBtn");
                Assert.Equal("k5215", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnCancel");
                Drag(player, 2, 1, 2);
                Assert.Equal("3", Player.Label(Rem + "stepLabel"));
                // Reset accepted this time: the counter is back to 4.
                player.Click(Rem + "resetBtn");
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 10);
                Assert.Equal("4", Player.Label(Rem + "stepLabel"));

                // the quick pass: 10 diamonds, then the hint arrows lead through the four moves
                player.Click(Rem + "quickPassBtn");
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 30);
                Assert.Equal(0, data.GetDiamond());
                Assert.NotNull(Engine.Find(Rem + "TipLeft"));
                // The four drags follow the hint; isPassRemoveGame stays false until the fourth.
                Drag(player, 2, 1, 2);
                Drag(player, 1, 3, 4);
                Drag(player, 0, 1, 2);
                Assert.False(data.isPassRemoveGame);
                Drag(player, 3, 1, 2);
                Assert.True(data.isPassRemoveGame);
                Assert.Equal("k5212", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                Assert.Null(Engine.Find(Panels + "Panel_RemovStar"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void G2_TheFireGymFrogJumpIsSolvedOrShownForTenDiamondsAndPassingGivesTheControlsBack()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeDiamond(10 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Brain = Panels + "Panel_BrainGame/";
                Story.Go(player, MapAreaType.TM_Fire, GameAreaType.FI_T1, 100, 68, RoleDir.up);
                Story.Steps(player, RoleDir.up, 2);   // onto the fire gym's puzzle tile 100,70
                // The main menu is hidden while the puzzle runs.
                Assert.Null(Engine.Find(Panels + "Panel_Main"));
                // a stone that cannot jump stays; one next to the empty stone jumps onto it
                player.Click(Brain + "blocks/b0");
                // brainGameData is indexed by stone: b0 cannot jump, so slot 3 stays None; b2
                // jumps into 3, so slot 2 becomes None and 3 holds Right.
                Assert.Equal(DirType.None, data.brainGameData[3].dirtype);
                player.Click(Brain + "blocks/b2");
                Assert.Equal(DirType.None, data.brainGameData[2].dirtype);
                Assert.Equal(DirType.Right, data.brainGameData[3].dirtype);

                player.Click(Brain + "QuickPass_btn");
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 30);
                Assert.Equal(0, data.GetDiamond());
                // Fifteen clicks of the shown answer; before each, the Tips marker's local
                // position must equal the stone to click.
                foreach (int stone in new[] { 4, 2, 1, 3, 5, 6, 4, 2, 0, 1, 3, 5, 4, 2, 3 })
                {
                    Assert.Equal(Engine.Find(Brain + "blocks/b" + stone).transform.localPosition, Engine.Find(Brain + "Tips").transform.localPosition);
                    player.Click(Brain + "blocks/b" + stone, 2);
                }
                Assert.True(data.isPassFireCity);
                // Thirty frames after passing the panel is gone and the main menu is back.
                player.Frames(30);
                Assert.Null(Engine.Find(Panels + "Panel_BrainGame"));
                Assert.NotNull(Engine.Find(Menu + "btnShow"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void D8_TheAnimalLockAndTheNumberLockShowTheirAnswerForTenDiamondsAndOpenWhenSolved()
        {
            using (var player = new Player())
            {
                // 20 diamonds, enough for both 10-diamond hints.
                player.Play(d => d.ChangeDiamond(20 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Lock = Panels + "Panel_AnimalLock/";
                // Stays null until the lock's End callback runs, so Assert.True fails if it never
                // ran.
                bool? opened = null;
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_AnimalLock, go => go.GetComponent<Panel_AnimalLock>().End = pass => opened = pass);   // as mission M45
                player.Frames(5);
                player.Click(Lock + "QuickPassBtn");
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 30);
                // 20 - 10 = 10; AnimalLockPaid is set and the hint button's collider is off.
                Assert.Equal(10, data.GetDiamond());
                Assert.True(data.AnimalLockPaid);
                Assert.NotNull(Engine.Find(Lock + "TipsObj"));
                Assert.False(Engine.Find(Lock + "QuickPassBtn").GetComponent<BoxCollider>().enabled);
                for (int b = 0; b < 4; b++)   // Lion, Rabbit, Duck, Dog
                    while (Engine.Find(Lock + "blocks/lock" + b + "/a" + b) == null) player.Click(Lock + "blocks/lock" + b, 15);
                // Ninety frames after confirm run the End callback with true and close the panel.
                player.Click(Lock + "ConfirmBtn", 90);
                Assert.True(opened);
                Assert.Null(Engine.Find(Panels + "Panel_AnimalLock"));

                const string Num = Panels + "Panel_Numerical_decryption/root/root2/";
                bool? right = null;
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_Numerical_decryption, go => go.GetComponent<Panel_Numerical_decryption>().ShowUI("33412", ok => right = ok));   // as mission M47
                player.Frames(5);
                // A wrong digit goes first; the guide then costs the last 10 diamonds, and
                // afterwards no code/c0 object is found.
                player.Click(Num + "numsParent/n9");
                player.Click(Num + "btnGuide");
                Assert.Equal("k6080", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 30);
                Assert.Equal(0, data.GetDiamond());
                Assert.Null(Engine.Find(Num + "code/c0"));
                foreach (char c in "33412")
                {
                    // For each digit of the code, the guide mask's center sits on that digit's
                    // button before it is pressed; after the last the mask is gone.
                    Assert.Equal(Engine.Find(Num + "numsParent/n" + c).transform.position, Engine.Find(Panels + "Panel_Numerical_decryption/root/guideMasker/center").transform.position);
                    player.Click(Num + "numsParent/n" + c);
                }
                Assert.Null(Engine.Find(Panels + "Panel_Numerical_decryption/root/guideMasker"));
                player.Click(Num + "btn_confrim", 60);
                Assert.True(right);
                Assert.Null(Engine.Find(Panels + "Panel_Numerical_decryption"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>The bag's item 3000 (its tab 7) and the use button: the monster lottery.</summary>
        static void OpenMonsterLottery(Player player)
        {
            player.Click(Menu + "btnShow", 30);
            player.Click(Menu + "horList2");
            // The tab object named 6, then node 0, whose name label must read item_3000 before use
            // is pressed.
            player.Click(Panels + "Panel_Backpack/tabs/6");
            player.Click(Panels + "Panel_Backpack/nodesParent/0");
            Assert.Equal("item_3000", Player.Label(Panels + "Panel_Backpack/itemName"));
            player.Click(Panels + "Panel_Backpack/btnUse", 10);
        }

        [Fact]
        public void E4_EachLegendaryOfTheRarePrizeReachesThePartyOrTheStore()
        {
            using (var player = new Player())
            {
                // 3600 diamonds pay exactly four ten draws of 900.
                player.Play(d => d.ChangeDiamond(3600 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                LotteryManager.Instance.GetLotteryAward(3)[0].weight = 0;   // every draw of the diamond box the rare prize
                const string Lot = Panels + "Panel_lottery/";
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList4");
                player.Click(Lot + "root/btn_diamond_ten", 30);
                for (int i = 0; i < 3; i++) player.Click(Lot + "root2/pan2/btn_pan2_again", 30);
                Assert.Equal(0, data.GetDiamond());
                // Party and store together hold 40 after the four draws, and each of the six
                // listed kinds must be among them.
                int[] got = data.pokemons.Concat(data.store).Select(p => p.hashId).ToArray();
                Assert.Equal(40, got.Length);
                Assert.Subset(new System.Collections.Generic.HashSet<int>(got), new System.Collections.Generic.HashSet<int> { 10071, 10072, 10089, 10108, 10127, 10178 });
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E5_TheMonsterLotteryGivesALegendaryFreeFirstThenFor500DiamondsAndRefusesLess()
        {
            using (var player = new Player())
            {
                player.Play(d => { d.ChangeDiamond(800 - d.GetDiamond()); d.UpdateItemAmount(3000, 1); });
                GameData data = DataManager.I.currData;
                // The draws' monsters are taken as those after the first owned entries.
                int owned = data.GetPokemonSize() + data.GetStoreSize();
                Debug.exceptions.Clear();
                const string Mon = Panels + "Panel_MonsterLottery/";
                OpenMonsterLottery(player);
                Assert.NotNull(Engine.Find(Mon + "root/btn_buy/lab_first"));
                // The first draw is free: 800 stays and isTheFirstLottery turns false; the next
                // costs 500, leaving 300, and a third is refused with the tip since 300 < 500.
                player.Click(Mon + "root/btn_buy", 10);
                Assert.Equal(800, data.GetDiamond());
                Assert.False(data.isTheFirstLottery);
                player.Click(Mon + "root2/btn_back");
                Assert.Equal("500", Player.Label(Mon + "root/btn_buy/lab_diamond"));
                player.Click(Mon + "root/btn_buy", 10);
                Assert.Equal(300, data.GetDiamond());
                Assert.All(data.pokemons.Concat(data.store).Skip(owned), p => Assert.Equal(100, (int)p.lv));   // a legendary at level 100
                player.Click(Mon + "root2/btn_back");
                player.Click(Mon + "root/btn_buy", 10);
                Assert.Equal(300, data.GetDiamond());
                Assert.Equal("k8229", Player.Label(Panels + "Panel_GetAwards/root/prefTipsPanel(Clone)/lab_Content"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E9_TheFightClubCoinsBuyItsRewardsAndTheRowsShowWhatIsAffordable()
        {
            using (var player = new Player())
            {
                // Six exchange coins and no gold.
                player.Play(d => { d.UpdateItemAmount((int)ItemSpecial.FC_ExchangeCoin, 6); d.ChangeGold(-d.GetGold()); });
                GameData data = DataManager.I.currData;
                int diamonds = data.GetDiamond();
                Debug.exceptions.Clear();
                const string Fc = Panels + "Panel_FC_Exchange/root/";
                GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_FC_Exchange, go => go.GetComponent<Panel_FC_Exchange>().Show2());   // the club's exchange button
                player.Frames(5);
                Assert.Equal("[b]6", Player.Label(Fc + "lab_Amount"));
                FC_Exchange_Element[] rows = Engine.Find(Fc + "table").GetComponentsInChildren<FC_Exchange_Element>();
                // Row 1 costs 5 coins for 20 diamonds (6 → 1); then both need labels are red, and
                // row 0 gives no gold and leaves the one coin.
                Click(player, rows[1].transform.Find("btn_Exchange").gameObject);
                Assert.Equal(diamonds + 20, data.GetDiamond());
                Assert.Equal("[b]1", Player.Label(Fc + "lab_Amount"));
                Assert.Equal(new[] { Color.red, Color.red }, rows.Select(r => r.transform.Find("lab_Need").GetComponent<UILabel>().color));
                Click(player, rows[0].transform.Find("btn_Exchange").gameObject);
                Assert.Equal(0, data.GetGold());
                Assert.Equal(1, data.GetItemAmount((int)ItemSpecial.FC_ExchangeCoin, false));
                player.Click(Fc + "btn_Return");
                Assert.Null(Engine.Find(Panels + "Panel_FC_Exchange"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E8_DigTheChestAndFiveColourBeadTake20GoldAPressAndAChestPaysTickets()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeGold(2000 - d.GetGold()));
                GameData data = DataManager.I.currData;
                int tickets = data.GetGameCenterTicket();
                Debug.exceptions.Clear();
                UnityEngine.Random.InitState(5);
                const string Dig = Panels + "Panel_DigTheChest/";
                OpenArcade(player, 154);
                int digs = 0;
                // Cells g0 to g65 are dug in order until tickets change; after n digs gold is 2000
                // - 20n, and a cell without a chest shows a number.
                for (int g = 0; g < 66 && data.GetGameCenterTicket() == tickets; g++)
                {
                    player.Click(Dig + "ground/g" + g, 30);
                    Assert.Equal(2000 - 20 * ++digs, data.GetGold());
                    if (data.GetGameCenterTicket() == tickets) Assert.Matches("^\\d+$", Player.Label(Dig + "ground/g" + g + "/num"));
                }
                Assert.Contains(data.GetGameCenterTicket() - tickets, new[] { 5, 10, 15, 20 });
                // The counter reads :1/3 after the first chest.
                Assert.Equal(":1/3", Player.Label(Dig + "digChestCountlab"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                player.Click(Dig + "returnbtn");
                Assert.NotNull(Engine.Find(Menu + "btnShow"));

                const string Bead = Panels + "Panel_FiveColorBead/";
                OpenArcade(player, 152);
                // Gold set to 30: one press at 20 leaves 10 and b0 shows one of five sprites; the
                // next press with 10 is refused with k8184 and gold stays 10.
                data.ChangeGold(30 - data.GetGold());
                player.Click(Bead + "playgame/b0", 30);
                Assert.Equal(10, data.GetGold());
                Assert.Contains(Engine.Find(Bead + "playgame/b0").GetComponent<UISprite>().spriteName, new[] { "a", "b", "c", "d", "e" });
                player.Click(Bead + "playgame/b1", 30);
                Assert.Equal(10, data.GetGold());
                Assert.Equal("k8184", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnCancel");
                player.Click(Bead + "playgame/returnbtn");
                Assert.NotNull(Engine.Find(Menu + "btnShow"));
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

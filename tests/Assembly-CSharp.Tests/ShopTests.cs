using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Issue 12: the mall, lotteries, gifts, arcade, exchanges, achievements, gym puzzles and the profile,
    /// played from the Play scene's main menu as the host plays them.</summary>
    public class ShopTests
    {
        const string Panels = "UI Root/panels/";
        const string Menu = Panels + "Panel_Main/";
        const string Mall = Panels + "panel_Mall/";

        static void Dump(GameObject g, string indent = "")
        {
            Console.WriteLine(indent + g.name + (g.activeSelf ? "" : " (off)") + " " + string.Join(",", g.GetComponents<Component>().Select(c => c.GetType().Name)));
            foreach (Transform t in g.transform) Dump(t.gameObject, indent + "  ");
        }

        /// <summary>The active copy of a row template under a table (inactive copies of other groups share its name).</summary>
        static GameObject Row(string table, int index = 0)
        {
            return Engine.Find(table).transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).ElementAt(index).gameObject;
        }

        static void Click(Player player, GameObject go, int frames = 5)
        {
            UICamera.Notify(go, "OnClick", null);
            player.Frames(frames);
        }

        [Fact]
        public void E1_TheMallSellsForGoldAndDiamondsAndRefusesTooLittleMoney()
        {
            using (var player = new Player())
            {
                player.Play(d => { d.ChangeGold(300 - d.GetGold()); d.ChangeDiamond(150 - d.GetDiamond()); });
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList0");
                player.Click(Mall + "btn_CheapGoods");
                UIMallItem potion = Row(Mall + "item_table2").GetComponent<UIMallItem>();
                Assert.Equal("200", potion.lab_forDiamond.text);
                Click(player, potion.btn_buy);
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 10);
                Assert.Equal(100, data.GetGold());
                Assert.Equal(1, data.GetItemAmount(3005, false));
                Assert.Equal("item_3005", Player.Label(Panels + "Panel_GetAwards/root/CloneUi(Clone)/lab_Name"));
                // 100 gold left: refused with a tip, nothing bought
                Click(player, potion.btn_buy);
                Assert.Equal("k8230", Player.Label(Panels + "Panel_GetAwards/root/prefTipsPanel(Clone)/lab_Content"));
                Assert.Equal(100, data.GetGold());
                Assert.Equal(1, data.GetItemAmount(3005, false));

                // a gift package is paid in diamonds and used at once: its gold is shown after the confirmation
                player.Click(Mall + "btn_SuperGiftPackage");
                Click(player, Row(Mall + "item_table").GetComponent<UIMallItem>().btn_buy);
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 10);
                Assert.Equal(50, data.GetDiamond());
                Assert.Equal(10100, data.GetGold());
                Assert.Equal(0, data.GetItemAmount(3040, false));
                Assert.Equal("k4004", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept", 10);
                Assert.Contains(Engine.Find(Panels + "Panel_GetAwards/root").GetComponentsInChildren<AwardsItem>(true), a => a.GetComponentInChildren<UILabel>().text == "k80001");
                player.Click(Mall + "btn_back");
                Assert.Null(Engine.Find(Panels + "panel_Mall"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E2_E3_ARealMoneyPackEndsUnpaidAndTimeLimitedGoodsAreOver()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeDiamond(150 - d.GetDiamond()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                // the money bar's diamond button opens the mall on the diamond packs
                UISingleton<Panel_Money>.Instance.Show(true);
                player.Click(Panels + "Panel_Money/root/diamond/btnToBuyDiamond", 10);
                UIMallItem pack = Row(Mall + "item_table4").GetComponent<UIMallItem>();
                Assert.Equal("$0.99", pack.lab_forDiamond.text);
                Click(player, pack.btn_buy);
                player.Click(Mall + "tipsPanel_Buy/tipsPanel_Buy_Confirm", 0);
                Assert.Equal("k900043", Player.Label(Mall + "panel_Mask/lab_mask"));
                player.Frames(10);
                Assert.Equal("User canceled.", Player.Label(Mall + "panel_Mask/lab_mask"));
                player.Frames(40);
                Assert.Null(Engine.Find(Mall + "panel_Mask"));
                Assert.Equal(150, data.GetDiamond());
                Assert.False(data.recharged);

                // the time-limited goods: their end (2018-10-11) has passed, so the buy button is disabled
                player.Click(Mall + "btn_CheapGoods");
                player.Click(Mall + "btn_Selected4", 60);
                UIMallItem offer = Row(Mall + "item_table").GetComponent<UIMallItem>();
                Assert.Equal("226", offer.btn_buy.GetComponent<UISprite>().spriteName);
                Assert.False(offer.btn_buy.GetComponent<Collider>().enabled);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void E4_LotteryDrawsPayGiveAwardsAndTheFirstOfEachKindIsFree()
        {
            using (var player = new Player())
            {
                player.Play(d => { d.ChangeGold(100000 - d.GetGold()); d.ChangeDiamond(1000 - d.GetDiamond()); });
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Lot = Panels + "Panel_lottery/";
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList4");
                Assert.NotNull(Engine.Find(Lot + "root/btn_gold_one/gold_one_free"));
                player.Click(Lot + "root/btn_gold_one", 20);
                Assert.Equal(100000, data.GetGold());
                Assert.False(data.CoinLotteryForFree);
                Assert.NotEqual("", Engine.Find(Lot + "root2/pan1/litem_pan1").GetComponent<LotteryItem>().GetComponentInChildren<UILabel>(true).text);
                player.Click(Lot + "root2/pan1/btn_pan1_again", 20);
                Assert.Equal(90000, data.GetGold());
                Assert.InRange(data.GetItemAmount(3005, false), 2, 10);
                player.Click(Lot + "root2/btn_back");
                Assert.NotNull(Engine.Find(Lot + "root/btn_gold_one/gold_one_pay"));

                Assert.NotNull(Engine.Find(Lot + "root/btn_diamond_one/diamond_one_free"));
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
                Assert.Equal("k8229", Player.Label(Panels + "Panel_GetAwards/root/prefTipsPanel(Clone)/lab_Content"));
                Assert.Null(Engine.Find(Lot + "root2"));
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
                UnityEngine.Random.InitState(7);
                LotteryManager.Instance.GetLotteryAward(4)[0].weight = 0;   // no rare prize but through the pity weight
                const string Lot = Panels + "Panel_lottery/";
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList4");
                Func<int> rares = () => Engine.Find(Panels + "Panel_lottery").GetComponentsInChildren<ParticleSystem>().Count(p => p.name.StartsWith("psList2"));

                player.Click(Lot + "root/btn_diamond_ten", 30);
                Assert.Equal(0, rares());
                Assert.Equal(30, data.GetItemAmount(3005, false));
                player.Click(Lot + "root2/pan2/btn_pan2_again", 30);
                Assert.Equal(0, data.GetDiamond());
                Assert.InRange(rares(), 1, 10);
                Assert.Equal(10, (data.GetItemAmount(3005, false) - 30) / 3 + rares());
            }
        }

        [Fact]
        public void E10_ABadgeEarnsAnAchievementThatIsClaimedOnceAndItsPointsOpenAChestOnce()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeGold(-d.GetGold()));
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Achi = Panels + "Panel_Achievement/";
                data.AddItem(new ItemData { hashId = 3029, amount = 1 });   // a gym badge
                player.Frames(10);
                Assert.Equal("achi_5101", Player.Label(Panels + "Panel_AchievementTip/lName"));
                Assert.NotNull(Engine.Find(Menu + "achiMark"));
                player.Frames(60);
                Assert.Null(Engine.Find(Panels + "Panel_AchievementTip"));

                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "verList2");
                player.Click(Achi + "fightBtn");
                AchievementItem[] rows = Engine.Find(Achi + "uiGrid").GetComponentsInChildren<AchievementItem>();
                Assert.Equal(new[] { "1/1", "1/8" }, rows.Select(r => r.GetComponentsInChildren<UILabel>()[2].text));
                Click(player, rows[0].transform.Find("btnGet").gameObject);
                Assert.Equal(1500, data.achiPoint);
                Assert.Equal(1000, data.GetGold());
                Assert.Equal("1500", Player.Label(Achi + "achiLabel"));
                Assert.Null(Engine.Find(Achi + "uiGrid").GetComponentsInChildren<AchievementItem>().Select(r => r.transform.Find("btnGet")).FirstOrDefault(b => b != null && b.gameObject.activeSelf));

                player.Click(Achi + "box/Sprite1");
                Assert.Equal(3000, data.GetGold());
                Assert.Equal("A2", Engine.Find(Achi + "box/Sprite1").GetComponent<UISprite>().spriteName);
                player.Click(Achi + "box/Sprite1");
                player.Click(Achi + "box/Sprite2");
                Assert.Equal(3000, data.GetGold());

                // closed and opened again, the claimed achievement cannot be claimed twice
                player.Click(Achi + "closeBtn");
                player.Click(Menu + "verList2");
                player.Click(Achi + "fightBtn");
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
                Assert.Equal("1", Player.Label(Pro + "haveBadgeCount"));
                Assert.Equal(data.GetPokemonSize().ToString(), Player.Label(Pro + "havePokeAmount"));
                Assert.Matches("^\\d\\d:\\d\\d$", Player.Label(Pro + "playeTime"));

                player.Click(Pro + "badgeViewBtn");
                UIBadgeItem[] badges = Engine.Find(Pro + "badge/badgeSV/table").GetComponentsInChildren<UIBadgeItem>();
                Assert.Equal(8, badges.Length);
                Assert.Equal(new[] { true, false }, badges.Take(2).Select(b => b.texIcon.color == Color.white));
                player.Click(Pro + "badge/badgeCloseBtn");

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

        /// <summary>What stepping up to a game-centre machine does (MapManager.GameCenterPlay on the machine's tile).</summary>
        static void OpenArcade(Player player, GameUIType game)
        {
            typeof(MapManager).GetMethod("OpenGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(MapManager.Instance, new object[] { game });
            player.Frames(10);
        }

        [Fact]
        public void E8_TheSlotMachineTakesItsPricePaysTicketsOnThreeEqualSymbolsAndGivesTheControlsBack()
        {
            using (var player = new Player())
            {
                player.Play(d => d.ChangeGold(1000 - d.GetGold()));
                GameData data = DataManager.I.currData;
                int tickets = data.GetGameCenterTicket();
                Debug.exceptions.Clear();
                UnityEngine.Random.InitState(3);
                const string Slot = Panels + "Panel_SlotMachine/";
                OpenArcade(player, GameUIType.Panel_SlotMachine);
                Assert.Null(Engine.Find(Panels + "Panel_Main"));
                // the third machine: 200 gold a play, three equal symbols 65 times in 100
                int plays = 0;
                while (data.GetGameCenterTicket() == tickets)
                {
                    player.Click(Slot + "playgame/door2/btn", 1);
                    Assert.Equal(1000 - 200 * ++plays, data.GetGold());
                    player.Frames(400);
                }
                int won = data.GetGameCenterTicket() - tickets;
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
                Assert.Null(Engine.Find(Panels + "Panel_SlotMachine"));
                Assert.NotNull(Engine.Find(Menu + "btnShow"));
                // the controls are locked again by the next game, and given back when it ends
                OpenArcade(player, GameUIType.Panel_SlotMachine);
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
                player.Play(d => { d.ChangeGCTicket(50 - d.GetGameCenterTicket()); d.ChangeGold(-d.GetGold()); });
                GameData data = DataManager.I.currData;
                Debug.exceptions.Clear();
                const string Ex = Panels + "Panel_ExChangeReward/";
                UIDialogMenu.openFunctionUI(FunctionUIs.ExChangeReward);   // the game-centre clerk's "exchange" answer
                player.Frames(10);
                GameCenterAwardItem[] rows = Engine.Find(Ex + "uiGrid").GetComponentsInChildren<GameCenterAwardItem>();
                Assert.Equal(new[] { "k80001", "k80003", "item_3005" }, rows.Select(r => r.awardData.awardName));
                Assert.Equal("50", Player.Label(Ex + "ticketLabel"));
                Click(player, rows[0].transform.Find("exchangeBtn").gameObject);
                Assert.Equal(5000, data.GetGold());
                Click(player, rows[2].transform.Find("exchangeBtn").gameObject);
                Assert.Equal(2, data.GetItemAmount(3005, false));
                Assert.Equal("10", Player.Label(Ex + "ticketLabel"));
                // 10 tickets left: the 20-ticket diamonds are greyed and cannot be had
                Assert.Equal(Color.black, rows[1].transform.Find("exchangeBtn/exchangeBack").GetComponent<UISprite>().color);
                Click(player, rows[1].transform.Find("exchangeBtn").gameObject);
                Assert.Equal(10, data.GetGameCenterTicket());
                player.Click(Ex + "closeBtn");
                Assert.Null(Engine.Find(Panels + "Panel_ExChangeReward"));
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

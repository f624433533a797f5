/*
 * Plays the copy-boss dungeon, the celestial monster, the chaos battle and the fight club through
 * the game's own UI on a Player. Player.Play receives a GameData setup action before the save
 * loads. Setup helpers give the hero strong Pokemon and, through InTown, a start position facing
 * an event tile that AtTile triggers with the A button. FightToTheEnd then fights by clicking
 * skills. Results are read back from GameData (gold, diamonds, tickets, flags), from the
 * singletons BattleMgr, PokemonChoasBattleMgr and FightClubDataMgr, and from panel labels. Fight
 * club and ticket tests start a TestServer for the network time, and Until runs frames until it
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>B7-B10: the celestial monster, the chaos battle, the copy-boss dungeon and the fight club, opened as the
    /// game opens them (main menu, map event, function NPC) and fought through BattleMgr to their results.</summary>
    public class ArenaTests
    {
        const string Panels = "UI Root/panels/";
        const string Menu = Panels + "Panel_Main/";
        const string Boss = Panels + "Panel_CopyBoss/root/";
        /// <summary>
        /// The battle panel is a root object, not under UI Root/panels.
        /// </summary>
        const string Fight = "Panel_Fighting/";

        /// <summary>A hero with a strong Pokemon who has opened the first copy-boss stage.</summary>
        static void Hero(GameData d)
        {
            d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(100));
            // Stage index 0 is the first stage, the index isPassToBattleInBossCopyList holds after
            // a win.
            d.kaiqiSuoyinList.Add(0);
            d.isTheFirstEnterFuben = false;
        }

        /// <summary>A hero whose Pokemon burn grass: three of level 100 with a fire skill.</summary>
        static void FireHero(GameData d)
        {
            for (int i = 0; i < 3; i++)
            {
                PokemonData pd = PokemonMgr.Instance.GetPokemonDataInDB(10006).RandomPokemon(100);
                // Each Pokemon's equipped skills are replaced by skill 1102 alone, so
                // FightToTheEnd's first-skill click always uses it.
                pd.skillEquiped = new List<SkillData> { SkillDataMgr.Instance.GetData(1102).GetSkillData() };
                d.CapturePokemon(pd);
            }
        }

        /// <summary>Clicks the first skill each turn, and sends in the next Pokemon after a faint, until the win or
        /// lose panel (or the chaos battle's result) shows.</summary>
        static void FightToTheEnd(Player player)
        {
            // The battle's opening gets 400 frames before any panel is read.
            player.Frames(400);
            int dead = 0;
            // At most 60 turns run. Each turn is a skill click followed by 400 frames; a faint
            // adds a switch followed by 300 frames.
            for (int turn = 0; turn < 60; turn++)
            {
                if (Engine.Find(Fight + "winPanel") != null || Engine.Find(Fight + "losePanel") != null) return;
                if (Engine.Find(Panels + "Panel_PokemonChoasBattleResult") != null) return;
                List<BattlePkm> mine = BattlePkm.GetAllPkms(true);
                // dead counts the faints already answered. Each turn answers at most one new faint
                // by sending in child 0 of elvesPanel, so two faints in one turn take two turns.
                if (mine.FindAll(p => p.deaded).Count > dead)
                {
                    dead++;
                    player.Click(Fight + "selectPanel/selNodes1");
                    player.Click(Fight + "selectPanel/elvesPanel/0", 300);
                }
                player.Click(Fight + "selectPanel/selNodes2");
                player.Click(Fight + "selectPanel/skillPanel/0", 400);
            }
            Assert.Fail("the battle did not end");
        }

        static void OpenCopyBoss(Player player)
        {
            // btnShow opens the menu list; its verList7 entry must open the copy-boss panel.
            player.Click(Menu + "btnShow", 30);
            player.Click(Menu + "verList7");
            Assert.True(Engine.Find(Panels + "Panel_CopyBoss") != null);
        }

        [Fact]
        public void B9_ACopyBossFightSpendsATicketAndTheWinPaysAndClearsTheStage()
        {
            using (var player = new Player())
            {
                player.Play(Hero);
                GameData d = DataManager.I.currData;
                OpenCopyBoss(player);
                // The panel shows 10/10 tickets. Entering costs one ticket (ruchangCount 9) and
                // starts a CopyBoss battle.
                Assert.Equal("10/10", Player.Label(Boss + "lab_ruchang"));
                Assert.Equal("pkm_10160", Player.Label(Boss + "lab_pokemonName"));
                int gold = d.GetGold();
                player.Click(Boss + "enterBtn", 10);
                Assert.Equal(9, d.ruchangCount);
                Assert.Equal(BattleMode.CopyBoss, MonoSingleton<BattleMgr>.Instance.mode);
                FightToTheEnd(player);
                player.Click(Fight + "winPanel/btnWin", 300);
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                // The win pays 500 gold and adds stage 0 to the cleared list.
                Assert.Equal(gold + 500, d.GetGold());
                Assert.Contains(0, d.isPassToBattleInBossCopyList);
                // the first clear's card, then the panel the battle hid, with its return to the map
                player.Click(Panels + "Panel_GetCeleMonsterData/root/btnAccept", 30);
                player.Click(Boss + "returnBtn", 30);
                Assert.True(Engine.Find(Menu + "btnShow") != null, "back to the menu it was opened from");
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B7_TheLastBlowMessageFadesAfterThePlayersNextChoice()
        {
            using (var player = new Player())
            {
                // FireHero and InTown at x 128 put three level-100 fire Pokemon in front of the
                // celestial monster.
                player.Play(d => { FireHero(d); InTown(d, 128); });
                AtTile(player, 128);
                player.Click(Panels + "Panel_CelestialMonstersChallange/btnChallange", 10);
                player.Frames(400);
                Panel_Fighting.Instance.ShowDieingMessage();   // as the machine monster's turn-15 skill 1160 (BattlePlayer.ApplySkill_1160)
                Assert.NotNull(Engine.Find(Fight + "dieingMessage"));
                player.Click(Fight + "selectPanel/selNodes2");
                player.Click(Fight + "selectPanel/skillPanel/0", 250);   // a skill within the 5 s, then past the fade
                // After the player's next skill and 250 frames, the last-blow message object is
                // gone.
                Assert.Null(Engine.Find(Fight + "dieingMessage"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B7_BeatingTheWoodCelestialMonsterCatchesIt()
        {
            using (var player = new Player())
            {
                player.Play(d => { FireHero(d); InTown(d, 128); });
                GameData d = DataManager.I.currData;
                AtTile(player, 128);   // the town's tile 68
                Assert.Equal("pkm_10073", Player.Label(Panels + "Panel_CelestialMonstersChallange/labName"));
                player.Click(Panels + "Panel_CelestialMonstersChallange/btnChallange", 10);
                Assert.Equal(BattleMode.GodMonster, MonoSingleton<BattleMgr>.Instance.mode);
                // The enemy starts with 2500 health.
                Assert.Equal(2500, (int)BattlePkm.GetAllPkms(false)[0].health);
                FightToTheEnd(player);
                player.Click(Fight + "winPanel/btnWin", 300);
                // Only after the card is accepted is the battle over and the monster owned.
                player.Click(Panels + "Panel_GetCeleMonsterData/root/btnAccept", 300);
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.True(d.isChallangeWoodCelestialMonster);
                Assert.True(d.IsHavePkms(new[] { CeleMonCahllange.WoodId }));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>The hero in the town, just above the A-button tile at x, 76 (68 the celestial monster at 128,
        /// 80 the chaos battle at 132), facing it.</summary>
        static void InTown(GameData d, int x)
        {
            // y 77 is one tile above the event row 76, so facing down looks at the event tile.
            d.areaType = GameAreaType.WO_T1; d.x = x; d.y = 77; d.direction = RoleDir.down;
            HandleLoadScene.bLoadSave = true;
        }

        /// <summary>The map's A button (Panel_Control) facing the tile.</summary>
        static void AtTile(Player player, int x)
        {
            // The position is checked before A is pressed, so a wrong start fails here and not at
            // a missing panel.
            Assert.Equal(new[] { x, 77 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
            player.Click(Panels + "Panel_Control/btnA", 10);
        }

        /// <summary>The chaos-battle event (MapManager.OpenPokemonChoasBattle, the town's tile 80).</summary>
        static void OpenChaosBattle(Player player) { AtTile(player, 132); }

        const string Chaos = Panels + "Panel_PokemonChoasBattleStart/";

        static void ThreeStrong(GameData d)
        {
            // Three Pokemon of 10160 at level 60. The B8 refusal test lowers one of them to 59.
            for (int i = 0; i < 3; i++) d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(60));
        }

        [Fact]
        public void B8_AChaosBattleWinCountsTheStreakAndPaysItsReward()
        {
            using (var player = new Player())
            {
                player.Play(d => { ThreeStrong(d); InTown(d, 132); });
                GameData d = DataManager.I.currData;
                OpenChaosBattle(player);
                // gotoChoasbattleBtn, followed by 90 frames, must lead to the UI3 page with its
                // start button.
                player.Click(Chaos + "UI1/gotoChoasbattleBtn", 90);
                Assert.NotNull(Engine.Find(Chaos + "UI3/battleStartBtn"));
                int gold = d.GetGold();
                player.Click(Chaos + "UI3/battleStartBtn", 10);
                Assert.Equal(BattleMode.BigChaosFight, MonoSingleton<BattleMgr>.Instance.mode);
                FightToTheEnd(player);
                // The result panel shows a streak of 1. After OK, the streak is 1 in both the
                // manager and GameData, 1000 gold is paid, and the start page is shown again.
                Assert.Equal("1", Player.Label(Panels + "Panel_PokemonChoasBattleResult/winRoot/labVictory"));
                player.Click(Panels + "Panel_PokemonChoasBattleResult/btnOK", 300);
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.Equal(1, MonoSingleton<PokemonChoasBattleMgr>.Instance.victory);
                Assert.Equal(1, d.PokemonChoasBattleVictoried);
                Assert.Equal(gold + 1000, d.GetGold());
                Assert.NotNull(Engine.Find(Chaos + "UI3/battleStartBtn"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B9_SweepNeedsAClearedStageATicketAndASweepTicket_DiamondsRefillTheTickets()
        {
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    Hero(d);
                    // Stage 0 is already cleared, with one sweep item 3168, one ticket and 5
                    // diamonds.
                    d.isPassToBattleInBossCopyList.Add(0);
                    d.UpdateItemAmount(3168, 1);
                    d.ruchangCount = 1;
                    d.ChangeDiamond(5);
                });
                GameData gd = DataManager.I.currData;
                OpenCopyBoss(player);
                Assert.Equal("1", Player.Label(Boss + "lab_saodang"));
                int gold = gd.GetGold(), diamonds = gd.GetDiamond();
                // A sweep fights no battle: it uses the ticket and the sweep item and pays the
                // stage's 500 gold.
                player.Click(Boss + "cleanBtn");
                Assert.Equal(0, gd.ruchangCount);
                Assert.Equal(0, gd.GetItemAmount(3168));
                Assert.Equal(gold + 500, gd.GetGold());
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);

                // With neither left, a sweep is refused with box k1820.
                player.Click(Boss + "cleanBtn");
                Assert.Equal("k1820", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                // Entering with 0 tickets asks k1817; accepting refills to 10 tickets for 5
                // diamonds and starts no battle.
                player.Click(Boss + "enterBtn");
                Assert.Equal("k1817", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                Assert.Equal(10, gd.ruchangCount);
                Assert.Equal(diamonds - 5, gd.GetDiamond());
                Assert.Equal("10/10", Player.Label(Boss + "lab_ruchang"));
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                // Returning destroys the panel and clears Panel_CopyBoss.Instance.
                player.Click(Boss + "returnBtn");
                Assert.Null(Engine.Find(Panels + "Panel_CopyBoss"));
                Assert.Null(Panel_CopyBoss.Instance);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B8_TheChaosBattleNeedsThreeLevel60_RerollsCostGoldByStreakOrDiamonds_QuittingEndsTheStreak()
        {
            using (var player = new Player())
            {
                // The Pokemon at index 2 is at level 59, and the streak is set to 2 before the
                // panel opens.
                player.Play(d => { ThreeStrong(d); d.GetPokemon(2).lv = 59; InTown(d, 132); });
                GameData gd = DataManager.I.currData;
                MonoSingleton<PokemonChoasBattleMgr>.Instance.victory = 2;
                OpenChaosBattle(player);
                player.Click(Chaos + "UI1/gotoChoasbattleBtn", 90);
                // Opening with a Pokemon below 60 is refused with k5207.
                Assert.Equal("k5207", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");

                gd.GetPokemon(2).lv = 60;
                gd.ChangeGold(600);
                gd.ChangeDiamond(10);
                int gold = gd.GetGold(), diamonds = gd.GetDiamond();
                player.Click(Chaos + "UI1/gotoChoasbattleBtn", 90);
                // With a streak of 2, the gold reroll costs 600.
                Assert.Equal("600", Player.Label(Chaos + "UI3/goldRefreshBtn/labGold"));
                player.Click(Chaos + "UI3/goldRefreshBtn");
                Assert.Equal(gold - 600, gd.GetGold());
                // The diamond reroll costs 10 diamonds and no gold.
                player.Click(Chaos + "UI3/diamondRefreshBtn");
                Assert.Equal(diamonds - 10, gd.GetDiamond());
                Assert.Equal(gold - 600, gd.GetGold());

                // Closing asks k5208. Accepting ends the streak (victory 0) and removes the panel.
                player.Click(Chaos + "UI3/closeBtn");
                Assert.Equal("k5208", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                Assert.Equal(0, MonoSingleton<PokemonChoasBattleMgr>.Instance.victory);
                Assert.Null(Engine.Find(Panels + "Panel_PokemonChoasBattleStart"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Frames until the answer of the time server (each lasts its real time while the request is pending).</summary>
        static void Until(Player player, Func<bool> done, string what)
        {
            // At most 400 frames run, without sleeping between them.
            for (int i = 0; i < 400 && !done(); i++) player.Frames(1);
            Assert.True(done(), what);
        }

        const string Club = Panels + "pnl_fightClub/";

        /// <summary>The clerk's "fight club" function (FunctionOpen), then the network time.</summary>
        static void OpenFightClub(Player player)
        {
            UIDialogMenu.openFunctionUI(FunctionUIs.FightClub);
            // The club is ready when MapManager.date is no longer -1, its btnBack shows and its
            // connectOBJ is gone.
            Until(player, () => MapManager.Instance.date != -1 && Engine.Find(Club + "btnBack") != null && Engine.Find(Club + "connectOBJ") == null,
                "the fight club's network time");
        }

        [Fact]
        public void B10_AClubTrainersTeamDrawsFromAllItsCandidates()
        {
            using (var player = new Player())
            {
                player.Play(Hero);
                FightClubDataMgr fc = MonoSingleton<FightClubDataMgr>.Instance;
                fc.InitList();
                var seen = new HashSet<int>();
                for (int i = 0; i < 60; i++) seen.UnionWith(fc.GetNpcPkm()[0]);   // npc_fc_1: one of 5001, 5002
                Assert.Equal(new HashSet<int> { 5001, 5002 }, seen);
            }
        }

        [Fact]
        public void B10_AFightClubRunBeatsTheDaysTrainersAndPaysTheTrophy()
        {
            using (new TestServer())
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    Hero(d);
                    d.mapType = MapAreaType.TM_Fighting; d.areaType = GameAreaType.FT_T1_H4_L1;   // the club's lobby
                    d.x = 156; d.y = 185; d.direction = RoleDir.up;
                    HandleLoadScene.bLoadSave = true;
                });
                GameData gd = DataManager.I.currData;
                OpenFightClub(player);
                // Level 1 shows its number, while level 2 shows the lock2 icon.
                Assert.Equal("[b]1[/b]", Player.Label(Club + "root/lvBtn1/labNum"));
                Assert.Equal("lock2", Engine.Find(Club + "root/lvBtn2/spIcon").GetComponent<UISprite>().spriteName);
                player.Click(Club + "root/lvBtn1");
                Assert.Equal("k1824", Player.Label(Club + "cdTip/tipLabel"));
                int gold = gd.GetGold();
                player.Click(Club + "cdTip/tipClick", 200);
                // Entering at this point takes no gold, and the run starts at level 1.
                Assert.Equal(gold, gd.GetGold());
                Assert.True(gd.FightClub.InFight);
                Assert.Equal(1, gd.FightClub.inLV);
                Assert.False(gd.FightClub.fightSucces);

                // today's trainers (by the weekday of the network time) stand in the club; each is talked to and beaten
                List<string> today = new List<string>();
                FightClubDataMgr fc = MonoSingleton<FightClubDataMgr>.Instance;
                // FightClubDatetime(i) lists the dates on which trainer npc_fc_(i+1) appears; the
                // trainers whose list holds MapManager.date are today's, in order.
                for (int i = 0; i < 6; i++)
                    if (fc.FightClubDatetime(i).Contains(MapManager.Instance.date)) today.Add("npc_fc_" + (i + 1));
                Assert.Equal(today, gd.FightClub.npcList.ConvertAll(n => n.key));
                foreach (string key in today)
                {
                    NPCBase npc = Array.Find(UnityEngine.Object.FindObjectsOfType<NPCBase>(), n => n.nameKey == key);
                    Assert.True(npc != null, key + " stands in the club");
                    // AfterFight starts the battle with that NPC. After the win, its battle state
                    // is DoNotBattle.
                    FightTalk.Instance.AfterFight(npc);
                    FightToTheEnd(player);
                    player.Click(Fight + "winPanel/btnWin", 300);
                    Assert.Equal(NPCBattleState.DoNotBattle, npc.loadData.battleState);
                }
                Assert.True(gd.FightClub.fightSucces);
                // Beating every trainer of level 1 opens level 2 and gives 10 of item 3169.
                Assert.Equal(2, gd.FightClub.maxLayer);
                Assert.Equal(10, gd.GetItemAmount(3169));
                OpenFightClub(player);
                Assert.Equal("[b]2[/b]", Player.Label(Club + "root/lvBtn2/labNum"));
                player.Click(Club + "btnExchange", 30);
                Assert.Equal("[b]10", Player.Label(Panels + "Panel_FC_Exchange/root/lab_Amount"));   // the coins buy the prizes
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B9_TicketsComeBackOneEach600SecondsOfNetworkTimeUpToTen()
        {
            using (new TestServer())
            using (var player = new Player())
            {
                player.Play(d => { Hero(d); d.isPassToBattleInBossCopyList.Add(0); d.UpdateItemAmount(3168, 3); });
                GameData gd = DataManager.I.currData;
                OpenCopyBoss(player);
                for (int i = 0; i < 3; i++) player.Click(Boss + "cleanBtn");
                Assert.Equal(7, gd.ruchangCount);
                // Counting starts only once the network time has cleared isTheFirstUseRuchang; 60
                // more frames alone add no ticket.
                Until(player, () => !gd.isTheFirstUseRuchang, "the network time starts the count");
                player.Frames(60);
                Assert.Equal(7, gd.ruchangCount);

                // 1250 s at one ticket per 600 s gives 2 whole tickets, so 7 becomes 9. The
                // remaining 50 s is not enough for a third.
                gd.timeAtuoRuchang -= 1250;   // the network clock is 1250 s later than the last ticket
                // 31 frames are enough for the count to be updated.
                player.Frames(31);
                Assert.Equal(9, gd.ruchangCount);
                Assert.Equal("9/10", Player.Label(Boss + "lab_ruchang"));
                // 6000 s would be worth 10 tickets, but the count stops at 10.
                gd.timeAtuoRuchang -= 6000;
                player.Frames(31);
                Assert.Equal(10, gd.ruchangCount);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B10_ANewDayResetsTheEntries_OverThreeTheFeeIsAThousandEachUpTo5000_GivingUpARunCounts()
        {
            using (new TestServer())
            using (var player = new Player())
            {
                // Unix milliseconds times 10000 gives ticks counted from 1970. Subtracting
                // TicksPerDay (864,000,000,000) dates the last entry one day earlier.
                long today = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 10000;
                player.Play(d => { Hero(d); d.FightClubCount = 9; d.FightClubTime = (today - TimeSpan.TicksPerDay).ToString(); });
                GameData gd = DataManager.I.currData;
                OpenFightClub(player);
                // A last entry on an earlier day resets the count to 0.
                Assert.Equal(0, gd.FightClubCount);   // a new day

                gd.FightClubCount = 9;
                player.Click(Club + "root/lvBtn1");
                // With 9 entries the tip shows the 5000 cap. With 5 entries it shows 2000, which
                // matches a thousand for each entry over three.
                Assert.Contains("5000", Player.Label(Club + "cdTip/tipLabel"));
                player.Click(Club + "cdTip/closeTip");
                gd.FightClubCount = 5;
                // ChangeGold adds the difference, leaving exactly 1000 gold, less than the fee.
                // Paying is then refused with k4005, and no run starts.
                gd.ChangeGold(1000 - gd.GetGold());
                player.Click(Club + "root/lvBtn1");
                Assert.Contains("2000", Player.Label(Club + "cdTip/tipLabel"));
                player.Click(Club + "cdTip/tipClick");
                Assert.Equal("k4005", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                Assert.Equal(1000, gd.GetGold());
                Assert.False(gd.FightClub.InFight);

                gd.ChangeGold(2000);
                player.Click(Club + "root/lvBtn1");
                // With 3000 gold, paying the 2000 fee leaves 1000 and starts the run.
                player.Click(Club + "cdTip/tipClick", 200);
                Assert.Equal(1000, gd.GetGold());
                Assert.True(gd.FightClub.InFight);

                // the same day the unfinished run asks to go on; giving it up counts as an entry
                OpenFightClub(player);
                // Cancelling the offer to go on raises the count from 5 to 6 and marks the run as
                // ended with fightSucces true.
                Assert.Equal("k1823", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                player.Click(Panels + "pnl_confirmation/root/btnCancel");
                Assert.Equal(6, gd.FightClubCount);
                Assert.True(gd.FightClub.fightSucces);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

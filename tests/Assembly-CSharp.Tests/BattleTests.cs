/*
 * Exercises battles end to end. Each test builds a save through Player.Play, starts a
 * field-monster battle the way the grass does, then clicks the battle screen's buttons by path and
 * checks health, stat stages, status, the bag, party and panels. Wild and Mine read the first
 * Pokemon on each side, so they work only once both players have been added to BattleMgr. Every
 * played battle ends by asserting Debug.exceptions is empty. The last tests read BattleDataMgr's
 * element chart, stage scaling and capture odds directly, and check the attack boost that
 * StartBattle applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>B1-B6 battles: started through BattleMgr as the grass starts a wild battle (MapManager.CheckAreaBattle),
    /// played with the battle screen's buttons.</summary>
    public class BattleTests
    {
        /// <summary>
        /// Button paths are joined from these prefixes, so Select + "selNodes2" is
        /// "Panel_Fighting/selectPanel/selNodes2".
        /// </summary>
        const string Fight = "Panel_Fighting/";
        const string Select = Fight + "selectPanel/";
        /// <summary>
        /// Default AI id, passed to GenerateAIPlayer as a one-element list.
        /// </summary>
        const int WildAI = 1001;

        /// <summary>A new hero with the water starter at level 5 (as the novice guide gives it), and these skills.</summary>
        static Action<GameData> Starter(params int[] skills)
        {
            // Returns a delegate rather than acting at once, so it can be given straight to Play
            // or called inside another setup lambda, once or twice (B2, B4).
            return d =>
            {
                PokemonData pd = PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5);
                // With no ids the Pokemon keeps its rolled skills; with ids the list is cleared
                // first so skill panel index matches argument order: Starter(1094, 1072) puts 1094
                // at 0 and 1072 at 1.
                if (skills.Length > 0) pd.skillEquiped.Clear();
                foreach (int s in skills) pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(s).GetSkillData());
                d.CapturePokemon(pd);
            };
        }

        /// <summary>What the grass does when it rolls an encounter, then the frames the intro takes.</summary>
        static void StartWild(Player player, int aiId = WildAI)
        {
            // The self player is added before the AI player, and GetAllPkms(true) and
            // GetAllPkms(false) then pick each side.
            BattleMgr battleMgr = MonoSingleton<BattleMgr>.Instance;
            battleMgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
            battleMgr.AddPlayer(BattlePlayer.GenerateAIPlayer(new List<int> { aiId }, false, false));
            battleMgr.StartBattle(BattleMode.FieldMonster, FightSceneType.Default);
            // The intro needs these frames before the buttons respond; the assert makes a battle
            // that never started fail here rather than at a later click.
            player.Frames(300);
            Assert.True(battleMgr.battling);
        }

        static void UseSkill(Player player, int index)
        {
            // selNodes2 opens the skill list; the 400 frames after the pick let both sides' moves
            // of the turn play out.
            player.Click(Select + "selNodes2");
            player.Click(Select + "skillPanel/" + index, 400);
        }

        /// <summary>
        /// Either panel means the battle is over; both are checked because the same loop serves
        /// wins and losses.
        /// </summary>
        static bool Ended() { return Engine.Find(Fight + "winPanel") != null || Engine.Find(Fight + "losePanel") != null; }

        /// <summary>Uses the first skill each turn until the win or lose panel shows.</summary>
        static void FightToTheEnd(Player player)
        {
            // The 30-turn cap turns a battle that never ends into a failed assert instead of an
            // endless loop.
            for (int turn = 0; turn < 30 && !Ended(); turn++) UseSkill(player, 0);
            Assert.True(Ended(), "the battle did not end");
        }

        /// <summary>
        /// Both properties query the battle again on each access and hold nothing.
        /// </summary>
        static BattlePkm Wild { get { return BattlePkm.GetAllPkms(false)[0]; } }
        static BattlePkm Mine { get { return BattlePkm.GetAllPkms(true)[0]; } }

        [Fact]
        public void B1_ASkillDamagesTheWildPokemonAndItAnswers()
        {
            using (var player = new Player())
            {
                player.Play(Starter());
                StartWild(player);
                // HP is read before the turn so both drops can be compared after it.
                int wildHp = Wild.health, myHp = Mine.health;
                UseSkill(player, 0);
                Assert.True(Wild.health < wildHp, "the skill hit");
                Assert.True(Mine.health < myHp, "the wild Pokemon answered");
                Assert.Contains("Turn 1", Player.Label(Fight + "msgBoxPanel/mbScrollView/mbMsg"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B1_APokemonGuardedAgainstDropsLosesNoStageWhenTwoStatsAreLowered()
        {
            using (var player = new Player())
            {
                player.Play(Starter());
                StartWild(player);
                // Turning off canSubValue blocks lowering; both stats are lowered in one call to
                // check that the guard covers each stat in it, not just the first.
                Wild.GetModifyRanks().canSubValue = false;
                Wild.ModifyRanksAddValue(new ModifyRanks { ATK = -1, DEF = -1 });
                Assert.Equal(0, Wild.GetModifyRanks().ATK);
                Assert.Equal(0, Wild.GetModifyRanks().DEF);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B1_AStatusAndAStatBuffTakeEffect()
        {
            using (var player = new Player())
            {
                // Per the asserts below, skill 0 poisons the foe and skill 1 raises the user's ATK
                // by one stage.
                player.Play(Starter(1094, 1072));
                StartWild(player, 1002); // its skill changes no stat stage
                UseSkill(player, 0);
                Assert.Equal(AbnormalState.Poisoning, Wild.abnormal);
                UseSkill(player, 1);
                Assert.Equal(1, Mine.GetModifyRanks().ATK);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B1_ATwiceUsedSpeedBuffWearsOffBackToTheStageBeforeIt()
        {
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    PokemonData pd = PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(20);
                    pd.skillEquiped.Clear();
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1222).GetSkillData());
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1072).GetSkillData());
                    d.CapturePokemon(pd);
                });
                StartWild(player, 1002);
                // Starting at stage 1 instead of 0 shows that the buffs wear off back to the
                // earlier stage rather than to zero.
                Mine.GetModifyRanks().SPE = 1;
                UseSkill(player, 0);
                UseSkill(player, 0);
                // Each use of skill 0 adds two stages: 1 + 2 + 2 = 5.
                Assert.Equal(5, Mine.GetModifyRanks().SPE);
                // Skill 1 passes turns without touching speed; the loop stops at the first change
                // or turn 20, and the assert then requires a fall to 1 at once, not to 3.
                for (int turn = 3; turn <= 20 && Mine.GetModifyRanks().SPE == 5; turn++) UseSkill(player, 1);
                Assert.Equal(1, Mine.GetModifyRanks().SPE);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B1_TheSpeedBuffLastsSixTurnsThenWearsOff()
        {
            using (var player = new Player())
            {
                player.Play(d =>
                {
                    PokemonData pd = PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(20);
                    pd.skillEquiped.Clear();
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1222).GetSkillData());
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1072).GetSkillData());
                    d.CapturePokemon(pd);
                });
                StartWild(player, 1002);
                UseSkill(player, 0);
                // One use adds two stages from 0.
                Assert.Equal(2, Mine.GetModifyRanks().SPE);
                // Turns 2 to 5 use the ATK skill, so the speed stage must hold at 2 through them.
                for (int turn = 2; turn <= 5; turn++) UseSkill(player, 1);
                Assert.Equal(2, Mine.GetModifyRanks().SPE);
                // On the sixth turn counted from the buff, the stage returns to 0.
                UseSkill(player, 1);
                Assert.Equal(0, Mine.GetModifyRanks().SPE);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B2_ADiamondBallCatchesTheWildPokemonIntoTheParty()
        {
            using (var player = new Player())
            {
                // Two diamond balls go into the bag so the count after one throw can be checked.
                player.Play(d => { Starter()(d); d.UpdateItemAmount(3004, 2); });
                StartWild(player);
                // The species is taken before the throw and checked against the open record
                // afterwards.
                int species = Wild.hashId;
                // selNodes0 opens the ball list; the 600 frames cover the throw and catch.
                player.Click(Select + "selNodes0");
                player.Click(Select + "catchPanel/0", 600);
                GameData gd = DataManager.I.currData;
                Assert.Equal(1, gd.GetItemAmount(3004));
                // The starter plus the caught Pokemon.
                Assert.Equal(2, gd.GetPokemons().Count);
                Assert.Equal(2, gd.GetPokemonOpen(species).flag);
                player.Click("Panel_GetCeleMonsterData/root/btnAccept", 300); // the new Pokemon's card ends the battle
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.Equal("k8361", Player.Label("Panel_tutorial_Learner/root/sp_tipsBG/labTips")); // the first catch's tutorial
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B3_APotionHealsInBattleAndIsTakenFromTheBag()
        {
            using (var player = new Player())
            {
                // The starter is set to 5 HP so the potion has room to heal.
                player.Play(d => { Starter()(d); d.UpdateItemAmount(3005, 2); d.GetPokemon(0).hp = 5; });
                StartWild(player);
                int hp = Mine.health;
                player.Click(Select + "selNodes3");
                // The short wait lets the bag's confirm panel open before it is clicked.
                player.Click(Select + "recoverPanel/0", 30);
                player.Click("Backpack_SelectPanel/selectPanel/btnConfirm", 400);
                Assert.True(Mine.health > hp, "healed");
                // The expected amount is max HP minus the HP before healing, so the label proves a
                // heal to full: with 20 max and 5 before, it reads "recovered 15 HP.".
                Assert.Contains("pkm_10160 recovered " + (Mine.maxHealth - hp) + " HP.", Player.Label(Fight + "msgBoxPanel/mbScrollView/mbMsg")); // to full
                Assert.Equal(1, DataManager.I.currData.GetItemAmount(3005));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B4_AfterAFaintTheNextPokemonIsSentIn()
        {
            using (var player = new Player())
            {
                // Two starters so there is one to send in; the first at 1 HP faints from the wild
                // Pokemon's answer.
                player.Play(d => { Starter()(d); Starter()(d); d.GetPokemon(0).hp = 1; });
                StartWild(player);
                BattlePkm first = Mine;
                UseSkill(player, 0);
                Assert.True(first.deaded);
                // selNodes1 opens the party list, and its first entry is sent in.
                player.Click(Select + "selNodes1");
                player.Click(Select + "elvesPanel/0", 300);
                BattlePkm sent = BattlePkm.GetAllPkms(true, false, false)[0];
                Assert.NotSame(first, sent);
                Assert.True(sent.health > 0);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B5_RunningEndsAWildBattle()
        {
            using (var player = new Player())
            {
                player.Play(Starter());
                StartWild(player);
                // selNodes4 is the run button; with no trap it ends the wild battle.
                player.Click(Select + "selNodes4", 300);
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B5_RunningFailsWhileTrapped()
        {
            using (var player = new Player())
            {
                // the town's grass (area 58 of PokemonMgr.json) meets AI 1002, whose only skill, 1203, binds: 3 turns without escape
                player.Play(d => { Starter()(d); d.areaType = GameAreaType.WO_T1; d.x = 121; d.y = 62; HandleLoadScene.bLoadSave = true; });
                // i / 4 % 2 alternates four steps up and four down (i 0-3 up, 4-7 down), staying
                // on the grass until a battle starts or 60 steps pass.
                for (int i = 0; i < 60 && !MonoSingleton<BattleMgr>.Instance.battling; i++) Story.Steps(player, i / 4 % 2 == 0 ? RoleDir.up : RoleDir.down, 1);
                player.Frames(300);
                SkillData bind;
                Assert.True(Wild.GetSkill(1203, out bind), "the foe is AI 1002");
                // A turn is played first so the foe can use its binding skill before the run is
                // tried.
                UseSkill(player, 0);
                player.Click(Select + "selNodes4", 300);
                // Still battling after the run click means the escape was refused.
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.Contains("Can't escape!", Player.Label(Fight + "msgBoxPanel/mbScrollView/mbMsg"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B5_ARareWildPokemonFightsOrFlees()
        {
            using (var player = new Player())
            {
                player.Play(Starter(1072)); // a skill that does no damage: the wild one does not faint
                StartWild(player);
                MapManager.Instance.rare = true; // from the next turn on (the wild side chooses at a turn's start)
                // The roll is compared against this value; -1 makes fleeing fail.
                BattleDataMgr.runAWayNum = -1f; // its flee roll fails (failed balls raise this)
                UseSkill(player, 0);
                int myHp = Mine.health;
                UseSkill(player, 0);
                Assert.True(Mine.health < myHp, "it stayed and fought");
                BattleDataMgr.runAWayNum = 2f; // the wild side chooses at a turn's start: it flees the turn after next
                UseSkill(player, 0);
                UseSkill(player, 0);
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling, "it fled");
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B1_LosingShowsTheLosePanel()
        {
            using (var player = new Player())
            {
                // At 1 HP the starter faints to the wild Pokemon's first answer.
                player.Play(d => { Starter()(d); d.GetPokemon(0).hp = 1; });
                StartWild(player);
                UseSkill(player, 0);
                Assert.NotNull(Engine.Find(Fight + "losePanel"));
                player.Click(Fight + "losePanel/btnLose", 300);
                // Clicking the lose button tears down the fight scene.
                Assert.Null(FightScenes.Instance);
                player.Frames(300); // MapManager.ForceToBornPoint takes the hero to a born point and heals the team
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B6_WinningGivesExpALevelUpAndTheNewSkillOffer()
        {
            using (var player = new Player())
            {
                // Preset experience, so the win's reward takes the starter from level 5 to 6.
                player.Play(d => { Starter()(d); d.GetPokemon(0).exp = 90; });
                // Held as a reference so level and skills can be read after the battle ends.
                PokemonData starter = DataManager.I.currData.GetPokemon(0);
                UnityEngine.Random.InitState(1); // a battle the starter wins (it may lose one)
                StartWild(player);
                FightToTheEnd(player);
                Assert.NotNull(Engine.Find(Fight + "winPanel"));
                player.Click(Fight + "winPanel/btnWin", 60);
                Assert.Equal(6, (int)starter.lv);
                Assert.Equal("6", Player.Label("Panel_LevelUp/labNewLv"));
                player.Click("Panel_LevelUp/btnConfirm", 60);
                Assert.NotNull(Engine.Find("Panel_GetSkill"));
                // Accepting the offer equips skill 1072 and finishes the battle.
                player.Click("Panel_GetSkill/root/btn_OK", 200);
                Assert.False(MonoSingleton<BattleMgr>.Instance.battling);
                Assert.Contains(starter.skillEquiped, s => s.hashId == 1072);
                Assert.Empty(Debug.exceptions);
            }
        }
    
        // ---- the rules the jobs rest on ----

        [Fact]
        public void TheElementChartReadsAttackerAgainstDefender()
        {
            BattleDataMgr data = BattleDataMgr.Instance;
            // Init loads the chart before it is read.
            data.Init();
            // Order matters: water on fire gives 2, while fire on water gives 0.5.
            Assert.Equal(2f, data.GetBADS(BattleAttribute.WATER, BattleAttribute.FIRE));
            Assert.Equal(0.5f, data.GetBADS(BattleAttribute.FIRE, BattleAttribute.WATER));
            Assert.Equal(2f, data.GetBADS(BattleAttribute.FIRE, BattleAttribute.GRASS));
            Assert.Equal(0.5f, data.GetBADS(BattleAttribute.GRASS, BattleAttribute.FIRE));
            Assert.Equal(1f, data.GetBADS(BattleAttribute.GENERAL, BattleAttribute.WATER)); // ordinary skills: no element
        }

        [Fact]
        public void StatStagesScaleAndClampPerSide()
        {
            BattleDataMgr data = BattleDataMgr.Instance;
            // Stage 0 scales by 1, stage +1 by 1.5, and stage -2 by 0.5.
            Assert.Equal(1f, data.GetAbilityScale(0, true));
            Assert.Equal(1.5f, data.GetAbilityScale(1, true));
            Assert.Equal(0.5f, data.GetAbilityScale(-2, false));
            Assert.Equal(data.GetAbilityScale(4, true), data.GetAbilityScale(6, true)); // the player's side stops at +4
            Assert.Equal(data.GetAbilityScale(-4, false), data.GetAbilityScale(-6, false)); // the enemy's at -4
        }

        [Fact]
        public void ElementsAreImmuneToTheirStatusAndAStatusIsNotSetTwice()
        {
            using (var player = new Player())
            {
                player.Play();
                BattlePkm fire = BattlePkm.GeneratePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10004).RandomPokemon(5), true);
                BattlePkm water = BattlePkm.GeneratePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5), true);
                // Each Pokemon gets its own Init index before the status checks.
                fire.Init(0);
                water.Init(1);
                Assert.False(fire.CanToAbnormalState(AbnormalState.Burn));
                Assert.True(fire.CanToAbnormalState(AbnormalState.Frozen));
                Assert.False(water.CanToAbnormalState(AbnormalState.Frozen));
                Assert.True(water.CanToAbnormalState(AbnormalState.Burn));
                // Once a status is set, the same status cannot be applied again.
                water.SetAbnormalState(AbnormalState.Poisoning);
                Assert.False(water.CanToAbnormalState(AbnormalState.Poisoning));
            }
        }

        [Fact]
        public void CaptureOddsRiseAsHPFallsAndTheDiamondBallAlwaysCatches()
        {
            using (var player = new Player())
            {
                player.Play(Starter());
                StartWild(player);
                BattlePkm wild = Wild;
                BattleDataMgr data = BattleDataMgr.Instance;
                var normal = (PokemonBall)MonoSingleton<ItemMgr>.Instance.GetItem(3001);
                var diamond = (PokemonBall)MonoSingleton<ItemMgr>.Instance.GetItem(3004);
                float full = data.CaculateCaptureOdds(normal, wild);
                // The delta 1 - health leaves exactly 1 HP: with 18 HP the change is -17.
                wild.ChangeHealth(1 - wild.health);
                float weak = data.CaculateCaptureOdds(normal, wild);
                // A normal ball at full HP is neither certain to fail nor certain to catch, so the
                // rise at low HP can show.
                Assert.InRange(full, 0.01f, 0.99f);
                Assert.True(weak > full);
                Assert.Equal(1f, data.CaculateCaptureOdds(diamond, wild));
            }
        }

        [Fact]
        public void AttackBoostItemsRaiseOnlyThePlayersTeam()
        {
            using (var player = new Player())
            {
                player.Play(d => { Starter()(d); d.atkItemCount = 1; d.atksatkUp = 10; });
                BattleMgr mgr = MonoSingleton<BattleMgr>.Instance;
                mgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
                mgr.AddPlayer(BattlePlayer.GenerateAIPlayer(new List<int> { WildAI }, false, false));
                // Attack is read before StartBattle, which is where the boost is applied.
                int mine = Mine.GetPkmAbilty().attack, wild = Wild.GetPkmAbilty().attack;
                mgr.StartBattle(BattleMode.FieldMonster, FightSceneType.Default);
                Assert.Equal(mine + 10, Mine.GetPkmAbilty().attack);
                Assert.Equal(wild, Wild.GetPkmAbilty().attack);
                // Starting the battle uses up the stored boost item.
                Assert.Equal(0, DataManager.I.currData.atkItemCount);
            }
        }
    }
}

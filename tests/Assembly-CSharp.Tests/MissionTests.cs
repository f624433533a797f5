using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Q1-Q5 missions: the story steps, side quests, kill/catch templates, the Nami cave's daily trainers and the
    /// tutorials, played as the host plays them (host/Scenes, repo data: MissionDataMgr.txt, NPCAreaDatas.txt, DialogMgr.json).</summary>
    public class MissionTests
    {
        const string Panels = "UI Root/panels/";
        const string Dialog = Panels + "pnl_dialog/root/";
        const string Box = Panels + "pnl_confirmation/root/";
        const string Fight = "Panel_Fighting/";

        static Mission M(int id) { return MonoSingleton<MissionManager>.Instance.GetMission(id); }

        static void Starter(GameData d)
        {
            d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(20));
        }

        /// <summary>Play entered and the loading screen gone, the hero placed.</summary>
        static void Play(Player player, Action<GameData> data = null)
        {
            // bLoadSave is set after the caller's data changes, inside the same callback.
            player.Play(d => { if (data != null) data(d); HandleLoadScene.bLoadSave = true; });
            // This waits at most 300 frames for loading to end and does not fail if it has not.
            // The 5 further frames let the hero be placed.
            for (int i = 0; i < 300 && HandleLoadScene.bLoading; i++) player.Frames(1);
            player.Frames(5);
        }

        /// <summary>A saved game at that place, loaded: the hero stands there facing that way.</summary>
        static void PlayAt(Player player, GameAreaType area, int x, int y, RoleDir dir, Action<GameData> more = null)
        {
            Play(player, d =>
            {
                d.mapType = MapAreaType.TM_Wood;
                d.areaType = area; d.x = x; d.y = y; d.direction = dir;
                Starter(d);
                if (more != null) more(d);
                HandleLoadScene.bLoadSave = true;
            });
        }

        /// <summary>The A button; the dialog's text typed out.</summary>
        static void PressA(Player player) { player.Click(Panels + "Panel_Control/btnA", 60); }

        /// <summary>Taps the dialog on until it is closed.</summary>
        static void Next(Player player, int frames = 60)
        {
            // At most 20 taps are made, so a dialog that never closes does not hang the test.
            for (int i = 0; i < 20 && Engine.Find(Panels + "pnl_dialog/root") != null; i++) player.Click(Dialog + "btnNext", frames);
        }

        /// <summary>Clicks the task title of that mission in the NPC's list, then its dialog to the end (an NPC with one
        /// task and no function opens it straight away: then its dialog is already there).</summary>
        static void Task(Player player, int hashId)
        {
            GameObject list = Engine.Find(Dialog + "tabLeft");
            if (list != null)
            {
                // The task is found by its shown title, which must equal GetTitleWithUnderLine
                // exactly. The click goes straight to the label, and 60 frames let the task's
                // dialog open before Next taps it through.
                UIDialogTask task = Array.Find(list.GetComponentsInChildren<UIDialogTask>(),
                    t => t.GetComponentInChildren<UILabel>().text == M(hashId).GetTitleWithUnderLine());
                Assert.True(task != null, "no task " + hashId);
                UICamera.Notify(task.GetComponentInChildren<UILabel>().gameObject, "OnClick", null);
                player.Frames(60);
            }
            Next(player);
        }

        static void WinWild(Player player)
        {
            // Cleared before the players are added, so each call starts from an empty battle.
            BattlePkm.Clear();
            BattleMgr battleMgr = MonoSingleton<BattleMgr>.Instance;
            battleMgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
            // The opponent fields monster 1001.
            battleMgr.AddPlayer(BattlePlayer.GenerateAIPlayer(new List<int> { 1001 }, false, false));
            battleMgr.StartBattle(BattleMode.FieldMonster, FightSceneType.Default);
            // 300 frames let the battle open before the first turn.
            player.Frames(300);
            for (int turn = 0; turn < 60 && Engine.Find(Fight + "winPanel") == null; turn++)
            {
                // selNodes2 is missing while a turn plays out. Each of at most 60 rounds is either
                // a 30-frame wait or skill 0 with 400 frames to land.
                if (Engine.Find(Fight + "selectPanel/selNodes2") == null) { player.Frames(30); continue; }
                player.Click(Fight + "selectPanel/selNodes2");
                player.Click(Fight + "selectPanel/skillPanel/0", 400);
            }
            player.Click(Fight + "winPanel/btnWin", 200);
            // Up to five level-up boxes are confirmed, and the battle must be over afterwards.
            for (int i = 0; i < 5 && Engine.Find("Panel_LevelUp/btnConfirm") != null; i++) player.Click("Panel_LevelUp/btnConfirm", 100);
            Assert.False(battleMgr.battling);
        }

        [Fact]
        public void Q3_AKillAndACatchMissionCountUpAndAreHandedInForTheirAwards()
        {
            using (var player = new Player())
            {
                PlayAt(player, GameAreaType.WO_T1, 150, 49, RoleDir.up);
                GameData gd = DataManager.I.currData;
                PressA(player);
                // This is the speaker's name key with a colon appended.
                Assert.Equal("k10032:", Player.Label(Dialog + "leftRoot/labLeftName"));
                Task(player, 3101);
                PressA(player);
                Task(player, 3102);
                Assert.Equal((int)MissionState.UnFinished, M(3101).state);
                Assert.Equal((int)MissionState.UnFinished, M(3102).state);

                // 3101 needs two wild wins: it is at step 1 after the first and finished after the
                // second.
                WinWild(player);
                Assert.Equal(1, M(3101).step);
                Assert.Equal((int)MissionState.UnFinished, M(3101).state);
                WinWild(player);
                Assert.Equal((int)MissionState.Finished, M(3101).state);
                Assert.Equal("k130009", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept", 60);
                // One confirmation and no second box for the same finish.
                Assert.Null(Engine.Find(Box + "labBody")); // one box for one finish

                // Two catches of 10016 finish 3102 the same way, without a battle.
                gd.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10016).RandomPokemon(3));
                Assert.Equal(1, M(3102).step);
                gd.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10016).RandomPokemon(3));
                Assert.Equal((int)MissionState.Finished, M(3102).state);

                // Taken before handing in: 3101 pays 100 gold and 3102 pays 50 exp.
                int gold = gd.GetGold(), exp = (int)gd.exp2;
                PressA(player);
                Task(player, 3101);
                Assert.Equal((int)MissionState.Awarded, M(3101).state);
                Assert.Equal(gold + 100, gd.GetGold());
                PressA(player);
                Task(player, 3102);
                Assert.Equal((int)MissionState.Awarded, M(3102).state);
                Assert.Equal(exp + 50, (int)gd.exp2);

                PressA(player);
                // With both handed in, the NPC lists no tasks.
                Assert.Null(Engine.Find(Dialog + "tabLeft/taskPrefab(Clone)"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Walks the stick along each leg in turn: a direction, then the x or y to stop at.</summary>
        static void Walk(Player player, params object[] legs)
        {
            // The legs alternate a RoleDir and an int. An odd count or another type throws.
            for (int i = 0; i < legs.Length; i += 2) Story.WalkTo(player, (RoleDir)legs[i], (int)legs[i + 1]);
        }

        /// <summary>A new game (the level 5 starter, M_1_1 open, the hero at the start 140,33 in the start house): the
        /// first step, onto the story tile ringing the start, brings the sister (M_1_1); then out of the house into the town.</summary>
        static void NewGameIntoTheTown(Player player)
        {
            Play(player, d =>
            {
                d.missions.Add(new MissionData { hashId = 2001, state = (int)MissionState.UnLocked });
                d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(5));
            });
            Story.Steps(player, RoleDir.down, 1);
            player.Frames(200);
            Assert.Contains("dlg_40501_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
            Story.Settle(player);
            Assert.Equal(100, DataManager.I.currData.GetGold());
            Assert.Equal(1, MonoSingleton<AchievementTool>.Instance.mainMissionNum); // 5201 at 1/3: one count a main mission
            Walk(player, RoleDir.down, 28);
            Story.Steps(player, RoleDir.down, 1);
            Assert.Equal(GameAreaType.WO_T1, TransferManager.Instance.currGameArea);
        }

        [Fact]
        public void Q1_AfterANewGameTheHeroWalksThroughM_1_1ToM_3_1_Insert()
        {
            using (var player = new Player())
            {
                NewGameIntoTheTown(player);
                const RoleDir up = RoleDir.up, down = RoleDir.down, left = RoleDir.left, right = RoleDir.right;

                // through the town's west gate to the rival's pen at 24,24: M_1_2's tile 126 across it
                Walk(player, down, 50, left, 108, up, 60, left, 31, down, 24);
                Story.Steps(player, left, 3);
                player.Frames(200);
                Assert.Contains("dlg_40502_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                Story.Steps(player, right, 2); // leaving the pen, the rival's second talk
                player.Frames(200);
                Assert.Contains("dlg_40503_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                Assert.Equal(2, M(2002).step);

                // back through the town to the dark field's pass: the assistant, then M_2_1 and M_2_2's battle tutorial
                Walk(player, right, 31, up, 60, right, 108, down, 50, right, 112, up, 67, right, 170, down, 60);
                Story.Steps(player, right, 2);
                player.Frames(300);
                Assert.Equal(GameAreaType.WO_F1_A1, TransferManager.Instance.currGameArea);
                Assert.Contains("dlg_40504_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                // Each round taps the dialog through and waits 60 frames, at most 30 rounds, until
                // the tutorial battle begins.
                for (int i = 0; i < 30 && !MonoSingleton<BattleMgr>.Instance.battling; i++) { Next(player); player.Frames(60); }
                Assert.NotNull(Engine.Find(Panels + "pnl_battle_tutorial"));
                Story.Settle(player);
                Story.Done(2001, 2002, 2003, 2004, 2005);

                // M_3_1's save tutorial: "+", Save/Load, the slot; back, and "-" folds the menu to give the stick back
                for (int i = 0; i < 3; i++) player.Click(Panels + "Panel_tutorial_Save/root/ClickPanel", 60);
                player.Click(Panels + "Panel_SaveOrLoad/root/btn_Back", 60);
                player.Click(Panels + "Panel_Main/btnShow", 60);

                // out of the field (round its grass) and the town, west and north to town 2: M_3_1_Insert's tile past its pass
                Walk(player, right, 191, up, 67, left, 172, down, 60, left, 170, up, 67, left, 112, down, 50, left, 108, up, 60, left, 36, up, 88);
                Story.Steps(player, up, 2);
                Assert.Equal(GameAreaType.WO_T2, TransferManager.Instance.currGameArea);
                Story.Settle(player);
                Story.Done(2186);
            }
        }

        [Fact]
        public void Q1_M_1_2_RunsAtTheTownsEastExitWhenTheHeroHeadsForTheDarkFieldFirst()
        {
            using (var player = new Player())
            {
                NewGameIntoTheTown(player);
                // past the rival's pen: the town's exit to the dark field (170,60) runs his two talks, then the field the third step
                Walk(player, RoleDir.right, 169);
                Story.Steps(player, RoleDir.right, 1);
                player.Frames(200);
                Assert.Contains("dlg_40502_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                Walk(player, RoleDir.up, 60, RoleDir.right, 169);
                Story.Steps(player, RoleDir.right, 1);
                player.Frames(200);
                Assert.Contains("dlg_40503_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                Story.Steps(player, RoleDir.right, 2);
                player.Frames(300);
                Assert.Contains("dlg_40504_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>The network-time stamp ("0=" + ms since 1970, as the time server answers) of that local time.</summary>
        static string Stamp(DateTime local)
        {
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds. The epoch is midnight 1
            // Jan 1970 UTC seen in local time, so one second past that moment in local time gives
            // "1000".
            return ((local - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).Ticks / 10000).ToString();
        }

        /// <summary>Holds the stick that way for a step, then again on the road tile (its transfer), and waits until the
        /// hero stands in that area with the controls back (the cave's check, MapManager's changeAreacb, has ended).</summary>
        static void WalkThroughRoad(Player player, RoleDir dir, GameAreaType to)
        {
            Story.Steps(player, dir, 1);
            Story.Steps(player, dir, 1);
            // Both must hold within 900 frames: the target area reached and the transfer flag
            // cleared.
            for (int i = 0; i < 900 && (PlayerControl.Instance.bTransfer || TransferManager.Instance.currGameArea != to); i++) player.Frames(1);
            Assert.Equal(to, TransferManager.Instance.currGameArea);
            Assert.False(PlayerControl.Instance.bTransfer, "the transfer ended");
        }

        /// <summary>The hero walks from the Machinery town's 126,120 into the Nami cave by its road (125,120, left).</summary>
        static void EnterCave(Player player) { WalkThroughRoad(player, RoleDir.left, GameAreaType.NM_F1_A1); }

        /// <summary>Out of the cave by its mat (100,10, down): back at 126,120.</summary>
        static void LeaveCave(Player player) { WalkThroughRoad(player, RoleDir.down, GameAreaType.MA_T1); }

        [Fact]
        public void Q4_TheNamiCaveTrainersFightAgainAfterEachEightAndEighteenOClockOfTheServersTime()
        {
            using (var server = new TestServer())
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 126, 120, RoleDir.left);
                GameData gd = DataManager.I.currData;
                gd.event_k10098 = true;
                NPCLoadData trainer = gd.GetNPCLoadData("npc_nm_trainer", GameAreaType.NM_F1_A1);
                NPCLoadData block = gd.GetNPCLoadData("k10099", GameAreaType.NM_F1_A1);
                DateTime now = DateTime.Now;
                // The last refresh is today 18:00 from 18:00 on, today 8:00 from 8:00, and
                // otherwise yesterday 18:00 (midnight minus 6 hours). At 7:30 that is yesterday
                // 18:00; at 12:00 it is today 8:00.
                DateTime last = now.Hour >= 18 ? now.Date.AddHours(18) : now.Hour >= 8 ? now.Date.AddHours(8) : now.Date.AddHours(-6);

                // beaten before the last 8:00 or 18:00: ready again, the refresh time kept
                trainer.battleState = NPCBattleState.DoNotBattle;
                block.ignoreBlock = true;
                // One minute before the last refresh, so the cave's check finds a refresh due.
                gd.nami_cd = Stamp(last.AddMinutes(-1));
                EnterCave(player);
                Assert.Equal(NPCBattleState.BattleAndGetAwards, trainer.battleState);
                Assert.False(block.ignoreBlock);
                Assert.Same(trainer, RoleManager.Instance.GetNPCByNameKey("npc_nm_trainer").loadData); // the trainer stands in the cave
                // The refresh time moves to about now. The range allows for the frames spent
                // entering.
                Assert.InRange((DateTimeHelper.GetWorldDate(gd.nami_cd) - now).TotalSeconds, -5, 60);

                // beaten since: stays beaten until the next one
                trainer.battleState = NPCBattleState.DoNotBattle;
                // nami_cd now lies after the last refresh, so the trainer stays beaten.
                LeaveCave(player);
                EnterCave(player);
                Assert.Equal(NPCBattleState.DoNotBattle, trainer.battleState);

                // no network time: nothing changes, the hero is told
                server.Stop();
                // A refresh is due again, but without the server's time the check changes nothing
                // and shows k6162.
                gd.nami_cd = Stamp(last.AddMinutes(-1));
                LeaveCave(player);
                EnterCave(player);
                Assert.Equal(NPCBattleState.DoNotBattle, trainer.battleState);
                Assert.Equal("k6162", Player.Label(Box + "labBody"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Walks to and fro in the dark field's grass until a wild battle starts, then catches with a diamond ball
        /// (item 3004) from the battle screen's catch button.</summary>
        static void CatchWild(Player player)
        {
            BattleMgr battleMgr = MonoSingleton<BattleMgr>.Instance;
            // Five steps right, then five left, for at most 200 steps.
            for (int steps = 0; steps < 200 && !battleMgr.battling; steps++) Story.Steps(player, steps / 5 % 2 == 0 ? RoleDir.right : RoleDir.left, 1);
            player.Frames(300);
            player.Click(Fight + "selectPanel/selNodes0");
            // selNodes0 opens the catch panel and its slot 0 is the ball. 600 frames allow for the
            // throw.
            player.Click(Fight + "selectPanel/catchPanel/0", 600);
            // Clicks through the win panel and the new-monster box until the battle ends, at most
            // 100 rounds.
            for (int i = 0; i < 100 && battleMgr.battling; i++)
            {
                foreach (string ok in new[] { Fight + "winPanel/btnWin", "Panel_GetCeleMonsterData/root/btnAccept" })
                    if (Engine.Find(ok) != null) player.Click(ok, 30);
                player.Frames(10);
            }
            player.Frames(30);
        }

        [Fact]
        public void Q5_TheShopTutorialShowsAfterTheFirstCaptureOnlyEvenAfterASaveAndLoad()
        {
            const string Tutorial = Panels + "Panel_tutorial_Learner/root/";
            using (var player = new Player())
            {
                // Two diamond balls, one for each catch.
                PlayAt(player, GameAreaType.WO_F1_A1, 180, 60, RoleDir.right, d => d.UpdateItemAmount(3004, 2));
                CatchWild(player);
                foreach (string tip in new[] { "k8361", "k8362", "k8363", "k8364" }) // the menu, the mall, its boutique, item 3033
                {
                    Assert.Equal(tip, Player.Label(Tutorial + "sp_tipsBG/labTips"));
                    player.Click(Tutorial + "ClickPanel", 60);
                }
                Assert.Null(Engine.Find(Panels + "Panel_tutorial_Learner"));
                Assert.True(DataManager.I.currData.IsFirstPlayTutorial_Learner);
                player.Click(Panels + "panel_Mall/btn_back", 60); // the mall it opened closed: the menu folded, the stick back
                Assert.True(Panel_Main.Instance.IsFolding());
                Assert.NotNull(Engine.Find(Panels + "Panel_Control/btnMove"));

                // The flag is checked after a save and a reload from slot 0 into freshly
                // initialised data.
                DataManager.I.SaveData("learner");
                DataManager.I.Init();
                DataManager.I.LoadData(0);
                Assert.True(DataManager.I.currData.IsFirstPlayTutorial_Learner);
                CatchWild(player);
                // The starter plus the two catches. The second catch showed no tutorial.
                Assert.Equal(3, DataManager.I.currData.GetPokemons().Count);
                Assert.Null(Engine.Find(Panels + "Panel_tutorial_Learner"));
                Assert.Empty(Debug.exceptions);
            }
        }

        /// <summary>Walks the hero to that tile facing that way (the quest NPC moves between talks).</summary>
        static void StandAt(int x, int y, RoleDir dir)
        {
            PlayerControl.Instance.SetRolePoint(x, y);
            PlayerControl.Instance.SetDirection(dir);
        }

        [Fact]
        public void Q2_S_5_KardsanIsAcceptedFoughtInAStoryBattleAndHandedIn()
        {
            using (var player = new Player())
            {
                // as M_17_2 opens the side quest: kardsan waits in the field with its first step
                PlayAt(player, GameAreaType.WO_F1_A1, 182, 69, RoleDir.up, d =>
                {
                    // kardsan is placed at 182,70 facing down, holding mission 30013, and 30013 is
                    // saved in state 1.
                    Story.Place(d, "k10033", MapAreaType.TM_Wood, GameAreaType.WO_F1_A1, 182, 70, RoleDir.down, 30013);
                    d.missions.Add(new MissionData { hashId = 30013, state = 1 });
                });
                GameData gd = DataManager.I.currData;
                NPCBase kardsan = RoleManager.Instance.GetNPCByNameKey("k10033");
                PressA(player);
                Assert.Contains("dlg_40521_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                Next(player);
                player.Frames(200);
                // After the first talk, kardsan walks to 188,76 and holds 30014. StandAt then puts
                // the hero on the tile below him, facing up.
                Assert.Equal(new[] { 188, 76 }, new[] { kardsan.tX, kardsan.tY });
                Assert.Equal((int)MissionState.Finished, M(30013).state);
                Assert.Equal(30014, gd.GetTaskNPCLoadData("k10033").missionId);

                StandAt(188, 75, RoleDir.up);
                PressA(player);
                Next(player);
                player.Frames(300);
                Assert.True(MonoSingleton<BattleMgr>.Instance.battling, "the story battle");
                for (int turn = 0; turn < 60 && Engine.Find(Fight + "winPanel") == null; turn++)
                {
                    if (Engine.Find(Fight + "selectPanel/selNodes2") == null) { player.Frames(30); continue; }
                    player.Click(Fight + "selectPanel/selNodes2");
                    player.Click(Fight + "selectPanel/skillPanel/0", 400);
                }
                player.Click(Fight + "winPanel/btnWin", 300);
                Assert.Equal((int)MissionState.Finished, M(30014).state);
                // With the battle won, he is back at 182,70 and holds 30015.
                Assert.Equal(new[] { 182, 70 }, new[] { kardsan.tX, kardsan.tY });
                Assert.Equal(30015, gd.GetTaskNPCLoadData("k10033").missionId);

                int gold = gd.GetGold();
                StandAt(182, 69, RoleDir.up);
                PressA(player);
                Next(player);
                player.Frames(300);
                Assert.Equal((int)MissionState.Awarded, M(30015).state);
                Assert.Equal(gold + 200, gd.GetGold());
                // Handed in for 200 gold, he is hidden and not loaded again.
                Assert.False(kardsan.gameObject.activeSelf);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10033").loadState);
                Assert.Empty(Debug.exceptions);
            }
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void MissionProgressIsSavedAndLoadedAndACachedStateIsAppliedOnLoad()
        {
            using (var player = new Player())
            {
                Play(player);
                M(3101).SetState(MissionState.UnFinished);
                M(3101).AddStep();
                DataManager.I.SaveData("missions");
                // Changed after the save: the load must bring 3101 back to UnFinished at step 1.
                M(3101).SetState(MissionState.Awarded);
                // A cached state that is not in the save is applied to 30013 when the data loads.
                // 30014 is left at 0.
                MonoSingleton<MissionManager>.Instance.AddCacheState(new IdPairState { id = 30013, toState = MissionState.UnLocked });

                DataManager.I.Init();
                DataManager.I.LoadData(0);
                Assert.Equal((int)MissionState.UnFinished, M(3101).state);
                Assert.Equal(1, M(3101).step);
                Assert.Equal((int)MissionState.UnLocked, M(3102).state);
                Assert.Equal((int)MissionState.UnLocked, M(30013).state);
                Assert.Equal(0, M(30014).state);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

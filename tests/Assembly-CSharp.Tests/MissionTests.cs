using System;
using System.Collections.Generic;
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
            player.Play(d => { if (data != null) data(d); HandleLoadScene.bLoadSave = true; });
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
            for (int i = 0; i < 20 && Engine.Find(Panels + "pnl_dialog/root") != null; i++) player.Click(Dialog + "btnNext", frames);
        }

        /// <summary>Clicks the task title of that mission in the NPC's list, then its dialog to the end (an NPC with one
        /// task and no function opens it straight away: then its dialog is already there).</summary>
        static void Task(Player player, int hashId)
        {
            GameObject list = Engine.Find(Dialog + "tabLeft");
            if (list != null)
            {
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
            BattlePkm.Clear();
            BattleMgr battleMgr = MonoSingleton<BattleMgr>.Instance;
            battleMgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
            battleMgr.AddPlayer(BattlePlayer.GenerateAIPlayer(new List<int> { 1001 }, false, false));
            battleMgr.StartBattle(BattleMode.FieldMonster, FightSceneType.Default);
            player.Frames(300);
            for (int turn = 0; turn < 60 && Engine.Find(Fight + "winPanel") == null; turn++)
            {
                if (Engine.Find(Fight + "selectPanel/selNodes2") == null) { player.Frames(30); continue; }
                player.Click(Fight + "selectPanel/selNodes2");
                player.Click(Fight + "selectPanel/skillPanel/0", 400);
            }
            Console.WriteLine("DBG battle lose=" + (Engine.Find(Fight + "losePanel") != null) + " battling=" + battleMgr.battling + " sel=" + (Engine.Find(Fight + "selectPanel") != null) + " fight=" + (Engine.Find("Panel_Fighting") != null));
            foreach (var e in Debug.exceptions) Console.WriteLine("DBG ex " + e);
            player.Click(Fight + "winPanel/btnWin", 200);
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
                NPCBase q = RoleManager.Instance.GetNPCByNameKey("k10032");
                Console.WriteLine("DBG q " + (q == null ? "null" : q.tX + "," + q.tY + " " + q.gameObject.activeSelf) + " hero " + PlayerControl.Instance.tX + "," + PlayerControl.Instance.tY);
                foreach (var e in Debug.exceptions) Console.WriteLine("DBG ex " + e);
                PressA(player);
                Assert.Equal("k10032:", Player.Label(Dialog + "leftRoot/labLeftName"));
                Task(player, 3101);
                PressA(player);
                Task(player, 3102);
                Assert.Equal((int)MissionState.UnFinished, M(3101).state);
                Assert.Equal((int)MissionState.UnFinished, M(3102).state);

                WinWild(player);
                Assert.Equal(1, M(3101).step);
                Assert.Equal((int)MissionState.UnFinished, M(3101).state);
                WinWild(player);
                Assert.Equal((int)MissionState.Finished, M(3101).state);
                Assert.Equal("k130009", Player.Label(Box + "labBody"));
                player.Click(Box + "btnAccept");

                gd.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10016).RandomPokemon(3));
                Assert.Equal(1, M(3102).step);
                gd.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10016).RandomPokemon(3));
                Assert.Equal((int)MissionState.Finished, M(3102).state);

                int gold = gd.GetGold(), exp = (int)gd.exp2;
                PressA(player);
                Task(player, 3101);
                Assert.Equal((int)MissionState.Awarded, M(3101).state);
                Assert.Equal(gold + 100, gd.GetGold());
                PressA(player);
                Console.WriteLine("DBG after " + (Engine.Find(Panels + "pnl_dialog/root") != null) + " " + (Engine.Find(Dialog + "leftRoot/labLeftDialog") != null ? Player.Label(Dialog + "leftRoot/labLeftDialog") : "-"));
                foreach (var e in Debug.exceptions) Console.WriteLine("DBG ex " + e);
                Task(player, 3102);
                Assert.Equal((int)MissionState.Awarded, M(3102).state);
                Assert.Equal(exp + 50, (int)gd.exp2);

                PressA(player);
                Assert.Null(Engine.Find(Dialog + "tabLeft/taskPrefab(Clone)"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void Q1_M_1_1_TheSisterComesTalksAndOpensTheNextStep()
        {
            using (var player = new Player())
            {
                Play(player);
                GameData gd = DataManager.I.currData;
                Assert.True(MapManager.Instance.CheckTaskEventData(125), "the start's story tile runs M_1_1");
                PlayerControl hero = PlayerControl.Instance;
                NPCBase sister0 = RoleManager.Instance.GetNPCByNameKey("k10001");
                Console.WriteLine("DBG hero " + hero.tX + "," + hero.tY + " sister " + sister0.tX + "," + sister0.tY);
                for (int f = 0; f < 20; f++) { player.Frames(10); Console.WriteLine("DBG sister " + sister0.tX + "," + sister0.tY); }
                NPCBase sister = RoleManager.Instance.GetNPCByNameKey("k10001");
                Assert.Equal(new[] { 139, 33 }, new[] { sister.tX, sister.tY });
                Assert.Contains("dlg_40501_0", Player.Label(Dialog + "leftRoot/labLeftDialog"));
                Next(player);
                Console.WriteLine("DBG dialog " + (Engine.Find(Dialog) != null));
                foreach (var e in Debug.exceptions) Console.WriteLine("DBG ex " + e);
                player.Frames(200);
                Assert.Equal(new[] { 137, 31 }, new[] { sister.tX, sister.tY });
                Assert.Equal((int)MissionState.Finished, M(2001).state);
                Assert.Equal((int)MissionState.UnLocked, M(2002).state);
                NPCLoadData rival = gd.GetTaskNPCLoadData("k10004");
                Assert.Equal(GameAreaType.WO_T1, rival.areaType);
                Assert.Equal(LoadState.LoadAndActive, rival.loadState);
                Assert.Equal(100, gd.GetGold());
                Assert.NotNull(Engine.Find(Panels + "Panel_Control"));
                Assert.False(MapManager.Instance.CheckTaskEventData(125), "done, the tile is quiet");
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}

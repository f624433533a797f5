/*
 * Tests that play the game from the title screen, and one that builds a starter straight from
 * data. D1 goes from the title through the CreateRole guide to the Play scene, then saves and
 * reloads. S6 asks LoadSceneManager for Play and watches the Loading scene and its bar. Next, Name
 * and WaitLoading hold the repeated clicks and the wait on HandleLoadScene.bLoading. Results are
 * read from static singletons such as DataManager.I and TransferManager.Instance. Each played test
 * disposes its own Player at the end of a using block.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>D1 new game and S6 scene changes, played from the title as the host plays them (host/Scenes, repo data).</summary>
    public class NewGameTests
    {
        /// <summary>
        /// Hero and Starter end with "/", so child names are appended directly; Dialog names the
        /// box itself.
        /// </summary>
        const string Guide = "UI Root/panels/Panel_NoviceGuide/";
        const string Dialog = Guide + "Dialog/Dialog_Box";
        const string Hero = Guide + "Choice/Choice_Character/";
        const string Starter = Guide + "Choice/Choice_Pokemon/";

        /// <summary>A click on the dialog box shows the whole line; the next one goes on.</summary>
        static void Next(Player player, int lines)
        {
            // lines counts dialog lines, not clicks: Next(player, 4) makes eight clicks, and zero
            // or a negative count makes none.
            for (int i = 0; i < lines; i++)
            {
                player.Click(Dialog, 2);
                player.Click(Dialog, 2);
            }
        }

        static void Name(Player player, string name)
        {
            // The name is set on the UIInput value instead of being typed, then confirmed; the
            // outcome shows on Lab_Name and lab_nametips.
            Engine.Find(Hero + "Input_Name").GetComponent<UIInput>().value = name;
            player.Click(Hero + "Name_Confirm_btn", 2);
        }

        /// <summary>Until the scene behind the loading screen is in, the bar at 1 and the screen hidden.</summary>
        static void WaitLoading(Player player)
        {
            // Polls a frame at a time and gives up after 200 frames, so a load that never ends
            // falls through to the assertions below instead of hanging.
            for (int i = 0; i < 200 && HandleLoadScene.bLoading; i++) player.Frames(1);
            // Two more frames after the flag clears, so the panel has been hidden before it is
            // checked.
            player.Frames(2);
            Panel_Loading loading = GameUIControl.Instance.ldPanel;
            // The true argument includes inactive children, which is needed because the panel is
            // expected to be hidden here.
            Assert.Equal(1f, loading.GetComponentInChildren<UISlider>(true).value);
            Assert.False(loading.gameObject.activeSelf);
        }

        [Fact]
        public void D1_NewGameFromTheTitleStartsPlayWithTheStarterAndKeepsItThroughASave()
        {
            using (var player = new Player())
            {
                player.Boot();
                player.Click("btnStart", 2);
                WaitLoading(player);
                Assert.Equal("CreateRole", SceneManager.GetActiveScene().name);

                // Four guide lines come before the character choice.
                Next(player, 4);
                player.Click(Hero + "MainCharacter/Character1", 2);
                UILabel nameTitle = Engine.Find(Hero + "Lab_Name").GetComponent<UILabel>();
                Name(player, "Serena1");
                // "Serena1" (seven letters) brings up the tips label and leaves the title at
                // k5202; "Serena" (six) is taken and the title moves to k5203.
                Assert.True(Engine.Find(Hero + "lab_nametips") != null, "a name of 7 letters is refused");
                Assert.Equal("k5202", nameTitle.text);
                Name(player, "Serena");
                Assert.Equal("k5203", nameTitle.text);
                Next(player, 3);
                // This second name ends up as data.rivalName, the first as playerName.
                Name(player, "Calem");
                Next(player, 2);
                player.Click(Starter + "PokemonGroup2", 2);
                player.Click(Starter + "nextbtn", 2);
                Assert.Equal("pkm_10162", Player.Label(Starter + "Pokemon_Name"));
                player.Click(Starter + "Pokemon_Confirm_btn", 2);
                Next(player, 1);
                WaitLoading(player);

                // The whole flow, from title to Play, must have logged no exception.
                Assert.Empty(UnityEngine.Debug.exceptions);
                Assert.Equal("Play", SceneManager.GetActiveScene().name);
                GameData data = DataManager.I.currData;
                Assert.Equal(PlayerType.Girl, data.mType);
                Assert.Equal("Serena", data.playerName);
                Assert.Equal("Calem", data.rivalName);
                PokemonData starter = Assert.Single(data.pokemons);
                Assert.Equal(10160, starter.hashId);
                Assert.Equal(5, (int)starter.lv);
                Assert.Equal(new[] { 1001, 1103 }, starter.skillEquiped.ConvertAll(s => s.hashId).ToArray());
                Assert.Equal(MapAreaType.TM_Wood, TransferManager.Instance.currMapArea);
                Assert.Equal(GameAreaType.WO_T1_H4_L1, TransferManager.Instance.currGameArea);
                Assert.Equal(new[] { 140, 33 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
                Assert.Equal("Role_Girl(Clone)", PlayerControl.Instance.name);
                NPCBase sister = RoleManager.Instance.GetNPCByNameKey("k10001");
                Assert.Equal(new[] { 137, 31 }, new[] { sister.tX, sister.tY });
                Assert.NotNull(Engine.Find("UI Root/panels/Panel_Control"));
                Assert.NotNull(Engine.Find("UI Root/panels/pnl_opreation_tutorial"));
                Assert.Null(Engine.Find("UI Root/panels/Panel_NoviceGuide"));

                // ChangeGold takes a delta, so the 500 read back after the reload means a new game
                // starts with no gold.
                data.ChangeGold(500);
                DataManager.I.SaveData("first");
                // Init comes before LoadData(0) so that the values checked below are those read
                // back from slot 0.
                DataManager.I.Init();
                DataManager.I.LoadData(0);
                GameData loaded = DataManager.I.currData;
                Assert.Equal("Serena", loaded.playerName);
                Assert.Equal(10160, Assert.Single(loaded.pokemons).hashId);
                Assert.Equal(500, loaded.GetGold());
                Assert.Equal(0, loaded.GetDiamond());
            }
        }

        [Fact]
        public void S6_StartToPlayBehindTheLoadingScreenWhoseBarEndsAtOne()
        {
            using (var player = new Player())
            {
                player.Boot();
                // Sets up a boy hero directly, with no CreateRole scene.
                DataManager.I.SetDefaultData();
                DataManager.I.InitConfig(PlayerType.Boy, "Ash", "Gary");
                Panel_Loading loading = GameUIControl.Instance.ldPanel;
                UISlider bar = loading.GetComponentInChildren<UISlider>(true);

                LoadSceneManager.Instance.LoadSceneByName("Play");
                // The request is recorded at once as currSChange 4, before any frame runs.
                Assert.Equal(4, LoadSceneManager.Instance.currSChange);
                player.Frames(2);
                Assert.Equal("Loading", SceneManager.GetActiveScene().name);
                Assert.True(HandleLoadScene.bLoading);
                Assert.True(loading.gameObject.activeSelf);
                Assert.False(GameUIControl.Instance.panels.gameObject.activeSelf);
                // Each frame the bar may only stay level or rise; it must reach exactly 1 by the
                // end.
                float last = 0;
                for (int i = 0; i < 200 && HandleLoadScene.bLoading; i++)
                {
                    Assert.True(bar.value >= last);
                    last = bar.value;
                    player.Frames(1);
                }
                player.Frames(2);

                Assert.Empty(UnityEngine.Debug.exceptions);
                Assert.Equal("Play", SceneManager.GetActiveScene().name);
                Assert.Equal(1f, bar.value);
                Assert.False(loading.gameObject.activeSelf);
                Assert.True(GameUIControl.Instance.panels.gameObject.activeSelf);
                Assert.Equal("Role_Boy(Clone)", PlayerControl.Instance.name);
                // A game set up with InitConfig shows no movement tutorial, unlike the D1 game.
                Assert.Null(Engine.Find("UI Root/panels/pnl_opreation_tutorial"));

                // A CreateRole request while in Play leaves currSChange at -1 and the scene
                // unchanged.
                LoadSceneManager.Instance.LoadSceneByName("CreateRole");
                player.Frames(2);
                Assert.Equal(-1, LoadSceneManager.Instance.currSChange);
                Assert.Equal("Play", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void AStarterLearnsTheSkillsOfItsLineUpToItsLevel()
        {
            // This test has no Player, so the resource path is set by hand before PokemonMgr reads
            // its data.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Player.Repo, "Assets", "Resources"));
            PokemonDataInDB line = PokemonMgr.Instance.GetPokemonDataInDB(10004);

            // Level 4 has only skill 1001; at level 5, 1102 is added. The starter also starts at
            // full HP and with every skill at its maximum uses.
            PokemonData young = line.RandomPokemon(4);
            PokemonData starter = line.RandomPokemon(5);

            Assert.Equal(new[] { 1001 }, young.skillEquiped.ConvertAll(s => s.hashId).ToArray());
            Assert.Equal(new[] { 1001, 1102 }, starter.skillEquiped.ConvertAll(s => s.hashId).ToArray());
            Assert.Equal(starter.GetMaxHealth(), (int)starter.hp);
            Assert.All(starter.skillEquiped, s => Assert.Equal(s.MaxTimes(), s.times));
        }
    }
}

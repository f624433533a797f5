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
        const string Guide = "UI Root/panels/Panel_NoviceGuide/";

        static string Repo
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
                throw new DirectoryNotFoundException("repo root");
            }
        }

        /// <summary>Boots as the host does, to the title screen.</summary>
        static void Boot(Player player)
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Repo, "Assets", "Resources"));
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(Repo, "Assets", "StreamingAssets"));
            System.Reflection.Assembly.Load("Assembly-CSharp");
            SceneManager.sceneBuilder = name =>
            {
                string file = Path.Combine(Repo, "host", "Scenes", name + ".txt");
                if (File.Exists(file)) Engine.Build(File.ReadAllText(file));
            };
            SceneManager.Load("Logo");
            player.Frames(60);
        }

        static void Click(Player player, string path)
        {
            GameObject go = Engine.Find(path);
            Assert.True(go != null, "no active " + path);
            UICamera.Notify(go, "OnClick", null);
            player.Frames(2);
        }

        /// <summary>A click on the dialog box shows the whole line; the next one goes on.</summary>
        static void Next(Player player, int lines)
        {
            for (int i = 0; i < lines; i++)
            {
                Click(player, Guide + "Dialog_Box");
                Click(player, Guide + "Dialog_Box");
            }
        }

        static void Name(Player player, string name)
        {
            Engine.Find(Guide + "Input_Name").GetComponent<UIInput>().value = name;
            Click(player, Guide + "Name_Confirm_btn");
        }

        static void WaitLoading(Player player)
        {
            for (int i = 0; i < 200 && HandleLoadScene.bLoading; i++) player.Frames(1);
            player.Frames(2);
        }

        [Fact]
        public void D1_NewGameFromTheTitleStartsPlayWithTheStarterAndKeepsItThroughASave()
        {
            using (var player = new Player())
            {
                Boot(player);
                Click(player, "UI Root/panels/Panel_Start/btnStart");
                WaitLoading(player);
                Assert.Equal("CreateRole", SceneManager.GetActiveScene().name);

                Next(player, 4);
                Click(player, Guide + "Character1");
                Name(player, "Serena1");
                Assert.Equal("", Engine.Find(Guide + "Input_Name").GetComponent<UIInput>().value);
                Assert.Equal("k5202", Engine.Find(Guide + "Lab_Name").GetComponent<UILabel>().text);
                Name(player, "Serena");
                Assert.Equal("k5203", Engine.Find(Guide + "Lab_Name").GetComponent<UILabel>().text);
                Next(player, 3);
                Name(player, "Calem");
                Next(player, 2);
                Click(player, Guide + "Pokemon_Confirm_btn");
                Next(player, 1);
                WaitLoading(player);

                Assert.Empty(UnityEngine.Debug.exceptions);
                Assert.Equal("Play", SceneManager.GetActiveScene().name);
                GameData data = DataManager.I.currData;
                Assert.Equal(PlayerType.Girl, data.mType);
                Assert.Equal("Serena", data.playerName);
                Assert.Equal("Calem", data.rivalName);
                PokemonData starter = Assert.Single(data.pokemons);
                Assert.Equal(10007, starter.hashId);
                Assert.Equal(5, (int)starter.lv);
                Assert.Equal(new[] { 1001, 1101 }, starter.skillEquiped.ConvertAll(s => s.hashId).ToArray());
                Assert.Equal(MapAreaType.TM_Wood, TransferManager.Instance.currMapArea);
                Assert.Equal(GameAreaType.WO_T1_H4_L1, TransferManager.Instance.currGameArea);
                Assert.Equal(new[] { 140, 33 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
                Assert.Equal("Role_Girl(Clone)", PlayerControl.Instance.name);
                Assert.NotNull(Engine.Find("UI Root/panels/Panel_Control"));
                Assert.Null(Engine.Find("UI Root/panels/Panel_NoviceGuide"));

                data.ChangeGold(500);
                DataManager.I.SaveData("first");
                DataManager.I.Init();
                DataManager.I.LoadData(0);
                GameData loaded = DataManager.I.currData;
                Assert.Equal("Serena", loaded.playerName);
                Assert.Equal(10007, Assert.Single(loaded.pokemons).hashId);
                Assert.Equal(500, loaded.GetGold());
                Assert.Equal(0, loaded.GetDiamond());
            }
        }

        [Fact]
        public void S6_StartToPlayBehindTheLoadingScreenWhoseBarEndsAtOne()
        {
            using (var player = new Player())
            {
                Boot(player);
                DataManager.I.SetDefaultData();
                DataManager.I.InitConfig(PlayerType.Boy, "Ash", "Gary");
                Panel_Loading loading = GameUIControl.Instance.ldPanel;
                UISlider bar = loading.GetComponentInChildren<UISlider>(true);

                LoadSceneManager.Instance.LoadSceneByName("Play");
                Assert.Equal(4, LoadSceneManager.Instance.currSChange);
                player.Frames(2);
                Assert.Equal("Loading", SceneManager.GetActiveScene().name);
                Assert.True(HandleLoadScene.bLoading);
                Assert.True(loading.gameObject.activeSelf);
                Assert.False(GameUIControl.Instance.panels.gameObject.activeSelf);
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

                LoadSceneManager.Instance.LoadSceneByName("CreateRole");
                player.Frames(2);
                Assert.Equal(-1, LoadSceneManager.Instance.currSChange);
                Assert.Equal("Play", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void AStarterLearnsTheSkillsOfItsLineUpToItsLevel()
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Repo, "Assets", "Resources"));
            PokemonDataInDB line = PokemonMgr.Instance.GetPokemonDataInDB(10004);

            PokemonData young = line.RandomPokemon(4);
            PokemonData starter = line.RandomPokemon(5);

            Assert.Equal(new[] { 1001 }, young.skillEquiped.ConvertAll(s => s.hashId).ToArray());
            Assert.Equal(new[] { 1001, 1102 }, starter.skillEquiped.ConvertAll(s => s.hashId).ToArray());
            Assert.Equal(starter.GetMaxHealth(), (int)starter.hp);
            Assert.All(starter.skillEquiped, s => Assert.Equal(s.MaxTimes(), s.times));
        }
    }
}

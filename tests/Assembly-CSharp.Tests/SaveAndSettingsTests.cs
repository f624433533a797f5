using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>D2 save/load/delete, D3 old saves, D4 money bar, S3 language, S4 sound and control settings; the rules under them.</summary>
    public class SaveAndSettingsTests
    {
        static string Repo()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
            throw new DirectoryNotFoundException();
        }

        static Player NewPlayer()
        {
            var player = new Player();
            SceneManager.sceneBuilder = null;
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Repo(), "Assets", "Resources"));
            return player;
        }

        static void Bundle(string name)
        {
            Engine.Build(File.ReadAllText(Path.Combine(Repo(), "Assets", "Bundles", name + "__1.txt")));
        }

        const string SaveUI = "UI Root/panels/Panel_SaveOrLoad/";
        const string Box = "UI Root/panels/pnl_confirmation/root/";

        /// <summary>Boots as the host does (host/Scenes, the repo's data) to the title screen.</summary>
        static void Boot(Player player)
        {
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(Repo(), "Assets", "StreamingAssets"));
            SceneManager.sceneBuilder = name =>
            {
                string file = Path.Combine(Repo(), "host", "Scenes", name + ".txt");
                if (File.Exists(file)) Engine.Build(File.ReadAllText(file));
            };
            SceneManager.Load("Logo");
            player.Frames(60);
        }

        static void WaitLoading(Player player)
        {
            player.Frames(2);
            for (int i = 0; i < 200 && HandleLoadScene.bLoading; i++) player.Frames(1);
            player.Frames(2);
        }

        /// <summary>The main menu's save/load button: unfold the menu, open the panel.</summary>
        static void OpenSavePanel(Player player)
        {
            player.Frames(30);
            Click(player, "UI Root/panels/Panel_Main/btnShow");
            player.Frames(30);
            Click(player, "UI Root/panels/Panel_Main/verList3");
        }

        /// <summary>The Play scene: the Logo scene's kept managers and UI root, and the hero.</summary>
        static void PlayScene(Player player)
        {
            File.WriteAllText(Path.Combine(player.Streaming, "FileRecordT.dat"), "{\"panel_Mall\":\"1\"}");
            Directory.CreateDirectory(Path.Combine(player.Persistent, "Data"));
            File.Copy(Path.Combine(Repo(), "Assets", "Bundles", "panel_Mall__1.txt"), Path.Combine(player.Persistent, "Data", "panel_Mall__1.unity3d"));
            SceneManager.Load("Play");
            Engine.Build(File.ReadAllText(Path.Combine(Repo(), "host", "Scenes", "Logo.txt")));
            Engine.Build("Hero: PlayerControl");
            DataManager.I.currData = new GameData { e = "6412121C" };
            DataManager.I.currIndex = -1;
        }

        /// <summary>Whether the object at a path under an active root object is active itself.</summary>
        static bool Shown(string root, string path)
        {
            return Engine.Find(root).transform.Find(path).gameObject.activeSelf;
        }

        static void Click(Player player, string path)
        {
            GameObject go = Engine.Find(path);
            Assert.True(go != null, "no active " + path);
            UICamera.Notify(go, "OnClick", null);
            player.Frames(3);
        }

        [Fact]
        public void D2_ContinueLoadsASaveThenTheSavePanelDeletesSavesAndLoadsAgain()
        {
            using (var player = NewPlayer())
            {
                Boot(player);
                DataManager dm = DataManager.I;
                dm.SetDefaultData();
                dm.InitConfig(PlayerType.Girl, "Serena", "Calem");
                dm.SaveData("first");
                string row = SaveUI + "root/sv/load_table/load_Item(Clone)/";

                Click(player, "UI Root/panels/Panel_Start/btnPanel/btnContinue");
                Assert.Equal("first", Engine.Find(row + "labName").GetComponent<UILabel>().text);
                Assert.Equal("k100001", Engine.Find(row + "labArea").GetComponent<UILabel>().text);
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", Engine.Find(row + "labTime").GetComponent<UILabel>().text);
                Click(player, row + "btnLoad");
                Click(player, Box + "btnAccept");
                WaitLoading(player);
                Assert.Equal("Play", SceneManager.GetActiveScene().name);
                Assert.Equal(new[] { 140, 33 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });

                OpenSavePanel(player);
                Click(player, row + "btnDelete");
                Click(player, Box + "btnAccept");
                Assert.Equal("0/1", Engine.Find(SaveUI + "root/lab_count").GetComponent<UILabel>().text);
                Assert.Empty(Directory.GetFiles(Path.Combine(player.Persistent, "Save")));

                dm.currData.ChangeGold(1234);
                Click(player, SaveUI + "root/btn_Save");
                Click(player, Box + "btnAccept");
                Engine.Find(SaveUI + "root/pnlInput/lab_Input").GetComponent<UIInput>().value = "hero";
                Engine.Find(SaveUI + "root/pnlInput/lab_Input").GetComponent<UILabel>().text = "hero"; // TEMP until UIInput.label
                Click(player, SaveUI + "root/pnlInput/btn_InptuConfirm");
                Assert.Single(Directory.GetFiles(Path.Combine(player.Persistent, "Save")));

                dm.currData.ChangeGold(-1000);
                PlayerControl.Instance.SetRolePoint(141, 30);
                OpenSavePanel(player);
                Assert.Equal("hero", Engine.Find(row + "labName").GetComponent<UILabel>().text);
                Click(player, row + "btnLoad");
                Click(player, Box + "btnAccept");
                WaitLoading(player);
                Assert.Equal(1234, dm.currData.GetGold());
                Assert.Equal(new[] { 140, 33 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }

        [Fact]
        public void D3_AnOldSaveIsBroughtUpToDateOnLoad()
        {
            using (var player = NewPlayer())
            {
                const string oldKey = "A1B2C3D4";
                var old = new GameData { e = oldKey, version = 0, bugVer = 0, nami_cd = null, toolData = new AchievementTool.AchiToolData() };
                old.v1 = DESUtils.Encrypt("500", oldKey);
                old.v2 = DESUtils.Encrypt("20", oldKey);
                old.v3 = DESUtils.Encrypt("3", oldKey);
                old.missions.Add(new MissionData { hashId = 2122, state = 3 });
                old.allNpcLoadData.Add(new NPCLoadData { key = "k10080", areaType = GameAreaType.WO_F2_A1, missionId = 2122, loadState = LoadState.LoadAndActive });
                old.allNpcLoadData.Add(new NPCLoadData { key = "k10098", areaType = GameAreaType.NM_F1_A1, loadState = LoadState.LoadAndActive });
                Directory.CreateDirectory(Path.Combine(player.Persistent, "Save"));
                File.WriteAllText(Path.Combine(player.Persistent, "Save", "GameData_1.sav"), JCUtils.SerializeOld(old));

                DataManager.I.Init();
                DataManager.I.LoadData(0);

                GameData gd = DataManager.I.currData;
                Assert.Equal(MD5Hash.Get("10086").Substring(0, 8), gd.e);
                Assert.Equal(new[] { 500, 20, 3 }, new[] { gd.GetGold(), gd.GetDiamond(), gd.GetGameCenterTicket() });
                Assert.Equal(1, gd.version);
                Assert.Equal(1, gd.bugVer);
                Assert.Equal("", gd.nami_cd);
                NPCLoadData rival = gd.GetNPCLoadData("k10080", GameAreaType.WO_F2_A1);
                Assert.Equal(LoadState.DoNotLoad, rival.loadState);
                Assert.Equal(-1, rival.missionId);
                Assert.Equal(LoadState.LoadAndInactive, gd.GetNPCLoadData("k10098", GameAreaType.NM_F1_A1).loadState);
            }
        }

        [Fact]
        public void Money_IsClampedTo0Through9999999()
        {
            var gd = new GameData { e = "6412121C" };
            gd.ChangeGold(GameData.MAXNUMBER - 10);
            gd.ChangeGold(100);
            gd.ChangeDiamond(-5);
            gd.ChangeGCTicket(20);
            gd.ChangeGCTicket(-30);
            Assert.Equal(new[] { 9999999, 0, 0 }, new[] { gd.GetGold(), gd.GetDiamond(), gd.GetGameCenterTicket() });
        }

        [Fact]
        public void Money_IsDESEncryptedInTheSaveFile()
        {
            using (var player = NewPlayer())
            {
                DataManager.I.Init();
                DataManager.I.currData = new GameData { e = "6412121C" };
                DataManager.I.currData.ChangeGold(1234);
                DataManager.I.currData.ChangeDiamond(56);
                DataManager.I.SaveData("hero");

                string file = Directory.GetFiles(Path.Combine(player.Persistent, "Save"))[0];
                var json = Newtonsoft.Json.Linq.JObject.Parse(EncryptUtils.Decrypt(File.ReadAllText(file)));
                Assert.Equal(0, (int)json["gold"]);
                Assert.Equal(0, (int)json["diamond"]);
                Assert.Equal("1234", DESUtils.Decrypt((string)json["v1"], (string)json["e"]));
                Assert.Equal("56", DESUtils.Decrypt((string)json["v2"], (string)json["e"]));
            }
        }

        [Theory]
        [InlineData("Logo")]
        [InlineData("Loading")]
        [InlineData("Start")]
        public void Save_IsRefusedOutsideTheGame(string scene)
        {
            using (var player = NewPlayer())
            {
                SceneManager.Load(scene);
                Engine.Build("UI Root: GameUIControl");
                Bundle("pnl_confirmation");
                Bundle("Panel_SaveOrLoad");
                DataManager.I.Init();
                DataManager.I.currData = new GameData { e = "6412121C" };
                DataManager.I.currIndex = -1;
                player.Frames(1);

                Click(player, "Panel_SaveOrLoad/root/btn_Save");
                Assert.Equal("k8283", Engine.Find("pnl_confirmation/root/labBody").GetComponent<UILabel>().text);
                Click(player, "pnl_confirmation/root/btnAccept");
                Assert.False(Shown("Panel_SaveOrLoad", "root/pnlInput"));
                Assert.Equal(0, DataManager.I.Size());
            }
        }

        [Fact]
        public void S3_LanguageFromTheSystemThenSwitchedInTheSettings()
        {
            using (var player = NewPlayer())
            {
                Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "ChineseSimplified");
                try
                {
                    Engine.Build("UI Root: GameUIControl");
                    Assert.Equal("Chinese", Localization.language);
                    Assert.Equal("k8252", PlayerPrefs.GetString("Language_Key"));
                    Bundle("pnl_confirmation");
                    Bundle("Panel_SystemSetting");
                    player.Frames(1);
                    Assert.True(Shown("Panel_SystemSetting", "btn_CH/sp_confirm"));
                    Assert.False(Shown("Panel_SystemSetting", "btn_EN/sp_confirm"));

                    Click(player, "Panel_SystemSetting/btn_EN");
                    Assert.Equal("k8372", Engine.Find("pnl_confirmation/root/labBody").GetComponent<UILabel>().text);
                    Click(player, "pnl_confirmation/root/btnAccept");
                    Assert.Equal("k8253", PlayerPrefs.GetString("Language_Key"));
                    Assert.Equal("k8373", Engine.Find("pnl_confirmation/root/labBody").GetComponent<UILabel>().text);
                    Click(player, "pnl_confirmation/root/btnAccept");
                    Assert.True(Engine.quitRequested);

                    Engine.Reset();
                    Engine.Build("UI Root: GameUIControl");
                    Assert.Equal("English", Localization.language);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
                }
            }
        }

        [Fact]
        public void S4_SoundAndControlSettingsAreAppliedAndKept()
        {
            using (var player = NewPlayer())
            {
                PlayScene(player);
                Bundle("Panel_Control");
                Bundle("pnl_confirmation");
                Bundle("Panel_SystemSetting");
                player.Frames(2);
                AudioManager audio = ResourceMgr<AudioClip, AudioManager>.Instance;

                Engine.Find("Panel_SystemSetting/slider_Music").GetComponent<UISlider>().value = 0.2f;
                Panel_SystemSetting.Instance.OnSliderChangeForMusic(); // TEMP until UISlider.onChange
                Click(player, "Panel_SystemSetting/btn_Sound");
                Click(player, "Panel_SystemSetting/btn_Operate");
                Assert.Equal(0.2f, audio.musicVolume);
                Assert.False(audio.soundSwitch);
                Assert.False(Shown("Panel_SystemSetting", "sp_Confirm_S"));
                Assert.False(Shown("Panel_Control", "crosskey"));

                Click(player, "Panel_SystemSetting/btn_Return");
                Assert.True(Engine.Find("Panel_SystemSetting") == null);
                var next = new GameObject("next").AddComponent<AudioManager>();
                next.Init();
                Assert.Equal(0.2f, next.musicVolume);
                Assert.False(next.soundSwitch);
                Assert.True(next.musicSwitch);
                Assert.False(Panel_SystemSetting.GetIsOldOperate());
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }

        [Fact]
        public void D4_MoneyBarShowsAndRefreshesGoldAndDiamondsAndPlusOpensTheMall()
        {
            using (var player = NewPlayer())
            {
                PlayScene(player);
                Bundle("Panel_Money");
                player.Frames(2);
                GameData gd = DataManager.I.currData;
                gd.ChangeGold(1500);
                gd.ChangeDiamond(30);
                UISingleton<Panel_Money>.Instance.Show(true);
                Assert.Equal("[b]1500[/b]", Engine.Find("Panel_Money/root/gold/goldLabel").GetComponent<UILabel>().text);
                Assert.Equal("[b]30[/b]", Engine.Find("Panel_Money/root/diamond/crystalLabel").GetComponent<UILabel>().text);

                gd.ChangeGold(-500);
                player.Frames(31);
                Assert.Equal("[b]1000[/b]", Engine.Find("Panel_Money/root/gold/goldLabel").GetComponent<UILabel>().text);

                Click(player, "Panel_Money/root/gold/btnToBuyGold");
                player.Frames(3);
                Assert.Equal("a13", Engine.Find("panel_Mall/btn_SuperGiftPackage").GetComponent<UISprite>().spriteName);
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }
    }
}

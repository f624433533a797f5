/*
 * Xunit tests drive the save panel, title screen, money bar and settings panel through the Player
 * harness's clicks and frame steps, then check DataManager's current data, the save files under
 * the player's persistent folder, PlayerPrefs and label texts. NewPlayer sets the resources path,
 * EnterPlay writes one save, loads it and waits for the Play scene, and Menu unfolds the main menu
 * before pressing one of its buttons. Some tests build only the panels they need or work on a bare
 * GameData. Tests that check what persists call Engine.Reset before Player.Boot, so the second
 * start reads only what the first one stored.
 */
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
        /// <summary>
        /// Prefixes of the UI object paths; every panel path below is built by appending to these.
        /// </summary>
        const string Panels = "UI Root/panels/";
        const string SaveUI = Panels + "Panel_SaveOrLoad/";
        const string Box = Panels + "pnl_confirmation/root/";
        const string Settings = Panels + "Panel_SystemSetting/";

        /// <summary>
        /// The harness is created first, then UNITY_RESOURCES_PATH is pointed at the repository's
        /// Assets/Resources; the variable is process-wide and is left set after the test.
        /// </summary>
        static Player NewPlayer()
        {
            var player = new Player();
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Player.Repo, "Assets", "Resources"));
            return player;
        }

        /// <summary>
        /// Builds one panel from its text description at Assets/Bundles/&lt;name&gt;__1.txt, for
        /// tests that need a panel without loading the Play scene.
        /// </summary>
        static void Bundle(string name)
        {
            Engine.Build(File.ReadAllText(Path.Combine(Player.Repo, "Assets", "Bundles", name + "__1.txt")));
        }

        static void WaitLoading(Player player)
        {
            // Two frames let the load begin, then at most 200 single frames while
            // HandleLoadScene.bLoading stays true, then two more; a load that never ends stops the
            // wait after 204 frames and leaves the caller's asserts to fail.
            player.Frames(2);
            for (int i = 0; i < 200 && HandleLoadScene.bLoading; i++) player.Frames(1);
            player.Frames(2);
        }

        /// <summary>From the title into the Play scene with a game saved before, as the save panel's load does.</summary>
        static void EnterPlay(Player player)
        {
            player.Boot();
            // Default data and the new game's config must be in place before SaveData writes them;
            // the save is then read back as index 0.
            DataManager.I.SetDefaultData();
            DataManager.I.InitConfig(PlayerType.Girl, "Serena", "Calem");
            DataManager.I.SaveData("first");
            DataManager.I.LoadData(0);
            // Set before LoadSceneByName so the Play scene is entered from the loaded save rather
            // than as a new game.
            HandleLoadScene.bLoadSave = true;
            LoadSceneManager.Instance.LoadSceneByName("Play");
            WaitLoading(player);
        }

        /// <summary>Unfolds the main menu and clicks one of its buttons.</summary>
        static void Menu(Player player, string button)
        {
            // Thirty frames let the menu settle; the 30 given to Click is the frames run after it,
            // so the unfolded list exists before the button is clicked.
            player.Frames(30);
            player.Click(Panels + "Panel_Main/btnShow", 30);
            player.Click(Panels + "Panel_Main/" + button);
        }

        /// <summary>Whether the object at that path (under an active root) is active itself, shown or hidden by its parent.</summary>
        static bool Shown(string path)
        {
            // The part before the first slash is found by Engine.Find as a root, the rest by
            // Transform.Find, which also reaches inactive children; activeSelf then gives the
            // object's own flag whatever its parents are. A path without a slash gives -1 here and
            // Substring throws.
            int cut = path.IndexOf('/');
            return Engine.Find(path.Substring(0, cut)).transform.Find(path.Substring(cut + 1)).gameObject.activeSelf;
        }

        [Fact]
        public void D2_ContinueLoadsASaveThenTheSavePanelDeletesSavesAndLoadsAgain()
        {
            using (var player = NewPlayer())
            {
                player.Boot();
                DataManager dm = DataManager.I;
                dm.SetDefaultData();
                dm.InitConfig(PlayerType.Girl, "Serena", "Calem");
                dm.SaveData("first");
                // The save panel's first cloned row; its labels and buttons are all read through
                // this prefix.
                string row = SaveUI + "root/sv/load_table/load_Item(Clone)/";

                // Continue on the title opens the save panel, whose row shows the save just
                // written.
                player.Click(Panels + "Panel_Start/btnPanel/btnContinue");
                Assert.Equal("first", Player.Label(row + "labName"));
                Assert.Equal("k100001", Player.Label(row + "labArea"));
                // Year of four digits, then two digits each for month, day, hour, minute and
                // second.
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", Player.Label(row + "labTime"));
                player.Click(row + "btnLoad");
                player.Click(Box + "btnAccept");
                WaitLoading(player);
                Assert.Equal("Play", SceneManager.GetActiveScene().name);
                // The loaded save puts the hero on tile 140,33; the reload at the end must bring
                // the hero back there after SetRolePoint moved it.
                Assert.Equal(new[] { 140, 33 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });

                // verList3 opens the save panel from the map; deleting the only row leaves a 0/1
                // count and an empty Save folder.
                Menu(player, "verList3");
                player.Click(row + "btnDelete");
                player.Click(Box + "btnAccept");
                Assert.Equal("0/1", Player.Label(SaveUI + "root/lab_count"));
                Assert.Empty(Directory.GetFiles(Path.Combine(player.Persistent, "Save")));

                // The gold at save time is what the reload must restore: the test expects 1234
                // after it, though 1000 is taken away before reloading.
                dm.currData.ChangeGold(1234);
                player.Click(SaveUI + "root/btn_Save");
                player.Click(Box + "btnAccept");
                // The name is put straight into the input's value before the confirm button, so
                // exactly one file is written.
                Engine.Find(SaveUI + "root/pnlInput/lab_Input").GetComponent<UIInput>().value = "hero";
                player.Click(SaveUI + "root/pnlInput/btn_InptuConfirm");
                Assert.Single(Directory.GetFiles(Path.Combine(player.Persistent, "Save")));

                dm.currData.ChangeGold(-1000);
                // Gold and position both change after the save, so each assert after the reload
                // shows the saved value won.
                PlayerControl.Instance.SetRolePoint(141, 30);
                Menu(player, "verList3");
                Assert.Equal("hero", Player.Label(row + "labName"));
                player.Click(row + "btnLoad");
                player.Click(Box + "btnAccept");
                WaitLoading(player);
                Assert.Equal(1234, dm.currData.GetGold());
                Assert.Equal(new[] { 140, 33 }, new[] { PlayerControl.Instance.tX, PlayerControl.Instance.tY });
                // Fails if Debug.exceptions has any entry at the end of the whole sequence.
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }

        [Fact]
        public void D3_AnOldSaveIsBroughtUpToDateOnLoad()
        {
            using (var player = NewPlayer())
            {
                // Built in the old shape: its own key in e, version and bugVer 0, a null nami_cd,
                // and money held only as DES strings under that key.
                const string oldKey = "A1B2C3D4";
                var old = new GameData { e = oldKey, version = 0, bugVer = 0, nami_cd = null, toolData = new AchievementTool.AchiToolData() };
                old.v1 = DESUtils.Encrypt("500", oldKey);
                old.v2 = DESUtils.Encrypt("20", oldKey);
                old.v3 = DESUtils.Encrypt("3", oldKey);
                old.missions.Add(new MissionData { hashId = 2122, state = 3 });
                // An NPC entry tied to mission 2122, already in state 3, and one in area NM_F1_A1,
                // both LoadAndActive; the asserts check what loading turns them into.
                old.allNpcLoadData.Add(new NPCLoadData { key = "k10080", areaType = GameAreaType.WO_F2_A1, missionId = 2122, loadState = LoadState.LoadAndActive });
                old.allNpcLoadData.Add(new NPCLoadData { key = "k10098", areaType = GameAreaType.NM_F1_A1, loadState = LoadState.LoadAndActive });
                Directory.CreateDirectory(Path.Combine(player.Persistent, "Save"));
                // Written with SerializeOld as GameData_1.sav, the file LoadData(0) is expected to
                // read.
                File.WriteAllText(Path.Combine(player.Persistent, "Save", "GameData_1.sav"), JCUtils.SerializeOld(old));

                DataManager.I.Init();
                DataManager.I.LoadData(0);

                GameData gd = DataManager.I.currData;
                // The key is replaced by the first 8 characters of an MD5 of a fixed string, yet
                // gold, diamonds and tickets still read 500, 20 and 3, so the money survives the
                // change of key.
                Assert.Equal(MD5Hash.Get("10086").Substring(0, 8), gd.e);
                Assert.Equal(new[] { 500, 20, 3 }, new[] { gd.GetGold(), gd.GetDiamond(), gd.GetGameCenterTicket() });
                // version and bugVer go to 1 and the null nami_cd becomes the empty string.
                Assert.Equal(1, gd.version);
                Assert.Equal(1, gd.bugVer);
                Assert.Equal("", gd.nami_cd);
                // The mission-tied entry is reset to DoNotLoad with missionId -1, while the
                // NM_F1_A1 entry is kept but made LoadAndInactive.
                NPCLoadData rival = gd.GetNPCLoadData("k10080", GameAreaType.WO_F2_A1);
                Assert.Equal(LoadState.DoNotLoad, rival.loadState);
                Assert.Equal(-1, rival.missionId);
                Assert.Equal(LoadState.LoadAndInactive, gd.GetNPCLoadData("k10098", GameAreaType.NM_F1_A1).loadState);
            }
        }

        [Fact]
        public void Money_IsClampedTo0Through9999999()
        {
            // Only the money methods run, so no harness or save folder is needed.
            var gd = new GameData { e = "6412121C" };
            // MAXNUMBER - 10 then +100 lands above the cap and is expected at 9999999; diamonds -5
            // from a fresh start and tickets 20 - 30 = -10 are both expected at 0.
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
                // A fresh GameData replaces the current one so the saved money is exactly 1234
                // gold and 56 diamonds.
                DataManager.I.currData = new GameData { e = "6412121C" };
                DataManager.I.currData.ChangeGold(1234);
                DataManager.I.currData.ChangeDiamond(56);
                DataManager.I.SaveData("hero");

                // The whole file is decrypted with EncryptUtils first; inside, the plain gold and
                // diamond fields stay 0 and the amounts sit in v1 and v2 as DES strings under the
                // file's own key e.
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
                // Only the named scene is loaded, the two panels are built on their own and
                // currIndex is -1, so the save button runs outside the Play scene.
                SceneManager.Load(scene);
                Engine.Build("UI Root: GameUIControl");
                Bundle("pnl_confirmation");
                Bundle("Panel_SaveOrLoad");
                DataManager.I.Init();
                DataManager.I.currData = new GameData { e = "6412121C" };
                DataManager.I.currIndex = -1;
                player.Frames(1);

                // The save is refused with a confirmation box; accepting it must not open the name
                // input, and Size stays 0.
                player.Click("Panel_SaveOrLoad/root/btn_Save");
                Assert.Equal("k8283", Player.Label("pnl_confirmation/root/labBody"));
                player.Click("pnl_confirmation/root/btnAccept");
                Assert.False(Shown("Panel_SaveOrLoad/root/pnlInput"));
                Assert.Equal(0, DataManager.I.Size());
            }
        }

        [Fact]
        public void D4_MoneyBarShowsAndRefreshesGoldAndDiamondsAndPlusOpensTheMall()
        {
            using (var player = NewPlayer())
            {
                EnterPlay(player);
                GameData gd = DataManager.I.currData;
                // Money changes before the menu opens, so the bar's first show already has 1500
                // and 30.
                gd.ChangeGold(1500);
                gd.ChangeDiamond(30);
                Menu(player, "verList1");
                Assert.Equal("[b]1500[/b]", Player.Label(Panels + "Panel_Money/root/gold/goldLabel"));
                Assert.Equal("[b]30[/b]", Player.Label(Panels + "Panel_Money/root/diamond/crystalLabel"));

                // No click tells the bar of this change; it must show 1000 only by frames passing.
                gd.ChangeGold(-500);
                player.Frames(31);
                Assert.Equal("[b]1000[/b]", Player.Label(Panels + "Panel_Money/root/gold/goldLabel"));

                // The plus button beside gold opens the mall, whose gift-package button then
                // carries sprite a13.
                player.Click(Panels + "Panel_Money/root/gold/btnToBuyGold");
                Assert.Equal("a13", Engine.Find(Panels + "panel_Mall/btn_SuperGiftPackage").GetComponent<UISprite>().spriteName);
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }

        [Fact]
        public void S3_LanguageFromTheSystemThenSwitchedInTheSettingsForTheNextStart()
        {
            using (var player = NewPlayer())
            {
                // Set for this test only; the finally block clears it so later tests start without
                // it.
                Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "ChineseSimplified");
                try
                {
                    EnterPlay(player);
                    Assert.Equal("Chinese", Localization.language);
                    // Language_Key holds a key, not a language name; choosing English changes it
                    // to k8253.
                    Assert.Equal("k8252", PlayerPrefs.GetString("Language_Key"));
                    Menu(player, "horList0");
                    player.Click(Panels + "Panel_PersonalInformation/btnSettings");
                    Assert.True(Shown(Settings + "btn_CH/sp_confirm"));
                    Assert.False(Shown(Settings + "btn_EN/sp_confirm"));

                    // Choosing English asks twice: the first accept stores the new key, the second
                    // requests a quit instead of switching at once.
                    player.Click(Settings + "btn_EN");
                    Assert.Equal("k8372", Player.Label(Box + "labBody"));
                    player.Click(Box + "btnAccept");
                    Assert.Equal("k8253", PlayerPrefs.GetString("Language_Key"));
                    Assert.Equal("k8373", Player.Label(Box + "labBody"));
                    player.Click(Box + "btnAccept");
                    Assert.True(Engine.quitRequested);

                    // The restart reads the stored key, so the start screen comes up in English.
                    Engine.Reset();
                    player.Boot();
                    Assert.Equal("English", Localization.language);
                    Assert.Equal("Version 2.2.2", Player.Label(Panels + "Panel_Start/labVers"));
                    Assert.Empty(UnityEngine.Debug.exceptions);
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
                EnterPlay(player);
                // Fetched again after the restart rather than reusing this reference.
                AudioManager audio = ResourceMgr<AudioClip, AudioManager>.Instance;
                Assert.True(Shown(Panels + "Panel_Control/crosskey"));
                Menu(player, "horList0");
                player.Click(Panels + "Panel_PersonalInformation/btnSettings");

                // The slider value is set directly; btn_Sound turns sound off and btn_Operate
                // switches the control style, which hides the control panel's cross key.
                Engine.Find(Settings + "slider_Music").GetComponent<UISlider>().value = 0.2f;
                player.Click(Settings + "btn_Sound");
                player.Click(Settings + "btn_Operate");
                Assert.Equal(0.2f, audio.musicVolume);
                Assert.False(audio.soundSwitch);
                Assert.False(Shown(Settings + "sp_Confirm_S"));
                Assert.False(Shown(Panels + "Panel_Control/crosskey"));
                player.Click(Settings + "btn_Return");
                // Return leaves no settings panel for Engine.Find.
                Assert.Null(Engine.Find(Settings));

                // After the restart the music volume, the sound switch and the control style read
                // as set, while music stays on.
                Engine.Reset();
                player.Boot();
                audio = ResourceMgr<AudioClip, AudioManager>.Instance;
                Assert.Equal(0.2f, audio.musicVolume);
                Assert.False(audio.soundSwitch);
                Assert.True(audio.musicSwitch);
                Assert.False(Panel_SystemSetting.GetIsOldOperate());
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }
    }
}

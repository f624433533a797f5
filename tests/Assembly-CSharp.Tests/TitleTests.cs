using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>S1 boot to the title screen, S5 about / update notice / update prompt: the host's scenes and the repo's data.</summary>
    public class TitleTests
    {
        static string Repo
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
                throw new DirectoryNotFoundException("repo root");
            }
        }

        /// <summary>Starts the game as the host does, on a copy of the repo's StreamingAssets (the test may change a bundle).</summary>
        static void Boot(Player player, Func<string, string> editTitlePanel = null)
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Repo, "Assets", "Resources"));
            foreach (string file in Directory.GetFiles(Path.Combine(Repo, "Assets", "StreamingAssets")))
                File.Copy(file, Path.Combine(player.Streaming, Path.GetFileName(file)));
            if (editTitlePanel != null)
            {
                string panel = Path.Combine(player.Streaming, "Panel_Start.unity3d");
                File.WriteAllText(panel, editTitlePanel(File.ReadAllText(panel)));
            }
            System.Reflection.Assembly.Load("Assembly-CSharp");
            SceneManager.sceneBuilder = name =>
            {
                string file = Path.Combine(Repo, "host", "Scenes", name + ".txt");
                if (File.Exists(file)) Engine.Build(File.ReadAllText(file));
            };
            SceneManager.Load("Logo");
            player.Frames(60);
        }

        static void Click(string path)
        {
            GameObject go = Engine.Find(path);
            Assert.NotNull(go);
            UICamera.Notify(go, "OnClick", null);
            Engine.Step();
            Engine.Step();
        }

        static string Label(string path) { return Engine.Find(path).GetComponent<UILabel>().text; }

        static bool TitleButtonsShown { get { return Engine.Find("UI Root/panels/Panel_Start/btnPanel") != null; } }

        [Fact]
        public void BootReachesTheTitleWithNewGameLabelVersionAndMusic()
        {
            using (var player = new Player())
            {
                Boot(player);

                Assert.Empty(UnityEngine.Debug.exceptions);
                Assert.Equal("Start", SceneManager.GetActiveScene().name);
                Assert.Equal("k900053", Label("UI Root/panels/Panel_Start/lab_start"));
                Assert.Equal("Version 2.2.2", Label("UI Root/panels/Panel_Start/labVers"));
                Assert.True(TitleButtonsShown);
                Assert.Null(Engine.Find("UI Root/ldPanel"));
                Assert.Equal("WO_T2_H3_L1", ResourceMgr<AudioClip, AudioManager>.Instance.currentBGM);
            }
        }

        [Fact]
        public void AboutShowsTheNoticeAndItsAcceptGoesBackToTheTitleButtons()
        {
            using (var player = new Player())
            {
                Boot(player);

                Click("UI Root/panels/Panel_Start/btnAbout");
                Assert.NotNull(Engine.Find("UI Root/panels/pnl_update_notice"));
                Click("UI Root/panels/pnl_update_notice/btnAccept");

                Assert.Null(Engine.Find("UI Root/panels/pnl_update_notice"));
                Assert.True(TitleButtonsShown);
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }

        [Fact]
        public void ANewerVersionOffersTheUpdateThenTheNoticeThenTheTitleButtons()
        {
            using (var player = new Player())
            {
                Boot(player, text => text.Replace("Panel_Start: Panel_Start, UIPanel, CheckVersion\n",
                    "Panel_Start: Panel_Start, UIPanel, CheckVersion\n  CheckVersion.newestVersion = 99.0\n  CheckVersion.releaseNote = notes\n"));

                Assert.False(TitleButtonsShown);
                Assert.Equal("notes", Label("UI Root/panels/Panel_UpdateTips/lab_body"));

                Click("UI Root/panels/Panel_UpdateTips/btnContinue");
                Assert.Null(Engine.Find("UI Root/panels/Panel_UpdateTips"));
                Assert.False(TitleButtonsShown);
                Click("UI Root/panels/pnl_update_notice/btnAccept");

                Assert.True(TitleButtonsShown);
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }
    }
}

/*
 * Boots the game through the Player harness and checks the title screen it reaches: the active
 * scene, label texts, music and the absence of the loading panel. It then checks the about notice
 * flow and the update prompt flow, and each test ends with no logged exceptions. Every test owns
 * one Player in a using block and acts only by clicking scene paths and reading objects back
 * through Engine.Find. The update test runs on a private copy of the streaming assets whose title
 * panel is patched before the streaming path is pointed at it.
 */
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
        /// <summary>
        /// Reads presence, not visibility: this is true while Engine.Find locates the button panel,
        /// and the tests use it to tell the title from a panel that has replaced it.
        /// </summary>
        static bool TitleButtonsShown { get { return Engine.Find("UI Root/panels/Panel_Start/btnPanel") != null; } }

        [Fact]
        public void BootReachesTheTitleWithNewGameLabelVersionAndMusic()
        {
            using (var player = new Player())
            {
                player.Boot();

                Assert.Empty(UnityEngine.Debug.exceptions);
                Assert.Equal("Start", SceneManager.GetActiveScene().name);
                Assert.Equal("k900053", Player.Label("UI Root/panels/Panel_Start/lab_start"));
                Assert.Equal("Version 2.2.2", Player.Label("UI Root/panels/Panel_Start/labVers"));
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
                player.Boot();

                player.Click("UI Root/panels/Panel_Start/btnPanel/btnAbout");
                Assert.NotNull(Engine.Find("UI Root/panels/pnl_update_notice"));
                player.Click("UI Root/panels/pnl_update_notice/btnAccept");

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
                player.Boot(0);
                // the same data, with a newer version set on the title panel's CheckVersion
                foreach (string file in Directory.GetFiles(Path.Combine(Player.Repo, "Assets", "StreamingAssets")))
                    File.Copy(file, Path.Combine(player.Streaming, Path.GetFileName(file)));
                // The Replace matches only a line ending in a bare \n; text with other line
                // endings is left unchanged, and the loop below then runs its full 900 frames.
                string panel = Path.Combine(player.Streaming, "Panel_Start.unity3d");
                File.WriteAllText(panel, File.ReadAllText(panel).Replace("Panel_Start: Panel_Start, UIPanel, CheckVersion\n",
                    "Panel_Start: Panel_Start, UIPanel, CheckVersion\n  CheckVersion.newestVersion = 99.0\n  CheckVersion.releaseNote = notes\n"));
                // Set after the copy and patch, so reads through this path find the patched panel.
                Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", player.Streaming);
                // Advances one frame at a time, at most 900 frames, until the update body label
                // exists, then runs 5 more frames before checking.
                for (int i = 0; i < 900 && Engine.Find("UI Root/panels/Panel_UpdateTips/lab_body") == null; i++) player.Frames(1);
                player.Frames(5);

                Assert.False(TitleButtonsShown);
                Assert.Equal("notes", Player.Label("UI Root/panels/Panel_UpdateTips/lab_body"));

                player.Click("UI Root/panels/Panel_UpdateTips/btnContinue");
                Assert.Null(Engine.Find("UI Root/panels/Panel_UpdateTips"));
                Assert.False(TitleButtonsShown);
                player.Click("UI Root/panels/pnl_update_notice/btnAccept");

                Assert.True(TitleButtonsShown);
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }
    }
}

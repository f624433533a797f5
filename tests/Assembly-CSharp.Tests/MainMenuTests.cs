using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace GameTests
{
    public class MainMenuTests
    {
        const string Menu = "UI Root/panels/Panel_Main/";
        readonly ITestOutputHelper output;
        public MainMenuTests(ITestOutputHelper output) { this.output = output; }

        static string Repo
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
                throw new DirectoryNotFoundException("repo root");
            }
        }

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
            player.Frames(3);
        }

        void Show()
        {
            foreach (GameObject r in Engine.Roots)
                foreach (Transform t in r.GetComponentsInChildren<Transform>())
                {
                    GameObject go = t.gameObject;
                    UILabel label = go.GetComponent<UILabel>();
                    UISprite sprite = go.GetComponent<UISprite>();
                    if (!go.activeInHierarchy) continue;
                    if (label != null || sprite != null || go.GetComponent<UIEventListener>() != null)
                        output.WriteLine(Engine.PathOf(go) + (label != null ? " label=\"" + label.text + "\"" : "") + (sprite != null ? " sprite=" + sprite.spriteName : ""));
                }
        }

        [Fact]
        public void Scratch()
        {
            using (var player = new Player())
            {
                Boot(player);
                DataManager.I.SetDefaultData();
                DataManager.I.InitConfig(PlayerType.Boy, "Ash", "Gary");
                GameUIControl ui = GameUIControl.Instance;
                ui.LoadUINoMaskNP(GameUIType.Panel_Money, go => { });
                ui.LoadUINoMaskNP(GameUIType.Panel_Main, go => { });
                ui.LoadUINoMaskNP(GameUIType.Panel_GetAwards, go => GetAwardsManager.Instance.pg = go.GetComponent<Panel_GetAwards>());
                ui.LoadUINoMaskNP(GameUIType.pnl_confirmation, go => { });
                ui.LoadUINoMaskNP(GameUIType.Panel_Control, go => { });
                player.Frames(5);
                Debug.exceptions.Clear();
                Click(player, Menu + "btnShow");
                player.Frames(20);
                foreach (string b in new[] { "verList4", "horList0", "horList2", "horList4" })
                {
                    output.WriteLine("=== " + b);
                    Click(player, Menu + b);
                    player.Frames(5);
                    foreach (Exception e in Debug.exceptions) output.WriteLine("EXC " + e);
                    Debug.exceptions.Clear();
                }
                Show();
            }
        }
    }
}

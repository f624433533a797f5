using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>A fresh player for each test: empty scene, its own persistent and streaming folders.</summary>
    public sealed class Player : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name means no two Players, even in runs left over, share their
        /// files.
        /// </summary>
        public readonly string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        public string Persistent { get { return Path.Combine(root, "persistent"); } }
        public string Streaming { get { return Path.Combine(root, "streaming"); } }

        public Player()
        {
            Directory.CreateDirectory(Persistent);
            Directory.CreateDirectory(Streaming);
            // Boot points the streaming path at the repo later on; tests that never boot keep this
            // empty folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Persistent);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Streaming);
            Engine.Reset();
            UnityEngine.Debug.exceptions.Clear();
            UnityEngine.Random.InitState(1); // each test the same draws, whichever ran before it
        }

        /// <summary>The repository's root, where Assets/ and host/ are.</summary>
        public static string Repo
        {
            get
            {
                // Climbs up from the test binaries until the folder holding Assembly-CSharp.csproj
                // is found.
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
                throw new DirectoryNotFoundException("repo root");
            }
        }

        public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

        /// <summary>Starts the game as the host does: the repo's Resources and StreamingAssets, the host's scenes, Logo.</summary>
        public void Boot(int frames = 60)
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Repo, "Assets", "Resources"));
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(Repo, "Assets", "StreamingAssets"));
            Environment.SetEnvironmentVariable("UNITY_APP_VERSION", "2.2.2");
            System.Reflection.Assembly.Load("Assembly-CSharp");
            SceneManager.sceneBuilder = name =>
            {
                string file = Path.Combine(Repo, "host", "Scenes", name + ".txt");
                // A scene with no file under host/Scenes builds nothing and raises no error.
                if (File.Exists(file)) Engine.Build(File.ReadAllText(file));
            };
            GameHost.StoreCatalogue.Fill();   // the billing stand-in's catalogue, as the host fills it
            SceneManager.Load("Logo");
            Frames(frames);
            // the first start's data install (a frame or so a bundle) ends with the title's buttons
            for (int i = 0; frames > 0 && i < 900 && Engine.Find("btnPanel/btnStart") == null; i++) Frames(1);
        }

        /// <summary>Boots to the title, then enters Play with a new hero's data, as the end of the new-game guide does.</summary>
        public void Play(Action<GameData> data = null)
        {
            Boot();
            // the data install ends with the title's buttons
            for (int i = 0; i < 900 && Engine.Find("btnPanel/btnStart") == null; i++) Frames(1);
            DataManager.I.SetDefaultData();
            DataManager.I.InitConfig(PlayerType.Boy, "Ash", "Gary");
            if (data != null) data(DataManager.I.currData);
            // past the new game's first story step (the start tile's M_1_1), unless the test's save says otherwise
            if (!DataManager.I.currData.missions.Exists(m => m.hashId == 2001))
                DataManager.I.currData.missions.Add(new MissionData { hashId = 2001, state = (int)MissionState.Awarded });
            // the missions of the save, as a load's GameData.LoadMissions gives them (the new-game path keeps the table's)
            MonoSingleton<MissionManager>.Instance.SetData(DataManager.I.currData.missions, -1);
            LoadSceneManager.Instance.LoadSceneByName("Play");
            // Up to 300 frames for Play to load, then 10 more for it to start.
            for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "Play"; i++) Frames(1);
            Frames(10);
            Assert.Equal("Play", SceneManager.GetActiveScene().name);
        }

        /// <summary>The host's click on the active object at that path (or path end), then some frames.</summary>
        public void Click(string path, int frames = 5)
        {
            GameObject go = Engine.Find(path);
            Assert.True(go != null, "no active " + path);
            Click(go, frames);
        }

        /// <summary>The host's click on that object: not delivered where its collider is disabled, as NGUI's ray misses it.</summary>
        public void Click(GameObject go, int frames = 5)
        {
            Collider collider = go.GetComponent<Collider>();
            // With no collider the click is always delivered.
            if (collider == null || collider.enabled) UICamera.Notify(go, "OnClick", null);
            Frames(frames);
        }

        /// <summary>The host's press: a finger lands on the object at that path and stays at screen point (x, y)
        /// (the screen's centre is 640, 360) during some frames; then, with release, it is lifted.</summary>
        public void Press(string path, float x, float y, int frames, bool release = true)
        {
            GameObject go = Engine.Find(path);
            Assert.True(go != null, "no active " + path);
            // NGUI's world position is set to the object's before OnPress, as a real touch on it
            // would leave it.
            UICamera.lastWorldPosition = go.transform.position;
            Input.HoldTouch(new Vector2(x, y));
            UICamera.Notify(go, "OnPress", true);
            Frames(frames);
            // With release false the finger stays down, so a later step can act while it is held.
            if (!release) return;
            Input.ReleaseTouches();
            UICamera.Notify(go, "OnPress", false);
            Frames(1);
        }

        public static string Label(string path)
        {
            GameObject go = Engine.Find(path);
            Assert.True(go != null, "no active " + path);
            return go.GetComponent<UILabel>().text;
        }

        public void Dispose()
        {
            SceneManager.sceneBuilder = null;
            Engine.Reset();
            BattlePkm.Clear(); // the game's list of battle Pokemon is static: a test may leave its battle unfinished
            // Files still held only leave the folder behind in temp; they do not fail the test.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}

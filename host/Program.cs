using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// Does what the Unity player does for this game: sets the engine's paths, builds each scene from host/Scenes/,
    /// loads Logo, runs the player loop and reads commands from standard input, one a line:
    /// click PATH, drag PATH DX DY, input PATH TEXT, slide PATH VALUE, press PATH X Y, release PATH (paths without spaces: their end is
    /// enough), wait FRAMES, show, scene NAME (LoadSceneManager.LoadSceneByName), quit.
    /// Each command is followed by one frame.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = FindRoot();
            if (args.Length > 0 && args[0] == "--pack") return Pack(root);
            string persistent = Path.GetFullPath(args.Length > 0 ? args[0] : "PersistentData");
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", persistent);
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(root, "Assets", "Resources"));
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(root, "Assets", "StreamingAssets"));
            if (Environment.GetEnvironmentVariable("UNITY_APP_VERSION") == null) Environment.SetEnvironmentVariable("UNITY_APP_VERSION", "2.2.2");
            // the server stand-in's default ports (stubs/Server): the account server, and the time server's host
            if (Environment.GetEnvironmentVariable("ACCOUNT_SERVER") == null) Environment.SetEnvironmentVariable("ACCOUNT_SERVER", "127.0.0.1:8020");
            if (Environment.GetEnvironmentVariable("UNITY_HOST_MAP") == null) Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "www.hko.gov.hk=127.0.0.1:8021");
            // the LAN room search (UDPSearch) asks this machine, not the network's broadcast address
            if (Environment.GetEnvironmentVariable("UNITY_LAN_BROADCAST") == null) Environment.SetEnvironmentVariable("UNITY_LAN_BROADCAST", "127.0.0.1");
            Directory.CreateDirectory(persistent);

            System.Reflection.Assembly.Load("Assembly-CSharp");
            string scenes = Path.Combine(root, "host", "Scenes");
            SceneManager.sceneBuilder = name =>
            {
                string file = Path.Combine(scenes, name + ".txt");
                if (File.Exists(file)) Engine.Build(File.ReadAllText(file));
            };
            StoreCatalogue.Fill();
            SceneManager.Load("Logo");
            Engine.Step();

            string line;
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Run(line);
            }
            return 0;
        }

        static void Run(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string path = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "wait":
                    int frames = parts.Length > 1 ? int.Parse(parts[1]) : 1;
                    for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Step();
                    return;
                case "show": Show(); return;
                case "scene":
                    // the game's own scene change (Play -> LanSys: the first commit's LAN machine only shows k500015)
                    LoadSceneManager.Instance.LoadSceneByName(path);
                    break;
                case "quit": Engine.quitRequested = true; return;
                case "click":
                    {
                        path = line.Substring(line.IndexOf(' ') + 1).Trim();
                        GameObject go = Nth(path);
                        if (go == null) Console.WriteLine("no active object at " + path);
                        // NGUI's ray hits only enabled colliders: a disabled one takes no click
                        else if (go.GetComponent<Collider>() != null && !go.GetComponent<Collider>().enabled) Console.WriteLine("collider disabled at " + path + ": no click");
                        else UICamera.Notify(go, "OnClick", null);
                        break;
                    }
                case "drag":
                    {
                        // NGUI's drag on the object there by a screen delta (e.g. a match-3 block: drag blockParent/baseBlock(Clone)#11 1 0)
                        GameObject go = Nth(path);
                        string[] d = parts.Length > 2 ? parts[2].Split(' ') : new[] { "0", "0" };
                        if (go == null) Console.WriteLine("no active object at " + path);
                        else UICamera.Notify(go, "OnDrag", new Vector2(float.Parse(d[0], System.Globalization.CultureInfo.InvariantCulture),
                            float.Parse(d[1], System.Globalization.CultureInfo.InvariantCulture)));
                        break;
                    }
                case "input":
                    {
                        GameObject go = Engine.Find(path);
                        UIInput input = go != null ? go.GetComponent<UIInput>() : null;
                        if (input == null) Console.WriteLine("no active input at " + path);
                        else
                        {
                            UICamera.Notify(go, "OnSelect", true);
                            input.value = parts.Length > 2 ? parts[2] : "";
                            UICamera.Notify(go, "OnSelect", false);
                        }
                        break;
                    }
                case "slide":
                    {
                        GameObject go = Engine.Find(path);
                        UIProgressBar bar = go != null ? go.GetComponent<UIProgressBar>() : null;
                        if (bar == null) Console.WriteLine("no active slider at " + path);
                        else bar.value = float.Parse(parts.Length > 2 ? parts[2] : "0", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }
                case "press":
                case "release":
                    {
                        GameObject go = Engine.Find(path);
                        if (go == null) { Console.WriteLine("no active object at " + path); break; }
                        string[] xy = parts.Length > 2 ? parts[2].Split(' ') : new string[0];
                        Input.ReleaseTouches();
                        if (parts[0] == "press")
                        {
                            // the finger lands on the object (NGUI's last press point), then stays at screen point X Y
                            UICamera.lastWorldPosition = go.transform.position;
                            Input.HoldTouch(new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture),
                                float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture)));
                        }
                        UICamera.Notify(go, "OnPress", parts[0] == "press");
                        break;
                    }
                default:
                    Console.WriteLine("commands: click PATH | drag PATH DX DY | input PATH TEXT | slide PATH VALUE | press PATH X Y | release PATH | wait FRAMES | show | scene NAME | quit");
                    return;
            }
            Engine.Step();
        }

        /// <summary>The object at the path; "path#n": the n-th (from 0) active object whose path ends so (rows of a
        /// list made from one template share a name, e.g. the dialog's function rows funcPrefab(Clone)).</summary>
        static GameObject Nth(string path)
        {
            int hash = path.LastIndexOf('#');
            int n;
            if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n)) return Engine.Find(path);
            string end = "/" + path.Substring(0, hash);
            return Engine.Roots.Where(g => g.activeInHierarchy)
                .SelectMany(r => r.GetComponentsInChildren<Transform>().Select(t => t.gameObject))
                .Where(g => g.activeInHierarchy && ("/" + Engine.PathOf(g)).EndsWith(end)).Skip(n).FirstOrDefault();
        }

        /// <summary>Each active object that shows something or takes a click: its path, label text, sprite, input value;
        /// "disabled" where its button or its collider is off (it takes no click).</summary>
        static void Show()
        {
            var sb = new StringBuilder();
            foreach (GameObject r in Engine.Roots.Where(g => g.activeInHierarchy))
                foreach (Transform t in r.GetComponentsInChildren<Transform>())
                {
                    GameObject go = t.gameObject;
                    string info = "";
                    UIInput input = go.GetComponent<UIInput>();
                    UILabel label = go.GetComponent<UILabel>();
                    UISprite sprite = go.GetComponent<UISprite>();
                    if (input != null) info += " input=\"" + input.value + "\"";
                    else if (label != null) info += " label=\"" + label.text + "\"";
                    if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) info += " sprite=" + sprite.spriteName;
                    UIButton button = go.GetComponent<UIButton>();
                    Collider collider = go.GetComponent<Collider>();
                    if (button != null && !button.isEnabled || collider != null && !collider.enabled) info += " disabled";
                    if (info.Length > 0 || go.GetComponent<UIEventListener>() != null) sb.AppendLine(Engine.PathOf(go) + info);
                }
            // the map as the screen shows it: where the hero stands
            PlayerControl hero = PlayerControl.Instance;
            if (hero != null && hero.gameObject.activeInHierarchy && TransferManager.Instance != null)
                sb.AppendLine("hero: " + TransferManager.Instance.currMapArea + " " + TransferManager.Instance.currGameArea + " "
                    + hero.tX + "," + hero.tY + " facing " + hero.roleDir + ", " + hero.playState);
            Console.Write(sb.ToString());
        }

        /// <summary>
        /// The data install's source: each Assets/Bundles/NAME__VERSION.txt (a prefab in the stand-in's plain text) is
        /// compressed by the game's own ProjFileManager.CompressFileLZMA into Assets/StreamingAssets/NAME__VERSION.bytes,
        /// and FileRecordT.dat lists NAME: VERSION for each.
        /// </summary>
        static int Pack(string root)
        {
            string streaming = Path.Combine(root, "Assets", "StreamingAssets");
            var records = new System.Collections.Generic.SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (string file in Directory.GetFiles(Path.Combine(root, "Assets", "Bundles"), "*__*.txt"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                int cut = name.LastIndexOf("__", StringComparison.Ordinal);
                records[name.Substring(0, cut)] = name.Substring(cut + 2);
                ProjFileManager.CompressFileLZMA(file, Path.Combine(streaming, name + ".bytes"));
            }
            File.WriteAllText(Path.Combine(streaming, "FileRecordT.dat"), Newtonsoft.Json.JsonConvert.SerializeObject(records, Newtonsoft.Json.Formatting.Indented));
            Console.WriteLine("packed " + records.Count + " bundles");
            return 0;
        }

        static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
            return Directory.GetCurrentDirectory();
        }
    }
}

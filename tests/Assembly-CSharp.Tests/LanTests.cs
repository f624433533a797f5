using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>LAN play (jobs L1 L2): this test's player and a second game, a host process on this machine, meet in a
    /// room found by the UDP search and call each other's RPCs over the networking stand-in.</summary>
    public class LanTests
    {
        const string Panels = "UI Root/panels/";
        const string Lan = Panels + "Panel_Lan/root/";
        const string Box = Panels + "pnl_confirmation/root/";

        /// <summary>The second game: Host.dll on a copy of this player's persistent folder, driven by stdin.</summary>
        sealed class Other : IDisposable
        {
            readonly Process process;
            public readonly StringBuilder log = new StringBuilder(), errors = new StringBuilder();

            public Other(string persistent)
            {
                var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(Player.Repo, "host", "bin", "Debug", "net10.0", "Host.dll") + "\" \"" + persistent + "\"")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = Player.Repo,
                };
                info.Environment["UNITY_RANDOM_SEED"] = "7";
                process = Process.Start(info);
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
                process.BeginErrorReadLine();
            }

            /// <summary>Runs the commands, then answers what the screen shows.</summary>
            public string Do(string commands)
            {
                process.StandardInput.WriteLine(commands + "\nshow\n?");
                var shown = new StringBuilder();
                for (string line; (line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("commands:");) shown.AppendLine(line);
                log.Append(shown);
                return shown.ToString();
            }

            public void Dispose()
            {
                try { process.StandardInput.WriteLine("quit"); if (!process.WaitForExit(5000)) process.Kill(); } catch (Exception) { }
                process.Dispose();
            }
        }

        /// <summary>This player's frames and the other's, in turns, until the condition holds.</summary>
        static string Until(Player player, Other other, string commands, Func<string, bool> done, string what)
        {
            string shown = "";
            for (int i = 0; i < 150; i++)
            {
                player.Frames(5);
                shown = other.Do(commands);
                if (done(shown)) return shown;
                System.Threading.Thread.Sleep(20);
            }
            throw new Xunit.Sdk.XunitException("waited for " + what + "; here: " + (Engine.Find(Box + "labBody") != null ? Player.Label(Box + "labBody") : "no box") + "; here: " + string.Join("\n", UnityEngine.Debug.exceptions) + "; the other shows:\n" + shown + other.errors);
        }

        static void UntilHere(Player player, Func<bool> done, string what)
        {
            for (int i = 0; i < 600 && !done(); i++) { player.Frames(1); System.Threading.Thread.Sleep(5); }
            Assert.True(done(), what);
        }

        static void Accept(Player player)
        {
            UntilHere(player, () => Engine.Find(Box + "btnAccept") != null, "the box");
            player.Click(Box + "btnAccept");
        }

        /// <summary>Two Pokemon of level 30 (a room needs one, a gift two) and achievement 5014 (gifts), saved.</summary>
        static void ReadyForLan(Player player)
        {
            player.Play(d =>
            {
                for (int i = 0; i < 2; i++) d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(30));
            });
            MonoSingleton<AchievementTool>.Instance.achiDataList.Add(new AchievementTool.AchiData { hashID = 5014, isGet = true });
            DataManager.I.SaveData("lan");
        }

        static void Copy(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dir.Replace(from, to));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(file, file.Replace(from, to), true);
        }

        static Other StartOther(Player player)
        {
            string folder = Path.Combine(player.root, "other");
            Copy(player.Persistent, folder);
            var other = new Other(folder);
            Until(player, other, "wait 10", s => s.Contains("btnContinue"), "the other's title");
            other.Do("click btnPanel/btnContinue\nwait 10\nclick load_Item(Clone)/btnLoad\nwait 5\nclick pnl_confirmation/root/btnAccept\nwait 200");
            Until(player, other, "wait 10", s => s.Contains("hero:"), "the other in Play");
            Until(player, other, "scene LanSys\nwait 100", s => s.Contains("Panel_Lan/root/mainPage/btnMakeRoom"), "the other's LAN system");
            return other;
        }

        [Fact]
        public void TwoPlayersInARoomSeeEachOtherAndAGiftChangesHands()
        {
            Environment.SetEnvironmentVariable("UNITY_LAN_BROADCAST", "127.0.0.1");
            using (var player = new Player())
            {
                ReadyForLan(player);
                LoadSceneManager.Instance.LoadSceneByName("LanSys");
                UntilHere(player, () => Engine.Find(Lan + "mainPage/btnMakeRoom") != null, "the LAN system");
                player.Click(Lan + "mainPage/btnMakeRoom");
                Accept(player);
                UntilHere(player, () => Engine.Find(Lan + "room") != null, "the room");

                using (Other other = StartOther(player))
                {
                    other.Do("click Panel_Lan/root/mainPage/btnRoomList");
                    Until(player, other, "wait 10", s => s.Contains("tabRoomList/prefabRoomItem(Clone)"), "the room found");
                    string room = Until(player, other, "click tabRoomList/prefabRoomItem(Clone)\nwait 10", s => s.Contains("Panel_Lan/root/room/"), "the other in the room");
                    UntilHere(player, () => RPCInRoom.Instance.GetPlayerNodeSize() == 2, "two players here");
                    Until(player, other, "wait 5", s => s.Split('\n').Count(l => l.Contains("labNick")) == 2, "two players there");
                    int mine = DataManager.I.currData.GetPokemonSize();

                    // view the other's team: a row a Pokemon of theirs
                    UIPlayerNode them = Engine.Find(Lan + "room").GetComponentsInChildren<UIPlayerNode>().Single(n => n.id != Network.player);
                    player.Click(Engine.PathOf(them.gameObject) + "/btnLookUp");
                    UntilHere(player, () => Engine.Find(Lan + "lookUp") != null && Engine.Find(Lan + "lookUp").GetComponentsInChildren<UIPkmNode>().Length == mine, "their team");
                    player.Click(Lan + "lookUp/btnExitLookUp");

                    // gift the second Pokemon: the other accepts it, it leaves this party and joins theirs
                    them = Engine.Find(Lan + "room").GetComponentsInChildren<UIPlayerNode>().Single(n => n.id != Network.player);
                    PokemonData gift = DataManager.I.currData.GetPokemon(1);
                    player.Click(Engine.PathOf(them.gameObject) + "/btnGift");
                    UntilHere(player, () => Engine.Find(Lan + "lookUp") != null, "the gift's choice; mine " + MonoSingleton<AchievementTool>.Instance.GetAchiDataByID(5014).isGet + " theirs " + RPCInRoom.Instance.GetPlayerNode(them.id).get5014 + " box: " + (Engine.Find(Box + "labBody") != null ? Player.Label(Box + "labBody") : ""));
                    player.Click(Engine.PathOf(Engine.Find(Lan + "lookUp").GetComponentsInChildren<UIPkmNode>()[1].gameObject) + "/btnGift");
                    Accept(player);
                    Until(player, other, "wait 5", s => s.Contains("labBody label=\"k5009\""), "the gift offered");
                    Until(player, other, "click pnl_confirmation/root/btnAccept\nwait 90", s => s.Contains("Panel_GetCeleMonsterData"), "the gift taken");
                    UntilHere(player, () => Engine.Find(Box + "labBody") != null && Player.Label(Box + "labBody") == "k8351", "the gift sent");
                    Assert.Equal(mine - 1, DataManager.I.currData.GetPokemonSize());
                    Assert.DoesNotContain(gift, DataManager.I.currData.GetPokemons());
                    player.Click(Box + "btnAccept");
                    player.Click(Lan + "room/svPlayerList/tabPlayerList/" + them.name + "/btnLookUp");
                    UntilHere(player, () => Engine.Find(Lan + "lookUp") != null && Engine.Find(Lan + "lookUp").GetComponentsInChildren<UIPkmNode>().Length == mine + 1, "their team with the gift");
                    player.Click(Lan + "lookUp/btnExitLookUp");

                    // the other leaves the room, then the LAN system: back in Play; this room has one player again
                    string back = Until(player, other, "click Panel_Lan/root/room/btnExitRoom\nwait 10\nclick Panel_Lan/root/mainPage/btnExitMainPage\nwait 100", s => s.Contains("hero:"), "the other back in Play");
                    UntilHere(player, () => RPCInRoom.Instance.GetPlayerNodeSize() == 1, "the other gone");
                    Assert.Empty(UnityEngine.Debug.exceptions);
                    Assert.DoesNotContain("Exception", other.errors.ToString());
                }
            }
        }
    }
}

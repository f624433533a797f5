/*
 * Runs two copies of the game, the test's own and a host process started from the repository, and
 * checks that they can meet and interact over the LAN. The test's player saves a game, the save
 * folder is copied, and Other starts the second game on that copy and sends it commands through
 * stdin. The test then reads back what that game shows. Until alternates frames between the two
 * sides, because neither makes progress while the other waits. MeetInARoom builds the shared
 * setup, a room holding both players, and the two tests use it to check team viewing, a gift and a
 * complete battle.
 */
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
            /// <summary>
            /// Owned by this object and disposed with it.
            /// </summary>
            readonly Process process;
            /// <summary>
            /// log keeps every screen that was read; errors collects stderr from a background
            /// reader, hence the lock around each append.
            /// </summary>
            public readonly StringBuilder log = new StringBuilder(), errors = new StringBuilder();

            public Other(string persistent)
            {
                var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(Player.Repo, "host", "bin", "Debug", "net10.0", "Host.dll") + "\" \"" + persistent + "\"")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = Player.Repo,
                };
                // A fixed seed for the second game, which L2 matches on its own side to get the
                // same battle each run.
                info.Environment["UNITY_RANDOM_SEED"] = "7";
                process = Process.Start(info);
                // The handler is attached before BeginErrorReadLine so no stderr line is missed; a
                // null Data marks the end of the stream.
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
                process.BeginErrorReadLine();
            }

            /// <summary>Runs the commands, then answers what the screen shows.</summary>
            public string Do(string commands)
            {
                // After the commands, show prints the screen. The reply to ? is expected to start
                // with "commands:", and that line ends the read, so what comes before it is the
                // screen alone.
                process.StandardInput.WriteLine(commands + "\nshow\n?");
                var shown = new StringBuilder();
                // Reads block until the host writes. If the stream ends, the text read so far is
                // returned.
                for (string line; (line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("commands:");) shown.AppendLine(line);
                log.Append(shown);
                return shown.ToString();
            }

            public void Dispose()
            {
                // The host is asked to quit and killed if it is still running after 5 s. Errors
                // are ignored because the process may already have exited.
                try { process.StandardInput.WriteLine("quit"); if (!process.WaitForExit(5000)) process.Kill(); } catch (Exception) { }
                process.Dispose();
            }
        }

        /// <summary>This player's frames and the other's, in turns, until the condition holds.</summary>
        static string Until(Player player, Other other, string commands, Func<string, bool> done, string what, int tries = 150)
        {
            string shown = "";
            for (int i = 0; i < tries; i++)
            {
                // Each round gives this side 5 frames, then sends the commands to the other;
                // neither side stops while waiting.
                player.Frames(5);
                shown = other.Do(commands);
                if (done(shown)) return shown;
                // The short sleep gives the host and the network real time as well as frames.
                System.Threading.Thread.Sleep(20);
            }
            // On time-out the message collects this side's box text and exceptions, plus the
            // other's last screen and stderr.
            throw new Xunit.Sdk.XunitException("waited for " + what + "; here: " + (Engine.Find(Box + "labBody") != null ? Player.Label(Box + "labBody") : "no box") + "; here: " + string.Join("\n", UnityEngine.Debug.exceptions) + "; the other shows:\n" + shown + other.errors);
        }

        static void UntilHere(Player player, Func<bool> done, string what)
        {
            // Up to 600 frames with a 20 ms sleep each: roughly twelve seconds or more of real
            // time for network answers.
            for (int i = 0; i < 600 && !done(); i++) { player.Frames(1); System.Threading.Thread.Sleep(20); }
            Assert.True(done(), what);
        }

        /// <summary>A click on a button of one row among rows of the same name.</summary>
        static void Click(Player player, Component row, string button)
        {
            // Rows share their child names, so a path lookup cannot tell them apart. The click is
            // sent to the row's own child.
            UICamera.Notify(row.transform.Find(button).gameObject, "OnClick", null);
            player.Frames(5);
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
                // Both Pokemon are level 30; the helper's summary gives the number each action
                // needs.
                for (int i = 0; i < 2; i++) d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(30));
            });
            MonoSingleton<AchievementTool>.Instance.achiDataList.Add(new AchievementTool.AchiData { hashID = 5014, isGet = true });
            // The save must be made before StartOther copies the folder, or the other game would
            // not have this party.
            DataManager.I.SaveData("lan");
        }

        static void Copy(string from, string to)
        {
            // Folders are created first so that every file copy has its target directory.
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dir.Replace(from, to));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(file, file.Replace(from, to), true);
        }

        static Other StartOther(Player player)
        {
            string folder = Path.Combine(player.root, "other");
            // The other gets its own copy, so the two games write separate saves.
            Copy(player.Persistent, folder);
            var other = new Other(folder);
            Until(player, other, "wait 10", s => s.Contains("btnContinue"), "the other's title");
            // Continue, load the first save, confirm, then wait for Play.
            other.Do("click btnPanel/btnContinue\nwait 10\nclick load_Item(Clone)/btnLoad\nwait 5\nclick pnl_confirmation/root/btnAccept\nwait 200");
            Until(player, other, "wait 10", s => s.Contains("hero:"), "the other in Play");
            // The LAN scene is loaded in the other game by command, as LoadSceneByName does on
            // this side.
            Until(player, other, "scene LanSys\nwait 100", s => s.Contains("Panel_Lan/root/mainPage/btnMakeRoom"), "the other's LAN system");
            return other;
        }

        /// <summary>This player makes a room; the other finds it by the UDP search and joins: both see two players.</summary>
        static Other MeetInARoom(Player player)
        {
            // Set before StartOther, so the host process inherits it along with the rest of the
            // environment, and the UDP search stays on this machine.
            Environment.SetEnvironmentVariable("UNITY_LAN_BROADCAST", "127.0.0.1");
            ReadyForLan(player);
            LoadSceneManager.Instance.LoadSceneByName("LanSys");
            UntilHere(player, () => Engine.Find(Lan + "mainPage/btnMakeRoom") != null, "the LAN system");
            player.Click(Lan + "mainPage/btnMakeRoom");
            // Making a room asks for a confirmation first.
            Accept(player);
            UntilHere(player, () => Engine.Find(Lan + "room") != null, "the room");

            Other other = StartOther(player);
            other.Do("click Panel_Lan/root/mainPage/btnRoomList");
            Until(player, other, "wait 10", s => s.Contains("tabRoomList/prefabRoomItem(Clone)"), "the room found");
            Until(player, other, "click tabRoomList/prefabRoomItem(Clone)\nwait 10", s => s.Contains("Panel_Lan/root/room/"), "the other in the room");
            // Both sides must list two players: two labNick labels on the other's screen and two
            // player nodes here.
            Until(player, other, "wait 5", s => s.Split('\n').Count(l => l.Contains("labNick")) == 2 && RPCInRoom.Instance.GetPlayerNodeSize() == 2, "two players on both sides");
            return other;
        }

        [Fact]
        public void L1_TwoPlayersInARoomSeeEachOtherViewATeamAndAGiftChangesHands()
        {
            using (var player = new Player())
            using (Other other = MeetInARoom(player))
            {
                // The other's save is a copy of this one, so its team size is the same number.
                int mine = DataManager.I.currData.GetPokemonSize();

                // view the other's team: a row a Pokemon of theirs
                UIPlayerNode them = Engine.Find(Lan + "room").GetComponentsInChildren<UIPlayerNode>().Single(n => n.id != Network.player);
                Click(player, them, "btnLookUp");
                Until(player, other, "wait 5", _ => Engine.Find(Lan + "lookUp") != null && Engine.Find(Lan + "lookUp").GetComponentsInChildren<UIPkmNode>().Length == mine, "their team");
                player.Click(Lan + "lookUp/btnExitLookUp");

                // gift the second Pokemon: the other accepts it, it leaves this party and joins theirs
                them = Engine.Find(Lan + "room").GetComponentsInChildren<UIPlayerNode>().Single(n => n.id != Network.player);
                PokemonData gift = DataManager.I.currData.GetPokemon(1);
                Click(player, them, "btnGift");
                UntilHere(player, () => Engine.Find(Lan + "lookUp") != null, "the gift's choice");
                // Row 1 of the choice is the second Pokemon, the one captured as gift above.
                Click(player, Engine.Find(Lan + "lookUp").GetComponentsInChildren<UIPkmNode>()[1], "btnGift");
                Accept(player);
                Until(player, other, "wait 5", s => s.Contains(" offers you pkm_"), "the gift offered");
                // Accepting on the other side shows its panel for the Pokemon it received.
                Until(player, other, "click pnl_confirmation/root/btnAccept\nwait 90", s => s.Contains("Panel_GetCeleMonsterData"), "the gift taken");
                // k8351 is the box that confirms the gift has been sent, shown on this side.
                Until(player, other, "wait 5", _ => Engine.Find(Box + "labBody") != null && Player.Label(Box + "labBody") == "k8351", "the gift sent");
                Assert.Equal(mine - 1, DataManager.I.currData.GetPokemonSize());
                Assert.DoesNotContain(gift, DataManager.I.currData.GetPokemons());
                player.Click(Box + "btnAccept");
                Click(player, Engine.Find(Lan + "room").GetComponentsInChildren<UIPlayerNode>().Single(n => n.id != Network.player), "btnLookUp");
                // Their team now has one more than at the start: mine + 1.
                Until(player, other, "wait 5", _ => Engine.Find(Lan + "lookUp") != null && Engine.Find(Lan + "lookUp").GetComponentsInChildren<UIPkmNode>().Length == mine + 1, "their team with the gift");
                player.Click(Lan + "lookUp/btnExitLookUp");

                // the other leaves the room, then the LAN system: back in Play; this room has one player again
                Until(player, other, "click Panel_GetCeleMonsterData/root/btnAccept\nwait 10\nclick Panel_Lan/root/room/btnExitRoom\nwait 10\nclick Panel_Lan/root/mainPage/btnExitMainPage\nwait 100", s => s.Contains("hero:"), "the other back in Play");
                Until(player, other, "wait 5", _ => RPCInRoom.Instance.GetPlayerNodeSize() == 1, "the other gone");
                Assert.Empty(UnityEngine.Debug.exceptions);
                Assert.DoesNotContain("Exception", other.errors.ToString());
            }
        }

        /// <summary>True when a shown "hp/max" is below its max.</summary>
        static bool Hurt(string shown)
        {
            // Matches each "hpValue label=\"a/b\"" and is true when any a is less than its b.
            return System.Text.RegularExpressions.Regex.Matches(shown, @"hpValue label=""(\d+)/(\d+)""").Cast<System.Text.RegularExpressions.Match>()
                .Any(m => int.Parse(m.Groups[1].Value) < int.Parse(m.Groups[2].Value));
        }

        static string HpLabels()
        {
            // Writes this side's active HP labels in the same format as the host's screen, so Hurt
            // can read both sides.
            return string.Concat(UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == "hpValue" && l.gameObject.activeInHierarchy).Select(l => "hpValue label=\"" + l.text + "\"\n"));
        }

        [Fact]
        public void L2_ALanBattleRunsToAResultOnBothSides()
        {
            using (var player = new Player())
            using (Other other = MeetInARoom(player))
            {
                UnityEngine.Random.InitState(7); // as the other's UNITY_RANDOM_SEED: the same battle each run
                // The host needs the other to be ready before it can start the battle.
                Until(player, other, "click Panel_Lan/root/room/btnReady\nwait 5", s => s.Contains("labTips"), "the other ready");
                player.Click(Lan + "room/btnStartBattle");
                const string Fight = "FightScenes(Clone)/Panel_Fighting/";
                // Both sides must show the first skill button before any move is made.
                Until(player, other, "wait 10", s => s.Contains(Fight + "selectPanel/skillPanel/0") && Engine.Find(Fight + "selectPanel/skillPanel/0") != null, "the battle on both sides");

                // each side uses its first skill: the turn hurts a Pokemon, as both sides' HP bars show
                player.Click(Fight + "selectPanel/skillPanel/0");
                // The other uses its first skill too. The turn counts only when both screens show
                // a Pokemon below its maximum HP.
                Until(player, other, "click " + Fight + "selectPanel/skillPanel/0\nwait 10", s => s.Contains("hpValue") && Hurt(s) && Hurt(HpLabels()), "the turn on both sides");

                // each side goes on with its first skill, or sends its next Pokemon in after a knockout, until both show a result
                Func<string, bool> result = s => s.Contains(Fight + "winPanel") || s.Contains(Fight + "losePanel");
                // Each round clicks the other's skill or switch button. The predicate makes the
                // same clicks on this side for whichever button is present, so both sides keep
                // playing.
                string end = Until(player, other, "click " + Fight + "selectPanel/skillPanel/0\nclick " + Fight + "selectPanel/elvesPanel/0\nwait 10", s =>
                {
                    foreach (string choice in new[] { "selectPanel/skillPanel/0", "selectPanel/elvesPanel/0" })
                        if (Engine.Find(Fight + choice) != null) player.Click(Fight + choice);
                    return result(s) && (Engine.Find(Fight + "winPanel") != null || Engine.Find(Fight + "losePanel") != null);
                }, "the result on both sides", 600);
                // Exactly one side shows winPanel: this side wins if and only if the other does
                // not.
                Assert.NotEqual(Engine.Find(Fight + "winPanel") != null, end.Contains(Fight + "winPanel")); // one side wins, the other loses
                Assert.Empty(UnityEngine.Debug.exceptions);
                Assert.DoesNotContain("Exception", other.errors.ToString());
            }
        }
    }
}

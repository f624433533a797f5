/*
 * Runs a GameServer.Server in a new temp folder, optionally seeded with store.json, and points the
 * game's environment variables at its TCP and HTTP ports. Store rereads the file on each access.
 * Code scrapes six-digit codes from the captured log. Dispose stops the server, clears the
 * variables and deletes the folder.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

namespace GameTests
{
    /// <summary>The server stand-in (accounts, cloud, network time) in a folder of its own, on free ports, the game's
    /// settings pointed at it.</summary>
    internal sealed class TestServer : IDisposable
    {
        public readonly string folder = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter log = new StringWriter();
        Server server;

        public TestServer(int deviceLimit = 3, Store store = null)
        {
            Directory.CreateDirectory(Path.Combine(folder, "zips"));
            if (store != null) File.WriteAllText(Path.Combine(folder, "store.json"), JsonSerializer.Serialize(store));
            // Ports 0 and 0 are passed; the ports in use are read back from TcpPort and HttpPort.
            server = new Server(folder, 0, 0, deviceLimit, log);
            Environment.SetEnvironmentVariable("ACCOUNT_SERVER", "127.0.0.1:" + server.TcpPort);
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "www.hko.gov.hk=127.0.0.1:" + server.HttpPort);
        }

        public Store Store { get { return JsonSerializer.Deserialize<Store>(File.ReadAllText(Path.Combine(folder, "store.json"))); } }

        /// <summary>The last code the server "mailed" (printed) with that text before it.</summary>
        public string Code(string what, string email)
        {
            // The email is escaped for the pattern but what is not. With several matches, the last
            // one wins.
            MatchCollection all = Regex.Matches(log.ToString(), what + " for " + Regex.Escape(email) + @": (\d{6})");
            Assert.True(all.Count > 0, "no " + what + " in the server's log");
            return all[all.Count - 1].Groups[1].Value;
        }

        public void Stop()
        {
            // Nulling the field lets Stop run again, or through Dispose, without a second Dispose.
            if (server != null) server.Dispose();
            server = null;
        }

        public void Dispose()
        {
            Stop();
            Environment.SetEnvironmentVariable("ACCOUNT_SERVER", null);
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
            Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", null);
            // An IOException while deleting is ignored, so the folder may remain.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}

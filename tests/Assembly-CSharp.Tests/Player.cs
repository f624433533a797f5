using System;
using System.IO;
using UnityEngine;

namespace GameTests
{
    /// <summary>A fresh player for each test: empty scene, its own persistent and streaming folders.</summary>
    public sealed class Player : IDisposable
    {
        public readonly string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        public string Persistent { get { return Path.Combine(root, "persistent"); } }
        public string Streaming { get { return Path.Combine(root, "streaming"); } }

        public Player()
        {
            Directory.CreateDirectory(Persistent);
            Directory.CreateDirectory(Streaming);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Persistent);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Streaming);
            Engine.Reset();
            UnityEngine.Debug.exceptions.Clear();
        }

        public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}

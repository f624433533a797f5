/*
 * Checks bundle install: a compressed file named with version 3 and a record mapping Panel_Start
 * to "3" are written, and the records are loaded. The first CheckFile unpacks it into persistent
 * Data, reporting progress once; the second finds it present, reports nothing, yet still
 * completes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class DataInstallTests
    {
        [Fact]
        public void CheckFileUnpacksEachRecordedBundleOnceWithProgress()
        {
            using (var player = new Player())
            {
                string plain = Path.Combine(player.root, "Panel_Start.txt");
                File.WriteAllText(plain, "Panel_Start: Panel_Start");
                ProjFileManager.CompressFileLZMA(plain, Path.Combine(player.Streaming, "Panel_Start__3.bytes"));
                File.WriteAllText(Path.Combine(player.Streaming, "FileRecordT.dat"), "{\"Panel_Start\":\"3\"}");

                var manager = new GameObject("GameManager").AddComponent<ProjFileManager>();
                bool recorded = false;
                manager.InintFileNameRecords(() => recorded = true);
                // Record loading runs over frames, so some frames must pass before the callback
                // fires.
                player.Frames(3);
                Assert.True(recorded);

                var progress = new List<string>();
                bool done = false;
                manager.CheckFile(() => done = true, (curr, max, first) => progress.Add(curr + "/" + max + " " + first));
                player.Frames(5);
                Assert.True(done);
                Assert.Equal(new[] { "1/1 True" }, progress);
                // The unpacked bundle must equal the plain text that was compressed.
                Assert.Equal(File.ReadAllText(plain), File.ReadAllText(Path.Combine(player.Persistent, "Data", "Panel_Start__3.unity3d")));

                progress.Clear();
                done = false;
                manager.CheckFile(() => done = true, (curr, max, first) => progress.Add(curr + "/" + max));
                player.Frames(5);
                Assert.True(done);
                Assert.Empty(progress);
            }
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace GameTests
{
    /// <summary>M4: every area where a story step, a side quest or the Nami cave puts an NPC (NPCAreaDatas.txt), and each
    /// story tile's map (TransferDatas.txt taskEventDatas), is reached on foot from the new game's start through the data's
    /// doors (layer 11 tile 6), roads (19) and area passes (100-124), each on its map's event tiles and joined to its pair.</summary>
    public class ReachTests
    {
        class Transfers
        {
            /// <summary>
            /// Field names match the JSON keys. Lists start empty so an absent key leaves no null.
            /// </summary>
            public List<TransferPoint> transferPoints = new List<TransferPoint>();
            public List<TransferPointX> transferPointXs = new List<TransferPointX>();
            public List<PassCheckNode> passCheckNodes = new List<PassCheckNode>();
            public List<TaskEventData> taskEventDatas = new List<TaskEventData>();
            public List<MapAreaNodeData> areaNodes = new List<MapAreaNodeData>();
            public List<FastTravelPoint> fastTravelPoints = new List<FastTravelPoint>();
            public List<UsePoint> usePoints = new List<UsePoint>();
        }

        class Npcs
        {
            public List<NPCAreaData> areaDatas = new List<NPCAreaData>();
            public List<NPCLoadData> taskNpcLoadDatas = new List<NPCLoadData>();
        }

        static T Read<T>(string name) where T : new()
        {
            T t = new T();
            // PopulateObject fills the new object in place. Keys without a matching field are
            // skipped.
            JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(Player.Repo, "Assets", "Resources", name)), t);
            return t;
        }

        /// <summary>The map's event tiles: "layer,x,y" -> event id.</summary>
        static Dictionary<string, int> Tiles(MapAreaType map)
        {
            // A missing event file gives no tiles, so that map's doors and roads give no edges.
            string file = Path.Combine(Player.Repo, "Assets", "StreamingAssets", map + "_Event.unity3d");
            var tiles = new Dictionary<string, int>();
            if (!File.Exists(file)) return tiles;
            string line = File.ReadAllLines(file).FirstOrDefault(l => l.Trim().StartsWith("tk2dTileMap.tiles ="));
            // Keeps what follows the first '=' and splits it into entries such as "11,140,57=6".
            // With no tiles line, "=" leaves nothing to split.
            foreach (string e in (line ?? "=").Split(new[] { '=' }, 2)[1].Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                tiles[e.Split('=')[0]] = int.Parse(e.Split('=')[1]);
            return tiles;
        }

        /// <summary>A map's area by its number (the Wood and Water data give some areas as the ints the code casts).</summary>
        static string Key(MapAreaType map, GameAreaType area) { return map + "/" + (int)area + " " + area; }

        [Fact]
        public void M4_EveryStoryAndSideAreaAndTheNamiCaveIsReachedFromTheStartByDoorsRoadsAndPasses()
        {
            Transfers t = Read<Transfers>("TransferDatas.txt");
            Npcs n = Read<Npcs>("NPCAreaDatas.txt");
            var tiles = new Dictionary<MapAreaType, Dictionary<string, int>>();
            System.Func<MapAreaType, int, int, int> tile = (m, x, y) =>
            {
                // Each map's file is read once, then kept.
                if (!tiles.ContainsKey(m)) tiles[m] = Tiles(m);
                int id;
                // Only layer 11 counts. A tile with no event gives 0.
                return tiles[m].TryGetValue("11," + x + "," + y, out id) ? id : 0;
            };
            var edges = new List<KeyValuePair<string, string>>();
            System.Action<MapAreaType, GameAreaType, MapAreaType, GameAreaType> edge = (m1, a1, m2, a2) =>
                edges.Add(new KeyValuePair<string, string>(Key(m1, a1), Key(m2, a2)));
            // a door or road leads to its pair from its tile
            foreach (TransferPoint p in t.transferPoints)
                if (p.correlationPoint != null && p.mapPosList.Exists(q => tile(p.mapArea, q.x, q.y) == 6))
                    edge(p.mapArea, p.gameArea, p.correlationPoint.mapArea, p.correlationPoint.gameArea);
            foreach (TransferPointX p in t.transferPointXs)
                if (p.correlationPointX != null && p.mapPosList.Exists(q => tile(p.mapArea, q.x, q.y) == 19))
                    edge(p.mapArea, p.gameArea, p.correlationPointX.mapArea, p.correlationPointX.gameArea);
            // a pass joins its two areas both ways when its tiles are on the map
            foreach (PassCheckNode p in t.passCheckNodes)
            {
                if (!tiles.ContainsKey(p.mapArea)) tiles[p.mapArea] = Tiles(p.mapArea);
                // The pass's event must appear on layer 11 somewhere on its map.
                if (!tiles[p.mapArea].Any(e => e.Value == p.eventID && e.Key.StartsWith("11,"))) continue;
                edge(p.mapArea, p.data1.gameArea, p.mapArea, p.data2.gameArea);
                edge(p.mapArea, p.data2.gameArea, p.mapArea, p.data1.gameArea);
            }
            // a town's quick entries (the time-space tower's door) and the wind city tower's pads
            foreach (MapAreaNodeData node in t.areaNodes)
                foreach (GameAreaType q in node.quickEnterList)
                {
                    FastTravelPoint fp = t.fastTravelPoints.Find(f => f.gameArea == q);
                    // One way only: each area of the town leads to its quick entry.
                    if (fp != null) foreach (GameAreaType a in node.gameAreasList) edge(fp.mapArea, a, fp.mapArea, q);
                }
            foreach (UsePoint u in t.usePoints)
                foreach (UsePoint v in t.usePoints.Where(v => v.map == u.map)) edge(u.map, u.area, v.map, v.area);

            var reached = new HashSet<string> { Key(MapAreaType.TM_Wood, GameAreaType.WO_T1_H4_L1) };
            for (bool more = true; more; )
            {
                more = false;
                // Repeats until a full pass adds nothing. Doors and roads are one way, so an area
                // counts only if a path leads into it.
                foreach (var e in edges) if (reached.Contains(e.Key) && reached.Add(e.Value)) more = true;
            }

            // Sorted, so the failure message lists areas in a stable order.
            var needed = new SortedSet<string>();
            foreach (NPCAreaData a in n.areaDatas)
            {
                needed.Add(Key(a.mapArea, a.gameArea));
                foreach (NPCLoadData l in a.loadDatas) needed.Add(Key(l.mapType, l.areaType));
            }
            foreach (NPCLoadData l in n.taskNpcLoadDatas) needed.Add(Key(l.mapType, l.areaType));
            // The Nami cave is added by hand; NPC data alone doesn't name it.
            needed.Add(Key(MapAreaType.TM_naimei, GameAreaType.NM_F1_A1));
            var missing = needed.Where(a => !reached.Contains(a)).ToList();
            // A story tile counts as reached when any area of its map is reached.
            missing.AddRange(t.taskEventDatas.Select(d => d.mapArea + "/(story tile " + d.eventID + ")")
                .Where(s => !reached.Any(r => r.StartsWith(s.Split('/')[0] + "/"))));
            Assert.True(missing.Count == 0, "not reached from the start: " + string.Join(", ", missing));
        }
    }
}

// Stand-in for 2D Toolkit's tile map (tk2dTileMap, tk2dTileMapData, tk2dRuntime.TileMap.TileInfo): the layers' tile
// ids are kept in memory, nothing is drawn. The prefab text sets them through plain fields of tk2dTileMap:
//   width, height   the map's size in tiles (a tile is 1 x 1 in the map's local units);
//   layers          the number of layers (tk2dTileMap.layers = 13), each with its z (data.Layers[i].z, 0 here);
//   tiles           the tiles that are not empty: entries "layer,x,y=tileId" separated by spaces or ';'
//                   (no ':', which the prefab text reads as an object line);
//   tileInfo        the intVal of a tile id's TileInfo: entries "tileId=intVal" (ids not named have no TileInfo).
// GetTilePosition is in world space, as tk2d's; tile (x, y) is centred on it, so a position belongs to the tile
// whose centre is nearest.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
    /// <summary>The data a tile map keeps per tile id.</summary>
    public class TileInfo
    {
        public int intVal;
    }
}

/// <summary>In tk2d the map's settings asset; here a view of the map's layers.</summary>
public class tk2dTileMapData
{
    [Serializable]
    public class LayerInfo
    {
        public float z;
    }

    public List<LayerInfo> Layers { get; private set; }
    internal tk2dTileMapData(List<LayerInfo> layers) { Layers = layers; }
}

public class tk2dTileMap : MonoBehaviour
{
    public int width;
    public int height;
    public List<tk2dTileMapData.LayerInfo> layers = new List<tk2dTileMapData.LayerInfo>();
    public string tiles = "";
    public string tileInfo = "";
    /// <summary>The object holding the map's meshes; here an empty object.</summary>
    public GameObject renderData;

    string parsedTiles, parsedInfo;
    Dictionary<long, int> tileIds;
    Dictionary<int, int> intVals;

    public tk2dTileMapData data { get { return new tk2dTileMapData(layers); } }

    public Vector3 GetTilePosition(int x, int y)
    {
        return transform.TransformPoint(new Vector3(x, y, 0f));
    }

    /// <summary>The tile id at a world position on a layer, -1 when the position is off the map or the tile is empty.</summary>
    public int GetTileIdAtPosition(Vector3 position, int layer)
    {
        if (layer < 0 || layer >= layers.Count) return -1;
        Vector3 local = transform.InverseTransformPoint(position);
        int x = Mathf.RoundToInt(local.x), y = Mathf.RoundToInt(local.y);
        if (x < 0 || y < 0 || x >= width || y >= height) return -1;
        if (!ReferenceEquals(parsedTiles, tiles))
        {
            tileIds = new Dictionary<long, int>();
            foreach (string e in Entries(tiles))
            {
                string[] p = e.Split(',', '=');
                tileIds[Key(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]))] = int.Parse(p[3]);
            }
            parsedTiles = tiles;
        }
        int id;
        return tileIds.TryGetValue(Key(layer, x, y), out id) ? id : -1;
    }

    public tk2dRuntime.TileMap.TileInfo GetTileInfoForTileId(int tileId)
    {
        if (!ReferenceEquals(parsedInfo, tileInfo))
        {
            intVals = new Dictionary<int, int>();
            foreach (string e in Entries(tileInfo))
            {
                string[] p = e.Split('=');
                intVals[int.Parse(p[0])] = int.Parse(p[1]);
            }
            parsedInfo = tileInfo;
        }
        int v;
        return intVals.TryGetValue(tileId, out v) ? new tk2dRuntime.TileMap.TileInfo { intVal = v } : null;
    }

    static string[] Entries(string text) { return text.Split(new[] { ' ', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries); }
    static long Key(int layer, int x, int y) { return ((long)layer << 40) | ((long)x << 20) | (uint)y; }
}

/*
 * ScriptableObject asset that keeps the tile tips in one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileMapTipsDataMgr : ScriptableObject
{
    [SerializeField]
    private List<TileMapTipsData> database = new List<TileMapTipsData>();

    public List<TileMapTipsData> GetData()
    {
        // Returns the live list rather than a copy, so a caller's changes alter the asset's data.
        return database;
    }

    public TileMapTipsData GetData(int x, int y, GameAreaType areaId, MapAreaType mapId)
    {
        // A linear scan that returns the first entry matching all four keys, so a later duplicate
        // is never found. It returns null when nothing matches.
        for(int i = 0, count = database.Count; i < count; i++)
        {
            TileMapTipsData tipsData = database[i];
            if (tipsData.mapId == mapId && tipsData.areaId == areaId && 
                tipsData.x == x && tipsData.y == y)
            {
                return tipsData;
            }
        }
        return null;
    }
}

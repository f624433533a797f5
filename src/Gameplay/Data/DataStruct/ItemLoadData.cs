/*
 * Serializable placement of an item: hashId, map and area, grid coordinates, a data string and a
 * load state.
 */
using System;

[Serializable]
public class ItemLoadData
{
    public int hashId;
    public MapAreaType mapType;
    public GameAreaType areaType;
    public int x;
    public int y;
    public string data;
    public LoadState loadState;
}

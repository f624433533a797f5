using System;

// An area the hero has entered, kept in GameData.mapActAreas (TransferManager.SetArea adds it, CheckAreaAction reads it).
[Serializable]
public class MapActNode
{
    public MapAreaType mapArea;
    public GameAreaType gameArea;
}

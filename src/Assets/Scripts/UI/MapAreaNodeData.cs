using System.Collections.Generic;

// A town or road of the world map as data: its areas, quick-travel areas, and index.
[System.Serializable]
public class MapAreaNodeData
{
    public List<GameAreaType> gameAreasList;
    public List<GameAreaType> quickEnterList;
    public int kID;
}

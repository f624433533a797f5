// A place the hero can be sent to: map, area, tile and facing.
[System.Serializable]
public class FastTravelPoint
{
    public MapAreaType mapArea;
    public GameAreaType gameArea;
    public RoleDir roleDir;
    public int x;
    public int y;
}

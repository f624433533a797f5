using System;

// A tile on the map.
[Serializable]
public class MapPoint
{
    public int x;
    public int y;

    public MapPoint()
    {
    }

    public MapPoint(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

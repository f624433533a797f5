using System;
using System.Collections.Generic;

// A door or exit on the map: its tiles, how it is used (on reaching it, or leaving it in mLeaveDir),
// and the point it leads to, where the hero comes in facing mEnterDir.
[Serializable]
public class TransferPoint
{
    public MapAreaType mapArea;
    public GameAreaType gameArea;
    public List<MapPoint> mapPosList = new List<MapPoint>();
    public bool reachActive;
    public RoleDir mLeaveDir;
    public RoleDir mEnterDir;
    public bool isQuickReturnPos;
    public TransferPoint correlationPoint;

    /// <summary>The tile in front of the point, in mEnterDir: the door stays behind the hero.</summary>
    public MapPoint GetEnterPos()
    {
        MapPoint p = mapPosList[0];
        switch (mEnterDir)
        {
            case RoleDir.up: return new MapPoint(p.x, p.y + 1);
            case RoleDir.down: return new MapPoint(p.x, p.y - 1);
            case RoleDir.left: return new MapPoint(p.x - 1, p.y);
            case RoleDir.right: return new MapPoint(p.x + 1, p.y);
        }
        return new MapPoint(p.x, p.y);
    }
}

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

    public MapPoint GetEnterPos()
    {
        throw new NotImplementedException();
    }
}

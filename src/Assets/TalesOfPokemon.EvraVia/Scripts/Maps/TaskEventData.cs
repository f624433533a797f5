using System;
using System.Collections.Generic;

// A story tile of a map (event 125..149 on the event map's layer 10): the missions it can start.
[Serializable]
public class TaskEventData
{
    public MapAreaType mapArea;
    public int eventID;
    public List<int> missionIds = new List<int>();
}

using System;
using System.Collections.Generic;

// The NPCs of one area (RoleManager's data): their table rows, and where and how each stands at first.
[Serializable]
public class NPCAreaData
{
    public MapAreaType mapArea;
    public GameAreaType gameArea;
    public List<NPCCData> npcs = new List<NPCCData>();
    public List<NPCLoadData> loadDatas = new List<NPCLoadData>();
}

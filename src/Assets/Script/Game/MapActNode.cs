using System;

// A map area's activity record, kept in GameData.mapActAreas.
[Serializable]
public class MapActNode
{
}

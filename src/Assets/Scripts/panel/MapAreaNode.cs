/*
 * Inspector data for one map area. Two context-menu commands fill gameAreasList and quickEnterList
 * by parsing the description strings through UnifiedChange.GetGameAreas, while
 * mapAreaQuickEnterList is only ever set by hand.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapAreaNode : MonoBehaviour
{
    public MapAreaType mapArea;
    public GameAreaType gameArea;
    public bool showEnter;
    public bool complete;
    public string areasDes;
    public List<GameAreaType> gameAreasList;
    public List<MapAreaType> mapAreaQuickEnterList;
    public List<GameAreaType> quickEnterList;
    public string areasDes_quickEnter;

    [ContextMenu("GetGameAreas")]
    public void GetGameAreas()
    {
        gameAreasList = UnifiedChange.GetGameAreas(areasDes);
    }

    [ContextMenu("GetGameArreas_quickEnter")]
    public void GetGameArreas_quickEnter()
    {
        quickEnterList = UnifiedChange.GetGameAreas(areasDes_quickEnter);
    }
}

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// Knows which map and area the hero is in, and the map's transfer points, pass checks and fast-travel points
// (Resources "TransferDatas": {"areaNodes": [...], "transferPoints": [...], ...}, one entry a list below).
public class TransferManager : MonoBehaviour
{
    public static TransferManager Instance { get; private set; }

    public MapAreaType currMapArea { get; private set; }
    public GameAreaType currGameArea { get; private set; }

    /// <summary>The world map's towns and roads (Panel_Map.GetAreas / GetRoads).</summary>
    public List<MapAreaNodeData> areaNodes = new List<MapAreaNodeData>();
    public List<MapAreaNodeData> roadNodes = new List<MapAreaNodeData>();
    public List<FastTravelPoint> fastTravelPoints = new List<FastTravelPoint>();
    public List<TransferPoint> transferPoints = new List<TransferPoint>();
    public List<TransferPointX> transferPointXs = new List<TransferPointX>();
    public List<PassCheckNode> passCheckNodes = new List<PassCheckNode>();
    public List<TaskEventData> taskEventDatas = new List<TaskEventData>();
    public List<GameAreaType> noBicycleAreas = new List<GameAreaType>();
    public List<GameAreaType> noFlyAreas = new List<GameAreaType>();
    /// <summary>The dark areas (LightMaskCtrl).</summary>
    public List<GameAreaType> lightMaskAreas = new List<GameAreaType>();

    void Awake()
    {
        Instance = this;
        JsonConvert.PopulateObject(Resources.Load<TextAsset>("TransferDatas").text, this);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetArea(MapAreaType mapArea, GameAreaType gameArea)
    {
        GameAreaType old = currGameArea;
        currMapArea = mapArea;
        currGameArea = gameArea;
        if (!CheckAreaAction(mapArea, gameArea))
        {
            DataManager.I.currData.mapActAreas.Add(new MapActNode { mapArea = mapArea, gameArea = gameArea });
        }
        EventManager.TriggerEvent("MOE_CHANGE_AREA", this, old, gameArea);
        MapManager.Instance.ShowAreaName(gameArea);
    }

    public void SetArea(TransferPoint tp)
    {
        SetArea(tp.mapArea, tp.gameArea);
    }

    /// <summary>After a save is loaded: a bicycle ride saved where bicycles are not allowed ends.</summary>
    public void CheckPlayerPermission()
    {
        GameData data = DataManager.I.currData;
        if (!IsAllowBicycle() && (data.playState == PlayState.bicycle || data.playState == PlayState.bicycle_idle))
        {
            data.playState = PlayState.idle;
        }
    }

    /// <summary>The areas of the given towns and roads (kIDs on the world map), for area restrictions.</summary>
    public List<GameAreaType> GetGameAreas(int[] towns, int[] fields)
    {
        List<GameAreaType> list = new List<GameAreaType>();
        AddGameAreas(list, areaNodes, towns);
        AddGameAreas(list, roadNodes, fields);
        return list;
    }

    void AddGameAreas(List<GameAreaType> list, List<MapAreaNodeData> nodes, int[] ids)
    {
        if (ids == null)
        {
            return;
        }
        foreach (int id in ids)
        {
            MapAreaNodeData node = nodes.Find(n => n.kID == id);
            if (node != null)
            {
                list.AddRange(node.gameAreasList);
            }
        }
    }

    public bool CheckUseLMask(GameAreaType area)
    {
        return lightMaskAreas.Contains(area);
    }

    public bool IsAllowBicycle()
    {
        return !noBicycleAreas.Contains(currGameArea);
    }

    public bool IsAllowFly()
    {
        return !noFlyAreas.Contains(currGameArea);
    }

    /// <summary>The hero has been in the area (world map, quick travel).</summary>
    public bool CheckAreaAction(MapAreaType mapArea, GameAreaType gameArea)
    {
        return DataManager.I.currData.mapActAreas.Exists(n => n.mapArea == mapArea && n.gameArea == gameArea);
    }

    /// <summary>Whether the area is in a town (else on a road) of the world map, and that node's kID.</summary>
    public void GetAreaTypeAndID(GameAreaType area, ref bool isArea, ref int index)
    {
        MapAreaNodeData node = areaNodes.Find(n => n.gameAreasList.Contains(area));
        isArea = node != null;
        if (node == null)
        {
            node = roadNodes.Find(n => n.gameAreasList.Contains(area));
        }
        if (node != null)
        {
            index = node.kID;
        }
    }

    public string GetGameAreaName(GameAreaType area)
    {
        return MonoSingleton<AreaItemManager>.Instance.GetAreaName(area);
    }

    public FastTravelPoint GetFastTravelPoint(MapAreaType mapArea, GameAreaType gameArea)
    {
        return fastTravelPoints.Find(p => p.mapArea == mapArea && p.gameArea == gameArea);
    }

    public TransferPoint GetTPByPoint(int x, int y)
    {
        return transferPoints.Find(tp => tp.mapArea == currMapArea && tp.mapPosList.Exists(p => p.x == x && p.y == y));
    }

    public TransferPointX GetTPByPointX(int x, int y)
    {
        return transferPointXs.Find(tp => tp.mapArea == currMapArea && tp.mapPosList.Exists(p => p.x == x && p.y == y));
    }

    public PassCheckNode GetPCNodeByID(int eventID)
    {
        return passCheckNodes.Find(n => n.mapArea == currMapArea && n.eventID == eventID);
    }

    /// <summary>The missions of the story tile eventID of the current map.</summary>
    public List<int> GetTaskEventData(int eventID)
    {
        TaskEventData data = taskEventDatas.Find(d => d.mapArea == currMapArea && d.eventID == eventID);
        return data != null ? data.missionIds : new List<int>();
    }
}

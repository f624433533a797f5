using System;
using System.Collections.Generic;
using UnityEngine;

// Knows which map and area the hero is in, and the map's transfer points, pass checks and fast-travel points.
public class TransferManager : MonoBehaviour
{
    public static TransferManager Instance { get; private set; }

    public MapAreaType currMapArea { get; private set; }
    public GameAreaType currGameArea { get; private set; }

    void Awake()
    {
        Instance = this;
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
        EventManager.TriggerEvent("MOE_CHANGE_AREA", this, old, gameArea);
    }

    public void SetArea(TransferPoint tp)
    {
        SetArea(tp.mapArea, tp.gameArea);
    }

    /// <summary>After a save is loaded: what the hero may do where he stands.</summary>
    public void CheckPlayerPermission()
    {
        throw new NotImplementedException();
    }

    /// <summary>The areas of the given towns and fields (indexes into the map's lists), for area restrictions.</summary>
    public List<GameAreaType> GetGameAreas(int[] towns, int[] fields)
    {
        throw new NotImplementedException();
    }

    public bool CheckUseLMask(GameAreaType area)
    {
        throw new NotImplementedException();
    }

    public bool IsAllowBicycle()
    {
        throw new NotImplementedException();
    }

    public bool IsAllowFly()
    {
        throw new NotImplementedException();
    }

    /// <summary>The area is open to the hero (world map, quick travel).</summary>
    public bool CheckAreaAction(MapAreaType mapArea, GameAreaType gameArea)
    {
        throw new NotImplementedException();
    }

    /// <summary>Whether the area is a town (else a road) and its index on the world map.</summary>
    public void GetAreaTypeAndID(GameAreaType area, ref bool isArea, ref int index)
    {
        throw new NotImplementedException();
    }

    public string GetGameAreaName(GameAreaType area)
    {
        throw new NotImplementedException();
    }

    public FastTravelPoint GetFastTravelPoint(MapAreaType mapArea, GameAreaType gameArea)
    {
        throw new NotImplementedException();
    }

    public TransferPoint GetTPByPoint(int x, int y)
    {
        throw new NotImplementedException();
    }

    public TransferPointX GetTPByPointX(int x, int y)
    {
        throw new NotImplementedException();
    }

    public PassCheckNode GetPCNodeByID(int eventID)
    {
        throw new NotImplementedException();
    }

    public List<int> GetTaskEventData(int eventID)
    {
        throw new NotImplementedException();
    }
}

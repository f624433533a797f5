using System;
using System.Collections.Generic;
using UnityEngine;

// Keeps the roles on the map (hero and NPCs): loads and destroys the NPCs of an area, finds them, checks collisions.
public class RoleManager : MonoBehaviour
{
    public static RoleManager Instance { get; private set; }

    /// <summary>The next LoadAreaNPC restores NPCs from the save.</summary>
    public bool npcLoadSave;

    readonly List<RoleBase> roles = new List<RoleBase>();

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

    public void AddRole(RoleBase role)
    {
        if (!roles.Contains(role))
        {
            roles.Add(role);
        }
    }

    public void RemoveRole(RoleBase role)
    {
        roles.Remove(role);
    }

    /// <summary>Another role stands on (or is stepping off) the tile.</summary>
    public bool CheckRoleCollision(RoleBase role, int x, int y)
    {
        foreach (RoleBase r in roles)
        {
            if (r != null && r != role && r.CheckCollision(role, x, y))
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckRoleCollision(int x, int y)
    {
        foreach (RoleBase r in roles)
        {
            if (r != null && r.CheckCollision(x, y))
            {
                return true;
            }
        }
        return false;
    }

    public RoleBase GetRoleInPoint(int x, int y)
    {
        foreach (RoleBase r in roles)
        {
            if (r != null && r.IsInPoint(x, y))
            {
                return r;
            }
        }
        return null;
    }

    /// <summary>The NPC of the current area with that name key, or null.</summary>
    public NPCBase GetNPCByNameKey(string nameKey)
    {
        foreach (RoleBase r in roles)
        {
            NPCBase npc = r as NPCBase;
            if (npc != null && npc.nameKey == nameKey)
            {
                return npc;
            }
        }
        return null;
    }

    public void FindNPCInCurrArea(string nameKey, Action<NPCBase> found)
    {
        found(GetNPCByNameKey(nameKey));
    }

    /// <summary>Where the NPCs of the area stand, for the save.</summary>
    public List<NPCSavData> GetAreaNPCPoints(MapAreaType mapArea, GameAreaType gameArea)
    {
        List<NPCSavData> list = new List<NPCSavData>();
        foreach (RoleBase r in roles)
        {
            NPCBase npc = r as NPCBase;
            if (npc != null && npc.loadData != null && npc.loadData.mapType == mapArea && npc.loadData.areaType == gameArea)
            {
                list.Add(new NPCSavData { key = npc.nameKey, x = npc.tX, y = npc.tY, dir = npc.roleDir });
            }
        }
        return list;
    }

    public void DestroyAreaNPC(MapAreaType mapArea, GameAreaType gameArea)
    {
        foreach (RoleBase r in roles.ToArray())
        {
            NPCBase npc = r as NPCBase;
            if (npc != null && npc.loadData != null && npc.loadData.mapType == mapArea && npc.loadData.areaType == gameArea)
            {
                roles.Remove(npc);
                Destroy(npc.gameObject);
            }
        }
    }

    public void DestroyCurrAreaNPC()
    {
        DestroyAreaNPC(TransferManager.Instance.currMapArea, TransferManager.Instance.currGameArea);
    }

    /// <summary>Loads the NPCs of the area ("NPC_" bundles) and places them; fl when all are in.</summary>
    public void LoadAreaNPC(MapAreaType mapArea, GameAreaType gameArea, Action fl)
    {
        throw new NotImplementedException();
    }

    /// <summary>The NPC with that key in the area, loaded if it is not on the map.</summary>
    public void GetNpcInArea(string nameKey, MapAreaType mapArea, GameAreaType gameArea, Action<NPCBase> fl)
    {
        throw new NotImplementedException();
    }

    /// <summary>The fixed data of the NPCs of an area.</summary>
    public List<NPCCData> GetNPCCData(MapAreaType mapArea, GameAreaType gameArea)
    {
        throw new NotImplementedException();
    }

    public NPCCData GetNPCDataInArea(string nameKey, MapAreaType mapArea, GameAreaType gameArea)
    {
        throw new NotImplementedException();
    }

    public NPCCData GetNPCDataInCurrArea(string nameKey)
    {
        return GetNPCDataInArea(nameKey, TransferManager.Instance.currMapArea, TransferManager.Instance.currGameArea);
    }

    /// <summary>Makes the role an area NPC with that fixed data.</summary>
    public void SetToRCNPC(NPCCData data, NPCBase npc)
    {
        throw new NotImplementedException();
    }

    /// <summary>After a scene load: the story event of the tile the hero stands on, as after an area change.</summary>
    public void CheckRolesEvent()
    {
        foreach (RoleBase r in roles.ToArray())
        {
            if (r is PlayerControl)
            {
                MapManager mapMar = MapManager.Instance;
                mapMar.CheckTaskEventData(mapMar.GetNodeEvent(r.tX, r.tY, 10));
            }
        }
    }
}

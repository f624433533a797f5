using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

// Keeps the roles on the map (hero and NPCs): loads and destroys the NPCs of an area, finds them, checks collisions.
public class RoleManager : MonoBehaviour
{
    public static RoleManager Instance { get; private set; }

    /// <summary>The next LoadAreaNPC restores NPCs from the save.</summary>
    public bool npcLoadSave;

    /// <summary>The NPCs of each area (Resources "NPCAreaDatas": {"areaDatas": [...], "taskNpcLoadDatas": [...]}).</summary>
    public List<NPCAreaData> areaDatas = new List<NPCAreaData>();
    /// <summary>The story NPCs, which the missions move from area to area: where each is when a game begins.</summary>
    public List<NPCLoadData> taskNpcLoadDatas = new List<NPCLoadData>();

    readonly List<RoleBase> roles = new List<RoleBase>();
    /// <summary>The NPCs on the map as NPCs of an area (not the hero's follower), with their area.</summary>
    readonly Dictionary<NPCBase, GameAreaType> rcNPCs = new Dictionary<NPCBase, GameAreaType>();

    void Awake()
    {
        Instance = this;
        JsonConvert.PopulateObject(Resources.Load<TextAsset>("NPCAreaDatas").text, this);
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
        foreach (KeyValuePair<NPCBase, GameAreaType> rc in rcNPCs)
        {
            NPCBase npc = rc.Key;
            if (npc != null && rc.Value == gameArea)
            {
                list.Add(new NPCSavData { key = npc.nameKey, x = npc.tX, y = npc.tY, dir = npc.roleDir });
            }
        }
        return list;
    }

    /// <summary>Destroys the NPCs of the area; the hero's follower stays.</summary>
    public void DestroyAreaNPC(MapAreaType mapArea, GameAreaType gameArea)
    {
        PlayerControl player = PlayerControl.Instance;
        foreach (KeyValuePair<NPCBase, GameAreaType> rc in new List<KeyValuePair<NPCBase, GameAreaType>>(rcNPCs))
        {
            NPCBase npc = rc.Key;
            if (npc == null)
            {
                rcNPCs.Remove(npc);
            }
            else if (rc.Value == gameArea && (player == null || player.henchman != npc))
            {
                rcNPCs.Remove(npc);
                roles.Remove(npc);
                Destroy(npc.gameObject);
            }
        }
    }

    public void DestroyCurrAreaNPC()
    {
        DestroyAreaNPC(TransferManager.Instance.currMapArea, TransferManager.Instance.currGameArea);
    }

    /// <summary>Loads the NPCs of the area ("NPC_" bundles) and places them; fl when all are in.
    /// Their saved state (GameData) is made from the area's data the first time.</summary>
    public void LoadAreaNPC(MapAreaType mapArea, GameAreaType gameArea, Action fl)
    {
        GameData gd = DataManager.I.currData;
        foreach (NPCLoadData d in taskNpcLoadDatas)
        {
            if (gd.GetTaskNPCLoadData(d.key) == null)
            {
                gd.SetTaskNPCLoadData(Clone(d));
            }
        }
        List<NPCLoadData> lds = new List<NPCLoadData>();
        NPCAreaData area = GetAreaData(mapArea, gameArea);
        if (area != null)
        {
            foreach (NPCLoadData d in area.loadDatas)
            {
                NPCLoadData ld = gd.GetNPCLoadData(d.key, gameArea);
                if (ld == null)
                {
                    ld = Clone(d);
                    gd.SetNPCLoadData(ld);
                }
                // a task NPC is loaded from its task record (below); its area record is only read by the story steps
                if (gd.GetTaskNPCLoadData(d.key) == null)
                {
                    lds.Add(ld);
                }
            }
        }
        // a task NPC of this area: of this map, or one the area lists, or one whose map has no such area (a step moves
        // an NPC by its area only)
        lds.AddRange(gd.taskNpcLoadData.FindAll(ld => ld.areaType == gameArea && (ld.mapType == mapArea
            || GetNPCDataInArea(ld.key, mapArea, gameArea) != null || GetAreaData(ld.mapType, gameArea) == null)));
        lds.RemoveAll(ld => ld.loadState == LoadState.DoNotLoad || GetNPCByNameKey(ld.key) != null);
        StartCoroutine(HandleNPCLoad(lds, mapArea, gameArea, fl));
    }

    IEnumerator HandleNPCLoad(List<NPCLoadData> lds, MapAreaType mapArea, GameAreaType gameArea, Action fl)
    {
        List<NPCBase> npcs = new List<NPCBase>();
        foreach (NPCLoadData ld in lds)
        {
            LoadNPC(ld, mapArea, gameArea, npcs.Add);
        }
        while (npcs.Count < lds.Count)
        {
            yield return null;
        }
        yield return null;
        GameData gd = DataManager.I.currData;
        foreach (NPCBase npc in npcs)
        {
            PlaceNPC(npc, mapArea, gameArea);
            NPCSavData sav = npcLoadSave ? gd.npcAreaPoints.Find(p => p.key == npc.nameKey) : null;
            if (sav != null)
            {
                npc.SetRolePoint(sav.x, sav.y);
                npc.SetDirection(sav.dir);
            }
            npc.gameObject.SetActive(npc.loadData.loadState == LoadState.LoadAndActive);
            rcNPCs[npc] = gameArea;
        }
        npcLoadSave = false;
        if (fl != null)
        {
            fl();
        }
    }

    void LoadNPC(NPCLoadData ld, MapAreaType mapArea, GameAreaType gameArea, Action<NPCBase> fl)
    {
        // a task NPC that a story step moved into an area that does not list it keeps the data it has elsewhere
        NPCCData data = GetNPCDataInArea(ld.key, mapArea, gameArea)
            ?? areaDatas.SelectMany(a => a.npcs).FirstOrDefault(n => n.nameKey == ld.key);
        LoadResourceManager.Instance.LoadNPC((NPCType)data.type, go =>
        {
            DontDestroyOnLoad(go);
            NPCBase npc = go.GetComponent<NPCBase>();
            npc.nameKey = ld.key;
            npc.loadData = ld;
            npc.fixedData = data;
            fl(npc);
        });
    }

    /// <summary>At its saved place if a mission set one, else where the area's data puts it; with its task sign.</summary>
    void PlaceNPC(NPCBase npc, MapAreaType mapArea, GameAreaType gameArea)
    {
        NPCLoadData ld = npc.loadData;
        NPCAreaData area = GetAreaData(mapArea, gameArea);
        NPCLoadData d = ld.usePositionSettings || area == null ? null : area.loadDatas.Find(l => l.key == ld.key);
        if (d == null)
        {
            d = ld;
        }
        npc.SetRolePoint(d.x, d.y);
        npc.SetDirection(d.dir);
        if (ld.taskSignType != TaskSignType.nullSign)
        {
            npc.AddTaskSign(ld.taskSignType);
        }
    }

    static NPCLoadData Clone(NPCLoadData d)
    {
        return JsonConvert.DeserializeObject<NPCLoadData>(JsonConvert.SerializeObject(d));
    }

    NPCAreaData GetAreaData(MapAreaType mapArea, GameAreaType gameArea)
    {
        return areaDatas.Find(a => a.mapArea == mapArea && a.gameArea == gameArea);
    }

    /// <summary>The NPC with that key in the area, loaded if it is not on the map (then it is no area NPC).</summary>
    public void GetNpcInArea(string nameKey, MapAreaType mapArea, GameAreaType gameArea, Action<NPCBase> fl)
    {
        NPCBase found = GetNPCByNameKey(nameKey);
        if (found != null)
        {
            fl(found);
            return;
        }
        GameData gd = DataManager.I.currData;
        NPCLoadData ld = gd.GetTaskNPCLoadData(nameKey);
        if (ld == null)
        {
            ld = gd.GetNPCLoadData(nameKey, gameArea);
        }
        if (ld == null)
        {
            ld = Clone(GetAreaData(mapArea, gameArea).loadDatas.Find(l => l.key == nameKey));
            gd.SetNPCLoadData(ld);
        }
        LoadNPC(ld, mapArea, gameArea, npc => StartCoroutine(AfterStart(npc, mapArea, gameArea, fl)));
    }

    IEnumerator AfterStart(NPCBase npc, MapAreaType mapArea, GameAreaType gameArea, Action<NPCBase> fl)
    {
        yield return null;
        PlaceNPC(npc, mapArea, gameArea);
        fl(npc);
    }

    /// <summary>The fixed data of the NPCs of an area.</summary>
    public List<NPCCData> GetNPCCData(MapAreaType mapArea, GameAreaType gameArea)
    {
        NPCAreaData area = GetAreaData(mapArea, gameArea);
        return area != null ? area.npcs : null;
    }

    public NPCCData GetNPCDataInArea(string nameKey, MapAreaType mapArea, GameAreaType gameArea)
    {
        NPCAreaData area = GetAreaData(mapArea, gameArea);
        return area != null ? area.npcs.Find(n => n.nameKey == nameKey) : null;
    }

    public NPCCData GetNPCDataInCurrArea(string nameKey)
    {
        return GetNPCDataInArea(nameKey, TransferManager.Instance.currMapArea, TransferManager.Instance.currGameArea);
    }

    /// <summary>Makes the role an NPC of the current area with that fixed data.</summary>
    public void SetToRCNPC(NPCCData data, NPCBase npc)
    {
        npc.fixedData = data;
        rcNPCs[npc] = TransferManager.Instance.currGameArea;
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

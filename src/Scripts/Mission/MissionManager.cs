using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Owns every mission (built from the table Resources/MissionDataMgr: missions, each with the class that scripts it, and awards),
// routes parameters to them, keeps their states in the save and gives awards.
public class MissionManager : MonoSingleton<MissionManager>
{
    private Dictionary<int, Mission> missions = new Dictionary<int, Mission>();
    private Dictionary<int, MissionAward> awards = new Dictionary<int, MissionAward>();
    private List<IdPairState> cacheStates = new List<IdPairState>();

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        MapManager.Instance.taskEventDataCB = CheckTaskEvent;
    }

    public void Init()
    {
        LoadTable();
    }

    // The player stepped on a story tile carrying these mission ids: the first one open (or the story under way) runs.
    bool CheckTaskEvent(List<int> ids)
    {
        for (int i = 0; i < ids.Count; i++)
        {
            Mission m = GetMission(ids[i]);
            if (m != null && m.state >= (int)MissionState.UnLocked && m.state < (int)MissionState.Finished
                && (Mission.storying == null || Mission.storying == m))
            {
                Mission.storying = m;
                m.HandleParam(new MissionParam() { hashId = m.hashId });
                return true;
            }
        }
        return false;
    }

    void LoadTable()
    {
        missions.Clear();
        awards.Clear();
        JObject db = JObject.Parse(Resources.Load<TextAsset>("MissionDataMgr").text);
        foreach (JObject row in db["missions"])
        {
            string type = (string)row["type"];
            Mission m = (Mission)row.ToObject(string.IsNullOrEmpty(type) ? typeof(Mission) : Type.GetType(type, true));
            missions[m.hashId] = m;
        }
        foreach (Mission m in missions.Values)
        {
            Mission p;
            if (m.parentId != 0 && missions.TryGetValue(m.parentId, out p))
            {
                m.parent = p;
                p.children.Add(m);
            }
        }
        foreach (MissionAward a in db["awards"].ToObject<List<MissionAward>>())
        {
            awards[a.hashId] = a;
        }
    }

    public Mission GetMission(int hashId)
    {
        Mission m;
        missions.TryGetValue(hashId, out m);
        return m;
    }

    public List<T> GetMissions<T>() where T : Mission
    {
        List<T> list = new List<T>();
        foreach (Mission m in missions.Values)
        {
            T t = m as T;
            if (t != null)
            {
                list.Add(t);
            }
        }
        return list;
    }

    // A quest with steps hands the parameter on to its current step.
    public void SendParam(MissionParam mp)
    {
        Mission m = GetMission(mp.hashId);
        if (m == null)
        {
            Debug.LogWarning("No mission " + mp.hashId);
            return;
        }
        while (m.children.Count > 0)
        {
            Mission next = m.children.Find(c => c.state < (int)MissionState.Finished);
            m = next != null ? next : m.children[m.children.Count - 1];
        }
        m.HandleParam(mp);
    }

    public void SetStoryingMission(Mission m)
    {
        Mission.storying = m;
    }

    public void SetStates(List<IdPairState> pairs)
    {
        for (int i = 0; i < pairs.Count; i++)
        {
            Mission m = GetMission(pairs[i].id);
            if (m != null && m.state < (int)pairs[i].toState)
            {
                m.SetState(pairs[i].toState);
            }
        }
    }

    // A state change made to the save before it is loaded: applied by the next SetData.
    public void AddCacheState(IdPairState pair)
    {
        cacheStates.Add(pair);
    }

    public void GetData(out List<MissionData> list, out int storyingId)
    {
        list = new List<MissionData>();
        foreach (Mission m in missions.Values)
        {
            list.Add(new MissionData() { hashId = m.hashId, state = m.state, step = m.step });
        }
        storyingId = Mission.storying != null ? Mission.storying.hashId : -1;
    }

    public void SetData(List<MissionData> list, int storyingId)
    {
        LoadTable();
        for (int i = 0; i < list.Count; i++)
        {
            Mission m = GetMission(list[i].hashId);
            if (m != null)
            {
                m.state = list[i].state;
                m.step = list[i].step;
            }
        }
        SetStates(cacheStates);
        cacheStates.Clear();
        Mission.storying = GetMission(storyingId);
    }

    public MissionAward GetAward(int hashId)
    {
        MissionAward a;
        awards.TryGetValue(hashId, out a);
        return a;
    }

    public bool ApplyAwards(List<int> ids, List<int> amounts)
    {
        bool ok = true;
        for (int i = 0; i < ids.Count; i++)
        {
            ok &= ApplyAwards(ids[i], amounts[i]);
        }
        return ok;
    }

    public bool ApplyAwards(int id, int amount)
    {
        MissionAward award = GetAward(id);
        if (award == null)
        {
            Debug.LogWarning("No award " + id);
            return false;
        }
        GameData gd = DataManager.I.currData;
        switch (award.awardType)
        {
            case AwardType.Gold:
                gd.ChangeGold(amount);
                break;
            case AwardType.Diamond:
                gd.ChangeDiamond(amount);
                break;
            case AwardType.Exp:
                gd.exp2 += amount;
                break;
            case AwardType.Item:
                gd.UpdateItemAmount(award.data[0], amount);
                break;
            case AwardType.Pokemon:
                PokemonDataInDB db = PokemonMgr.Instance.GetPokemonDataInDB(award.data[0]);
                for (int i = 0; i < amount; i++)
                {
                    if (db == null || !gd.CapturePokemon(db.RandomPokemon(1)))
                    {
                        return false;
                    }
                }
                break;
            case AwardType.AcPoint:
                gd.achiPoint += amount;
                break;
        }
        return true;
    }

    // Missions whose finish CollectItem has counted, so the player is told once.
    private HashSet<int> toldFinished = new HashSet<int>();

    // After BattleMgr has told each accepted BattleMission of the defeat: true when that finished a mission whose step did
    // not tell it. A defeat reaches BattleMissions only, and a BattleMission's HandleParam shows k130009 itself once the
    // battle is over, so no finish is left for BattleMgr's own k130009 box.
    public bool DefeatedPkm(int pkmId)
    {
        return false;
    }

    // After MapManager has sent the picked item to its task: true when that made a side mission reach its count and its
    // step did not tell it (a dig quest's step shows its own box, e.g. k130007, as it takes the item). Each finish once.
    public bool CollectItem(int itemId)
    {
        bool untold = false;
        foreach (Mission m in missions.Values)
        {
            if (m.mainType != Mission.MainType.Main && !(m is BattleMission) && !(m is CatchMission)
                && m.state == (int)MissionState.Finished && m.step >= m.maxStep && toldFinished.Add(m.hashId)
                && !UISingleton<UIConfirmationBox>.Instance.opening)
            {
                untold = true;
            }
        }
        return untold;
    }
}

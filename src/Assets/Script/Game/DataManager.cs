/*
 * Keeps the list of save slots and the game being played. Init reads every matching file into two
 * parallel lists, paths and infos, whose positions are the slot indexes; files that don't parse
 * are left out. SaveData adds a slot at the end and writes it, ReplaceData rewrites the current
 * slot, and DeleteData removes one and renumbers the rest. currIndex is -1 while currData has no
 * slot.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 存档管理: the save slots under persistentDataPath/Save/ (AES-encrypted JSON of GameData) and the current data.
/// </summary>
public class DataManager
{
    private static DataManager _i;
    public static DataManager I
    {
        get
        {
            if (_i == null)
            {
                _i = new DataManager();
            }
            return _i;
        }
    }

    private const string FileHead = "GameData_";
    private const string FileExt = ".sav";

    public GameData currData;
    public int currIndex = -1;

    private readonly List<string> paths = new List<string>();
    private readonly List<GameDataInfo> infos = new List<GameDataInfo>();

    private static string SaveDir
    {
        get { return Paths.savePath + "Save/"; }
    }

    public void Init()
    {
        paths.Clear();
        infos.Clear();
        string[] files = FileUtils.GetFiles(SaveDir, FileHead + "*" + FileExt);
        // Names carry tick counts of the same length, so an ordinal sort puts older saves first.
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string path in files)
        {
            GameData data = Read(path);
            if (data != null)
            {
                // The index is taken before the add, so the info and its path land at the same
                // position.
                infos.Add(GameDataInfo.CreateInstance(data, paths.Count));
                paths.Add(path);
            }
        }
    }

    public int Size()
    {
        return infos.Count;
    }

    public string GetDataTime(int index)
    {
        return infos[index]._date;
    }

    public string GetDataAre(int index)
    {
        return infos[index].GetAreaName();
    }

    public string GetSave_Name(int index)
    {
        return infos[index]._name;
    }

    /// <summary>
    /// 新游戏的数据, starting in town 1's house (the point Mission_5_2 leads back to).
    /// </summary>
    public void SetDefaultData()
    {
        // A new game has no slot until SaveData, so TrySaveGameData writes nothing for it.
        currIndex = -1;
        currData = new GameData();
        currData.mapType = MapAreaType.TM_Wood;
        currData.areaType = GameAreaType.WO_T1_H4_L1;
        currData.x = 140;
        currData.y = 33;
        currData.direction = RoleDir.up;
        // the map objects are placed from their fixed data; a task item waits for its mission (ActiveTaskMutObj)
        foreach (MutableObjArea area in MapManager.Instance.GetAllMutObjArea())
        {
            foreach (MutableObjBase mo in area.mutObjList)
            {
                currData.SetItemLoadData(new ItemLoadData { hashId = mo.idInArea, mapType = area.mapArea, areaType = area.gameArea,
                    x = mo.defX, y = mo.defY, loadState = mo.mType == MutObjType.Task ? LoadState.DoNotLoad : LoadState.LoadAndActive });
            }
        }
        // every area's NPCs and the story NPCs where a new game finds them: the missions read areas not visited yet
        foreach (NPCAreaData area in RoleManager.Instance.areaDatas)
        {
            foreach (NPCLoadData d in area.loadDatas)
            {
                // The JSON round trip gives each NPC state its own copy, so play never changes
                // RoleManager's table data.
                currData.SetNPCLoadData(JsonConvert.DeserializeObject<NPCLoadData>(JsonConvert.SerializeObject(d)));
            }
        }
        foreach (NPCLoadData d in RoleManager.Instance.taskNpcLoadDatas)
        {
            currData.SetTaskNPCLoadData(JsonConvert.DeserializeObject<NPCLoadData>(JsonConvert.SerializeObject(d)));
        }
        currData.AfterCreate();
    }

    public void InitConfig(PlayerType type, string playerName, string rivalName)
    {
        currData.mType = type;
        currData.playerName = playerName;
        currData.rivalName = rivalName;
    }

    public void LoadData(int index)
    {
        currIndex = index;
        // The file is read again rather than reusing what Init parsed, so currData is a fresh
        // object.
        currData = Read(paths[index]);
        currData.AfterLoad();
        Mission_M_52_2.Upgrade_2_4_6();
        NamiCaveDailyBattle.Upgrade_2_4_6();
    }

    public void SaveData(string fileName)
    {
        if (!string.IsNullOrEmpty(fileName))
        {
            currData.fileName = fileName;
        }
        // The tick count makes each file name unique and keeps Init's sort in save order.
        string path = SaveDir + FileHead + DateTime.Now.Ticks + FileExt;
        currIndex = paths.Count;
        paths.Add(path);
        // The null is a placeholder that Write fills with the new slot's info.
        infos.Add(null);
        Write(currIndex);
    }

    public void ReplaceData()
    {
        Write(currIndex);
    }

    public void DeleteData(int index)
    {
        FileUtils.DeleteFile(paths[index]);
        paths.RemoveAt(index);
        infos.RemoveAt(index);
        // Later entries shift down one, so their stored _index is rewritten. For example, deleting
        // slot 1 of 4 turns old slots 2 and 3 into 1 and 2.
        for (int i = index; i < infos.Count; i++)
        {
            infos[i]._index = i;
        }
        // If the current slot is deleted, the game loses its slot (-1). If an earlier slot is
        // deleted, the current index moves down one.
        if (currIndex == index)
        {
            currIndex = -1;
        }
        else if (currIndex > index)
        {
            currIndex--;
        }
    }

    /// <summary>
    /// 存入当前档案 (when the game has one), then calls onDone.
    /// </summary>
    public void TrySaveGameData(Action onDone = null)
    {
        if (currIndex >= 0)
        {
            ReplaceData();
        }
        if (onDone != null)
        {
            onDone();
        }
    }

    private void Write(int index)
    {
        currData.BeforeSave();
        string s = JCUtils.Serialize(currData);
        // AfterSave runs as soon as the text is built, before the disk write.
        currData.AfterSave();
        FileUtils.WriteAllText(paths[index], s);
        // The info is rebuilt from the data just written, so the slot list shows its new date and
        // name.
        infos[index] = GameDataInfo.CreateInstance(currData, index);
    }

    private static GameData Read(string path)
    {
        // The current format is tried first, then the older one. Each failure is only logged, and
        // null means neither format parsed.
        string s = FileUtils.ReadAllText(path);
        try
        {
            return JCUtils.Deserialize<GameData>(s);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogWarning(ex.Message);
        }
        try
        {
            return JCUtils.DeserializeOld<GameData>(s);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogWarning(ex.Message);
        }
        return null;
    }
}

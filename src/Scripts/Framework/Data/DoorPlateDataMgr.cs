/*
 * Holds door plate entries in a ScriptableObject asset and looks them up by door id, by area plus
 * event id, or by an area name listed in an entry's position strings. Each lookup scans the list
 * in order and returns the first match, or null when none matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DoorPlateItem
{
    public int doorId;
    public List<string> position;
    public string nameKey;
    public int EventID;
    public GameAreaType areType;

    private const string PlayerNameKey = "#1#";
    private const string RivalNameKey = "#2#";

    void Awake()
    {
        if (EventID == 0)
        {
            EventID = -1;
        }
    }

    /// <summary>
    /// Only one placeholder kind is substituted: if the localized text has the player key, a rival
    /// key in the same text stays as is.
    /// </summary>
    public string GetName()
    {
        string str = Localization.Get(nameKey);
        if (str.Contains(PlayerNameKey))
        {
            str = str.Replace(PlayerNameKey, DataManager.I.currData.playerName);
        }
        else if (str.Contains(RivalNameKey))
        {
            str = str.Replace(RivalNameKey, DataManager.I.currData.rivalName);
        }
        return str;
    }
}

public class DoorPlateDataMgr : ScriptableObject
{
    [SerializeField]
    private List<DoorPlateItem> doorList;

    public DoorPlateItem GetDoorPlateById(int doorId)
    {
        for (int i = 0; i < doorList.Count; i++)
        {
            if (doorList[i].doorId == doorId)
            {
                return doorList[i];
            }
        }
        return null;
    }

    public DoorPlateItem GetDoorPlateByAreaAndEventId(GameAreaType type, int eventId)
    {
        for (int i = 0; i < doorList.Count; i++)
        {
            if (doorList[i].areType == type && doorList[i].EventID == eventId)
            {
                return doorList[i];
            }
        }
        return null;
    }

    public DoorPlateItem GetDoorPlateByType(GameAreaType type)
    {
        for (int i = 0; i < doorList.Count; i++)
        {
            DoorPlateItem doorItem = doorList[i];
            for (int j = 0; j < doorItem.position.Count; j++)
            {
                // Compares the enum's name with each string, so position must hold GameAreaType
                // names spelled exactly.
                if (type.ToString() == doorItem.position[j])
                {
                    return doorItem;
                }
            }
        }
        return null;
    }
}

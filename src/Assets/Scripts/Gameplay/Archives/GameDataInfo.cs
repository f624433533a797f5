/*
 * Holds the summary of one saved game (slot index, file name, date and area). CreateInstance
 * builds it from a GameData, and the area's display name is looked up only when asked for.
 */
using System;

[Serializable]
public class GameDataInfo
{
    public int _index;
    public string _name;
    public string _date;
    public GameAreaType _area;

    public string GetAreaName()
    {
        // If there is no TransferManager instance, the area name falls back to an empty string
        // instead of a lookup.
        if (TransferManager.Instance != null)
        {
            return TransferManager.Instance.GetGameAreaName(_area);
        }
        return string.Empty;
    }

    public static GameDataInfo CreateInstance(GameData data, int index)
    {
        return new GameDataInfo() {
            _index = index,
            _date = data.date,
            _name = data.fileName,
            _area = data.areaType,
        };
    }
}

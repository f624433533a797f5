/*
 * A tip tied to one map tile by coordinates, area and map. OpenTipsPanel shows the localized
 * tipsKey text in a confirmation box.
 */
using System;
using UnityEngine;

[Serializable]
public class TileMapTipsData
{
    public int x;
    public int y;
    public GameAreaType areaId;
    public MapAreaType mapId;

    public string tipsKey;
    public int prefabId;



    public void OpenTipsPanel()
    {
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get(tipsKey), null);
    }
}

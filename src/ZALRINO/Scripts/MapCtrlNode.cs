/*
 * Holds the display and event tile maps of one map. DestroyMap destroys each map's game object,
 * clears the reference, then unloads unused assets and forces a garbage collection.
 */
using System;
using UnityEngine;

public class MapCtrlNode
{
    public tk2dTileMap showMap;
    public tk2dTileMap eventMap;

    public void DestroyMap()
    {
        if (showMap != null)
        {
            UnityEngine.Object.Destroy(showMap.gameObject);
            showMap = null;
        }

        if (eventMap != null)
        {
            UnityEngine.Object.Destroy(eventMap.gameObject);
            eventMap = null;
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}

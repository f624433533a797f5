using UnityEngine;

// Helpers on 2D Toolkit tile maps.
public static class tk2dTileMapExtend
{
    /// <summary>World position of tile (x, y) on a layer of the map.</summary>
    public static Vector3 GetTilePosition(this tk2dTileMap map, int x, int y, int layer)
    {
        Vector3 local = map.transform.InverseTransformPoint(map.GetTilePosition(x, y));
        local.z = map.data.Layers[layer].z;
        return map.transform.TransformPoint(local);
    }
}

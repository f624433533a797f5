/*
 * Shows marker objects on tile-map spots that have tips, and opens a spot's tip panel when asked.
 * Init must run first, because it loads the tips data asset and creates the root object that
 * LoadItems fills. LoadItems loads and caches the marker prefab once, then puts a copy of it on
 * the tile of every entry for the given area and map. Clearing destroys the whole root and builds
 * a new empty one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 物品提示管理器
/// </summary>
public class TileMapTipsMgr : MonoSingleton<TileMapTipsMgr>
{
    /// <summary>
    /// 资源名(prefab的名字)
    /// </summary>
    public const string PrefabName = "card_tips";

    /// <summary>
    /// 所有存储数据的实例
    /// </summary>
    private TileMapTipsDataMgr dataMgr;
    /// <summary>
    /// 提示物品的根节点
    /// </summary>
    private Transform root;
    /// <summary>
    /// 用NGUI添加的prefab
    /// </summary>
    private GameObject prefab;

    /// <summary>
    /// 检测该位置是否有提示。有，则显示提示
    /// </summary>
    /// <param name="mapId"></param>
    /// <param name="x">tilemap坐标x</param>
    /// <param name="y">tilemap坐标y</param>
    /// <returns>有提示则true，无提示则false</returns>
    public bool CheckTips(int x, int y, GameAreaType areaId, MapAreaType mapId)
    {
        TileMapTipsData data = dataMgr.GetData(x, y, areaId, mapId);
        if (data != null)
        {
            data.OpenTipsPanel();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 加载提示物品
    /// </summary>
    public void LoadItems(GameAreaType areaId, MapAreaType mapId)
    {
        // This first pass only decides whether any entry matches, which is all the else branch
        // needs.
        bool flag = false;
        List<TileMapTipsData> list = dataMgr.GetData();
        // 检测有多少物品提示
        for (int i = 0, len1 = list.Count; i < len1; i++)
        {
            TileMapTipsData checkCloset = list[i];
            if (checkCloset.areaId == areaId && checkCloset.mapId == mapId)
            {
                flag = true;
                break;
            }
        }
        // 有物品提示
        if (flag)
        {
            // The clones go under root, and each clone is placed on its entry's tile of the
            // current shown map.
            System.Action loadEnd = () =>
            {
                for (int i = 0, len1 = list.Count; i < len1; i++)
                {
                    TileMapTipsData data = list[i];
                    // 对应物品提示
                    if (data.areaId == areaId && data.mapId == mapId)
                    {
                        GameObject go = NGUITools.AddChild(root.gameObject, prefab);
                        go.transform.position = tk2dTileMapExtend.GetTilePosition(MapManager.Instance.currMap.showMap, data.x, data.y, 9);
                    }
                }
            };
            // 创建prefab
            if (prefab == null)
            {
                // The old markers are cleared before the asynchronous load. The loaded object is
                // then parked under the new root, and placement waits until the shown map exists.
                DeleteItems();
                MonoSingleton<ABundleLoad>.Instance.LoadABundleByName("card_tips.unity3d", PrefabName, (GameObject obj) =>
                {
                    obj.transform.parent = root;
                    prefab = obj;
                    LogicHelper.WaitUntil(delegate { return MapManager.Instance.currMap.showMap != null; }, loadEnd);
                });
            }
            else
            {
                // The cached prefab is moved out of root first, because DeleteItems destroys root
                // with all its children. It is then moved under the new root.
                prefab.transform.parent = transform;
                DeleteItems();
                prefab.transform.parent = root;
                loadEnd();
            }
        }
        // 无物品提示
        else
        {
            DeleteItems();
        }
    }

    /// <summary>
    /// 删除缓存的提示物品
    /// </summary>
    private void DeleteItems()
    {
        // When root is empty it is kept as it is, and no new root is made.
        if (root.childCount != 0)
        {
            Object.Destroy(root.gameObject);
            MakeRoot();
        }
    }

    private void MakeRoot()
    {
        root = NGUITools.AddChild(transform.gameObject).transform;
        root.name = "root";
    }

    public void Init()
    {
        if (dataMgr == null)
        {
            dataMgr = Resources.Load<TileMapTipsDataMgr>("TileMapTipsDataMgr");
        }
        // The data asset loads only once, but each call to this method adds another root.
        MakeRoot();
    }
}

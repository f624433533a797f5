/*
 * Shows one orchard plot in the scene from its FruitLandData: one land object for the humidity
 * band or locked state, and one tree object for the crop stage. UpdatePanel binds the component to
 * a plot hashId, moves it to the map position from FruitLandDataInDB and redraws both. UpdateLand
 * later redraws only the land using the stored hashId, so UpdatePanel must run first.
 */
using UnityEngine;

/// <summary>
/// 果樹園土地
/// </summary>
public class FruitLand : MonoBehaviour {

    /// <summary>
    /// 參考FruitLandDataInDB的hashId
    /// </summary>
    public int hashId { get; private set; }

    /// <summary>
    /// 地上顯示的樹
    /// </summary>
    [SerializeField]
    private GameObject[] trees;
    /// <summary>
    /// 底下的土地貼圖
    /// </summary>
    [SerializeField]
    private GameObject[] lands;

    /// <summary>
    /// 依土地湿度顯示土地貼圖
    /// </summary>
    public void UpdateLand()
    {
        // If the plot has no runtime data, the land objects are left as they are.
        FruitLandData dataInfo = DataManager.I.currData.GetFruitLandData(this.hashId);
        if (dataInfo == null)
            return;
        FruitLandData.Humidity hum = dataInfo.GetHumidity();
        int humId = -1;
        switch (hum)
        {
            case FruitLandData.Humidity.A:
                humId = 0;
                break;
            case FruitLandData.Humidity.B:
                humId = 1;
                break;
            case FruitLandData.Humidity.C:
                humId = 2;
                break;
        }
        // All land objects are hidden before one is shown. lands needs at least four entries:
        // indexes 0 to 2 for bands A to C and index 3 for a locked plot.
        for (int i = 0, max = lands.Length; i < max; ++i)
        {
            lands[i].SetActive(false);
        }
        if (dataInfo.unlocked == true)
        {
            if (humId != -1)
            {
                lands[humId].SetActive(true);
            }
            else//背景板的默认湿度
            {
                lands[2].SetActive(true);
            }
        }
        else
        {
            lands[3].SetActive(true);
        }
    }

    /// <summary>
	/// 更新土地與樹的顯示
	/// </summary>
	public void UpdatePanel(int hashId)
    {
        // Trees are hidden first, so an early return below leaves no tree visible.
        for (int i = 0, max = trees.Length; i < max; ++i)
        {
            trees[i].SetActive(false);
        }
        // hashId is stored before the lookups, so UpdateLand uses the new id even if this call
        // returns early.
        this.hashId = hashId;
        FruitLandDataInDB database = MonoSingleton<FruitLandMgr>.Instance.GetFruitLandDataInDB(hashId);
        if (database == null)
            return;
        transform.position = database.GetPositionInMap();
        FruitLandData dataInfo = DataManager.I.currData.GetFruitLandData(hashId);
        if (dataInfo == null)
            return;
        var hum = dataInfo.GetHumidity();
        int humId = -1;
        switch (hum)
        {
            case FruitLandData.Humidity.A:
                humId = 0;
                break;
            case FruitLandData.Humidity.B:
                humId = 1;
                break;
            case FruitLandData.Humidity.C:
                humId = 2;
                break;
        }
        for (int i = 0, max = lands.Length; i < max; ++i)
        {
            lands[i].SetActive(false);
        }
        if (dataInfo.unlocked == true)
        {
            if (humId != -1)
            {
                lands[humId].SetActive(true);
            }
            else//背景板的默认湿度
            {
                lands[2].SetActive(true);
            }
        }
        else
        {
            lands[3].SetActive(true);
        }
        // The crop stage maps to tree index 3 to 5, and a Miracle seed shifts it down by 3 to 0 to
        // 2. For example, Fruit on a Miracle seed shows trees[2], so trees needs six entries. None
        // shows no tree.
        int treeId = -1;
        switch (dataInfo.veiwState)
        {
            case FruitLandData.VeiwState.None:
                treeId = -1;
                break;
            case FruitLandData.VeiwState.Tree:
                treeId = 3;
                break;
            case FruitLandData.VeiwState.Follower:
                treeId = 4;
                break;
            case FruitLandData.VeiwState.Fruit:
                treeId = 5;
                break;
        }
        if (treeId != -1)
        {
            var item = MonoSingleton<ItemMgr>.Instance.GetItem(dataInfo.seedId);
            if(item != null)
            {
                var fruitSeedInfo = item as FruitSeed;
                if (fruitSeedInfo != null && fruitSeedInfo.type == FruitSeed.Type.Miracle)
                {
                    treeId -= 3;
                }
            }
            trees[treeId].SetActive(true);
            // The shader reset is applied only to the tree object just shown.
            UnifiedChange.ResetShader(trees[treeId].transform);
        }
    }
}

/*
 * Holds three fixed board layouts for RemoveGame, plus three lists of two-number entries, all
 * chosen by the static curData. Awake copies the instance lists into statics, so the static
 * getters only work after an instance has woken. GetCurList returns the current level's 7x5 grid,
 * and GetQuick returns one entry of that level's list by position.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 消除游戏数据管理
/// </summary>
public class RemoveGameData : MonoSingleton<RemoveGameData>
{
    /// <summary>
    /// Selects the level for both getters; with three levels configured it must be 0 to 2.
    /// </summary>
    public static int curData = 0;

    private static List<List<List<int>>> allColor;
    private static List<List<List<int>>> allQuick;

    /// <summary>
    /// Rows are listed bottom first, matching RemoveGame's row index. Values 0 to 4 pick a tile
    /// sprite and -1 leaves the cell empty.
    /// </summary>
    private List<List<int>> liColor1 = new List<List<int>>()
    {
        new List<int>() { 1, 2, 1, 1, 0},
        new List<int>() { 1, 1, 2, 0, 1},
        new List<int>() { 0, 4, 0, 0, 3},
        new List<int>() { 1, 4, 1, 4, 4},
        new List<int>() {-1, 1, 4, 1, 3},
        new List<int>() {-1,-1, 0,-1, 3},
        new List<int>() {-1,-1, 2,-1, 0},
    };
    private List<List<int>> liColor2 = new List<List<int>>()
    {
        new List<int>() { 3, 2, 3, 3, 0},
        new List<int>() { 3, 3, 2, 0, 3},
        new List<int>() { 0, 4, 0, 0, 3},
        new List<int>() { 3, 4, 3, 4, 4},
        new List<int>() {-1, 3, 4, 3, 1},
        new List<int>() {-1,-1, 0,-1, 1},
        new List<int>() {-1,-1, 2,-1, 0},
    };
    private List<List<int>> liColor3 = new List<List<int>>()
    {
        new List<int>() { 1, 4, 1, 1, 0},
        new List<int>() { 1, 1, 4, 0, 1},
        new List<int>() { 0, 2, 0, 0, 3},
        new List<int>() { 1, 2, 1, 2, 2},
        new List<int>() {-1, 1, 2, 1, 3},
        new List<int>() {-1,-1, 0,-1, 3},
        new List<int>() {-1,-1, 4,-1, 0},
    };

    /// <summary>
    /// Each level's list has eight two-number entries. GetQuick returns them unchanged by index, so
    /// callers must pass 0 to 7.
    /// </summary>
    private List<List<int>> liQuick1 = new List<List<int>>()
    {
        new List<int>() { 2, 1},
        new List<int>() { 2, 2},
        new List<int>() { 1, 3},
        new List<int>() { 1, 4},
        new List<int>() { 0, 1},
        new List<int>() { 0, 2},
        new List<int>() { 3, 1},
        new List<int>() { 3, 2},
    };

    private List<List<int>> liQuick2 = new List<List<int>>()
    {
        new List<int>() { 0, 0},
        new List<int>() { 0, 1},
        new List<int>() { 0, 2},
        new List<int>() { 0, 1},
        new List<int>() { 0, 4},
        new List<int>() { 0, 3},
        new List<int>() { 0, 2},
        new List<int>() { 0, 3},
    };
    private List<List<int>> liQuick3 = new List<List<int>>()
    {
        new List<int>() { 0, 0},
        new List<int>() { 0, 1},
        new List<int>() { 0, 2},
        new List<int>() { 0, 1},
        new List<int>() { 0, 4},
        new List<int>() { 0, 3},
        new List<int>() { 0, 2},
        new List<int>() { 0, 3},
    };

    void Awake()
    {
        //  配置数组
        allColor = new List<List<List<int>>>() { liColor1, liColor2, liColor3 };
        allQuick = new List<List<List<int>>>() { liQuick1, liQuick2, liQuick3 };
    }

    public static List<List<int>> GetCurList()
    {
        // Returns the shared list itself, not a copy.
        return allColor[curData];
    }

    public static List<int> GetQuick(int cur)
    {
        List<List<int>> list = allQuick[curData];
        return list[cur];
    }

}

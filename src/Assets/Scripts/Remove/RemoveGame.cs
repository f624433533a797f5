/*
 * Runs a 7-row, 5-column match-three puzzle whose layout comes from RemoveGameData. Start builds
 * one RemoveBlock per non-empty cell into blockList, a list of row lists with row 0 at the bottom.
 * A drag calls SwitchBlock, which swaps the tile with its horizontal neighbour or moves it into an
 * empty neighbour cell. A coroutine then removes runs of three, drops tiles into gaps below, and
 * checks again until nothing matches. canDrag is set back only when tiles remain. An empty board
 * counts as a win, which marks the save and shows a confirmation box. In tip mode UIRemoveGame
 * vets each move first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 消除游戏
/// </summary>
public class RemoveGame : MonoSingleton<RemoveGame> {
    /// <summary>
    /// 基类的form
    /// </summary>
    protected Transform m_transorm;
    /// <summary>
    ///  7x5 game size
    /// </summary>
    int rowNum = 7;
    int columnNum = 5;
    /// <summary>
    /// 方块列表
    /// </summary>
    ArrayList blockList;
    /// <summary>
    /// 是否可以拖动
    /// </summary>
    [HideInInspector]
    public bool canDrag = true;

    /// <summary>
    /// 方块预制体
    /// </summary>
    public RemoveBlock baseBlock;
    /// <summary>
    /// 颜色数组
    /// </summary>
    [HideInInspector]
    public string[] spriteNameList;
    /// <summary>
    /// 方块的父类
    /// </summary>
    public Transform blockParent;
    /// <summary>
    /// 匹配列表
    /// </summary>
    ArrayList matchList;
    /// <summary>
    /// The current level's layout: liColor[row][column] is a type index into spriteNameList, or -1
    /// for a cell left empty.
    /// </summary>
    private List<List<int>> liColor;

    void Start(){
        // There are five names, so the type values in a layout must be 0 to 4.
        spriteNameList = new string[] { "A", "B", "C", "D", "E" };
        // GetCurList reads a static that is filled in RemoveGameData.Awake, so that Awake must
        // have run before this.
        liColor = RemoveGameData.GetCurList();
        InitGame();
    }
   
    /// <summary>
    /// 初始化游戏
    /// </summary>
    public void InitGame(){
        matchList = new ArrayList();
        blockList = new ArrayList();
        for (int i = 0; i < rowNum; i++)
        {
            ArrayList arr = new ArrayList();
            for (int j = 0; j < columnNum; j++)
            {
                RemoveBlock block = AddBlock(i, j);
                // Each cell gets an entry, null where the layout has -1, so every row list can
                // later be indexed by column.
                arr.Add(block);
            }
            blockList.Add(arr);
        }
    }

    /// <summary>
    /// 销毁当前所有的方块
    /// </summary>
    public void DestroyAllBlock(){
        for (int i = 0; i < rowNum; i++)
        {
            for (int j = 0; j < columnNum; j++)
            {
                RemoveBlock b = GetBlock2Ary(i, j);
                if (b != null)
                {
                    GameObject.Destroy(b.gameObject);
                    SetBlock2Ary(null, i, j);
                }
            }
        }
    }

    /// <summary>
    /// 添加一个方块
    /// </summary>
    RemoveBlock AddBlock(int row, int column){
        if (liColor[row][column] == -1)
        {
            return null;
        }
        RemoveBlock block = GameObject.Instantiate(baseBlock);
        // Setting parent keeps the world scale, so the local scale is reset to 1 afterwards.
        block.transform.parent = blockParent;
        block.UpdatePos(row, column);
        block.RandomType(liColor[row][column]);
        block.transform.localScale = new Vector3(1, 1, 1);
        return block;
    }

    /// <summary>
    /// 设置数组2维
    /// </summary>
    void SetBlock2Ary(RemoveBlock block, int row, int column){
        ArrayList arr = blockList[row] as ArrayList;
        arr[column] = block;
    }

    /// <summary>
    /// 获取二维数组
    /// </summary>
    RemoveBlock GetBlock2Ary(int row, int column){
        ArrayList arr = blockList[row] as ArrayList;
        if (arr != null)
        {
            RemoveBlock block = arr[column] as RemoveBlock;
            return block;
        }
        return null;
    }

    /// <summary>
    /// change up and down block
    /// </summary>
    void SwitchBlockRowCol(RemoveBlock b1, RemoveBlock b2){
        // Only the tiles' own coordinates are swapped here; the caller must already have swapped
        // their grid cells.
        int row = b1.row;
        b1.row = b2.row;
        b2.row = row;

        int col = b1.column;
        b1.column = b2.column;
        b2.column = col;

        b1.UpdatePos(b1.row, b1.column);
        b2.UpdatePos(b2.row, b2.column);
    }

    /// <summary>
    /// 交换块
    /// </summary>
    /// <param name="block"></param>
    /// <param name="v2"></param>
    public void SwitchBlock(RemoveBlock block, Vector2 v2){
        int column;
        // Only horizontal moves exist: a negative drag x means left, and anything else, including
        // 0, means right.
        if (v2.x < 0){
            column = block.column - 1;
        }
        else{
            column = block.column + 1;
        }
        // A drag off the board edge cancels the move and unlocks dragging.
        if (column < 0 || column >= columnNum){
            canDrag = true;
            return;
        }
        RemoveBlock b = GetBlock2Ary(block.row, column);
        // In tip mode a rejected move unlocks dragging, resets the tip state and leaves the board
        // unchanged.
        if (MonoSingleton<UIRemoveGame>.Instance.tipMode)
        {
            if (MonoSingleton<UIRemoveGame>.Instance.JudgeMatch(block.row, block.column, block.row, column) == false)
            {
                canDrag = true;
                MonoSingleton<UIRemoveGame>.Instance.ResetForTip();
                return;
            }
        }
        if (b != null){
            // The grid cells are swapped using each tile's current coordinates before
            // SwitchBlockRowCol swaps the coordinates. Doing it afterwards would write both tiles
            // back into their old cells.
            SetBlock2Ary(block, b.row, b.column);
            SetBlock2Ary(b, block.row, block.column);
            this.SwitchBlockRowCol(block, b);
            StartCoroutine(DeltaTimeSome());
        }
        else{
            // For a move into an empty cell, the old cell is cleared and the tile is placed in the
            // new cell. DeltaSwitchNull then lets the tile fall before checking for matches.
            ArrayList arr = blockList[block.row] as ArrayList;
            arr[block.column] = null;
            this.SetBlock2Ary(block, block.row, column);
            block.UpdatePos(block.row, column);
            StartCoroutine(DeltaSwitchNull());
        }
    }

    /// <summary>
    /// 检查行
    /// </summary>
    /// <returns></returns>
    bool CheckRowBlock(){
        bool done = false;
        for (int i = 0; i < rowNum; i++)
        {
            // Checks every window of three in each row. A run of four gives two overlapping
            // windows, so matchList can hold the same tile more than once, and a tile can also
            // appear from a column match.
            for (int j = 0; j < columnNum - 2; j++)
            {
                RemoveBlock b1 = GetBlock2Ary(i, j);
                RemoveBlock b2 = GetBlock2Ary(i, j + 1);
                RemoveBlock b3 = GetBlock2Ary(i, j + 2);
                if (b1 == null || b2 == null || b3 == null)
                {
                    continue;
                }
                if (b1.blockType == b2.blockType && b2.blockType == b3.blockType)
                {
                    matchList.Add(b1);
                    matchList.Add(b2);
                    matchList.Add(b3);
                    done = true;
                }
            }
        }
        return done;
    }

    /// <summary>
    /// 检查列
    /// </summary>
    bool CheckColumnBlock()
    {
        bool done = false;
        for (int i = 0; i < columnNum; i++)
        {
            for (int j = 0; j < rowNum - 2; j++)
            {
                RemoveBlock b1 = GetBlock2Ary(j, i);
                RemoveBlock b2 = GetBlock2Ary(j + 1, i);
                RemoveBlock b3 = GetBlock2Ary(j + 2, i);
                if (b1 == null || b2 == null || b3 == null)
                {
                    continue;
                }
                if (b1.blockType == b2.blockType && b2.blockType == b3.blockType)
                {
                    matchList.Add(b1);
                    matchList.Add(b2);
                    matchList.Add(b3);
                    done = true;
                }
            }
        }
        return done;
    }

    void RemoveBlock() {
        for (int i = 0; i < matchList.Count; i++)
        {
            // Each matched tile's cell is cleared at once, so the grid already has the gap before
            // the tile's delayed destroy runs.
            RemoveBlock block = matchList[i] as RemoveBlock;
            ArrayList arr = blockList[block.row] as ArrayList;
            arr[block.column] = null;
            block.Dispose();

        }
    }

    /// <summary>
    /// 块往下掉
    /// </summary>
    void BlockDown(){
        // Rows are scanned upward from 1, so lower tiles settle before the ones above them. For
        // example, tiles at rows 0, 3 and 5 of a column end up at rows 0, 1 and 2.
        for (int i = 1; i < rowNum; i++){
            for (int j = 0; j < columnNum; j++){
                ArrayList arr = blockList[i] as ArrayList;
                RemoveBlock block = arr[j] as RemoveBlock;
                if (block == null)
                    continue;
                FindNullBlock(block, i, j);
            }
        }
    }

    /// <summary>
    /// 寻找nullBlock
    /// </summary>
    void FindNullBlock(RemoveBlock block, int rowIndex, int columnIndex){
        // Moves the tile to the lowest empty cell below it in the same column; if there is none,
        // the tile stays put.
        for (int i = 0; i < rowIndex; i++){
            RemoveBlock b = GetBlock2Ary(i, columnIndex);
            if (b == null){
                ArrayList arr = blockList[block.row] as ArrayList;
                arr[block.column] = null;
                this.SetBlock2Ary(block, i, columnIndex);
                block.UpdatePos(i, columnIndex);
                break;
            }
        }
    }

    /// <summary>
    /// 延时，直到没有匹配的方块
    /// </summary>
    IEnumerator DeltaTimeSome(){     
        yield return new WaitForSeconds(0.25f);
        // The non-short-circuit | runs both checks on each pass, so row and column matches are
        // gathered together before removal.
        while ( this.CheckRowBlock() | this.CheckColumnBlock()){
            this.RemoveBlock();
            yield return new WaitForSeconds(0.25f);
            this.BlockDown();
            // The list is emptied only after removal and dropping; the next pass rebuilds it from
            // the settled grid.
            matchList = new ArrayList();
            yield return new WaitForSeconds(0.25f);
        }
        // CheckWin returns false on an empty board, which leaves canDrag cleared so no further
        // moves are taken.
        if (CheckWin())
        {
            canDrag = true;
            MonoSingleton<UIRemoveGame>.Instance.AddStep();
            if (MonoSingleton<UIRemoveGame>.Instance.tipMode)
            {
                MonoSingleton<UIRemoveGame>.Instance.QuickPassAI();
            }
        }
    }

    IEnumerator DeltaSwitchNull()
    {
        yield return new WaitForSeconds(0.25f);
        // Dropping comes first here, because the moved tile may now sit above a gap.
        this.BlockDown();
        while (this.CheckRowBlock() | this.CheckColumnBlock())
        {
            this.RemoveBlock();
            yield return new WaitForSeconds(0.25f);
            this.BlockDown();
            matchList = new ArrayList();
            yield return new WaitForSeconds(0.25f);
        }
        if (CheckWin())
        {
            canDrag = true;
            MonoSingleton<UIRemoveGame>.Instance.AddStep();
            if (MonoSingleton<UIRemoveGame>.Instance.tipMode)
            {
                MonoSingleton<UIRemoveGame>.Instance.QuickPassAI();
            }
        }
    }

    /// <summary>
    /// Returns true while any tile remains. On an empty board it marks the game as passed in the
    /// save, shows a confirmation box whose callback exits through UIRemoveGame, and returns false.
    /// </summary>
    private bool CheckWin()
    {
        //如果不是全部为EMPTY,则判断没有赢的可能性
        for (int i = 0; i < rowNum; i++)
        {
            for (int j = 0; j < columnNum; j++)
            {
                RemoveBlock b = GetBlock2Ary(i, j);
                if (b !=null)
                {
                    return true;
                }
            }
        }

        Action cb = () => { MonoSingleton<UIRemoveGame>.Instance.ClickExit(null); };
        DataManager.I.currData.isPassRemoveGame = true;
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5212"), cb);
        return false;
    }

}

/*
 * Drives a panel that combines ingredient items into a result item, in one of two modes chosen by
 * Panel_Backpack.OpenBPrec. SetData loads a recipe into the composeItem view and the side slots
 * and enables the button only when the slots report isFull. In backpack mode, recipes come from
 * ItemCompositionDataMgr with a success rate, a bonus chance and an optional third ingredient, and
 * CompositionItemHadndle saves to the server. The other mode takes recipes from
 * SuperEvolutionDataManager, always uses three ingredients and always yields one item. SetData
 * must run before the compose button is used, because it sets curItem, sec and mgrData.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UISECompose : UISingleton<UISECompose>
{
    [SerializeField]
    ComposeItem composeItem;
    [SerializeField]
    List<ComposeItemSide> sideList;
    [SerializeField]
    UILabel curItemName;
    [SerializeField]
    UISprite mainSprite1;
    [SerializeField]
    GameObject mainItem2;
    [SerializeField]
    GameObject closeBtn;
    [SerializeField]
    UIGrid SideOBJ;

    [SerializeField]
    UILabel basicItemContet;
    //调和按钮
    [SerializeField]
    UIButton composeBtn;

    /// <summary>
    /// curItem, sec and mgrData are all set in SetData. sec is used only outside backpack mode, and
    /// mgrData only inside it.
    /// </summary>
    Item curItem;

    SECompose sec;
    ItemCompositonInData mgrData;
    #region Init
    void Start()
    {
        UIEventListener.Get(closeBtn.gameObject).onClick = ClickClose;
        UIEventListener.Get(composeBtn.gameObject).onClick = ClickComposeBtn;
    }
    #endregion

    #region 调和按钮事件
    void ClickComposeBtn(GameObject go)
    {
        GameData gameData = DataManager.I.currData;
        if (Panel_Backpack.OpenBPrec)
        {
            #region 新调和逻辑
            if (sideList[0].isFull && sideList[1].isFull && sideList[2].isFull)
            {
                CompositionItemHadndle();
            }
            else if (mgrData.ItemId3 == 0 && sideList[0].isFull && sideList[1].isFull)
            {
                CompositionItemHadndle();
            }
            #endregion  
        }
        else
        {
            // This mode always takes three ingredients, adds exactly one result item and does not
            // save to the server.
            if (sideList[0].isFull && sideList[1].isFull && sideList[2].isFull)
            {
                gameData.UpdateItemAmount(sec.cpItemID1, -sec.cpItemNeed1);
                gameData.UpdateItemAmount(sec.cpItemID2, -sec.cpItemNeed2);
                gameData.UpdateItemAmount(sec.cpItemID3, -sec.cpItemNeed3);
                gameData.UpdateItemAmount(sec.composeItemID, 1);
                Panel_GetAwards.Instance.Show(1, curItem.database.icon, curItem.GetName());
                sideList[0].RefreshData();
                sideList[1].RefreshData();
                sideList[2].RefreshData();
                // The slots are checked again after the counts change, so the button stays on only
                // if another compose is affordable.
                if (sideList[0].isFull && sideList[1].isFull && sideList[2].isFull)
                {
                    composeBtn.isEnabled = true;
                }
                else
                {
                    composeBtn.isEnabled = false;
                }
                composeItem.RefreshData();
                UISingleton<UISuperEvolution>.Instance.SetSEIList();
            }
        }
    }
    /// <summary>
    /// 成功率
    /// </summary>
    public void CompositionItemHadndle()
    {
        GameData gameData = DataManager.I.currData;
        // Two separate draws are made, so the bonus roll does not depend on the success roll.
        float ranSuccess = UnityEngine.Random.value;
        float ranadd = UnityEngine.Random.value;
        // Random.value lies in [0, 1], so a Successrate of 0.6 succeeds about 60% of the time, 0
        // almost never and 1 always.
        if (ranSuccess <= mgrData.Successrate)
        {
        gameData.UpdateItemAmount(mgrData.ItemID1, -mgrData.ItemCount1);
        gameData.UpdateItemAmount(mgrData.ItemId2, -mgrData.ItemCount2);
        if (mgrData.ItemId3 != 0)
        {
            gameData.UpdateItemAmount(mgrData.ItemId3, -mgrData.ItemCount3);
        }

        //调和成功后判断调和额外概率
           
                if (ranadd <= mgrData.addedProbability)
                {
                    // For example, amount 1 and addedItem 1 grant 2 items on a bonus roll, and 1
                    // otherwise.
                    int Nnum = mgrData.addedItem + mgrData.amount;
                    //用来储存 合成的数量
                    gameData.UpdateItemAmount(mgrData.SuccessItemID, Nnum);
                    //合成成功获得反馈ui
                    Panel_GetAwards.Instance.Show(Nnum, curItem.database.icon, curItem.GetName());
                }
                else
                {
                    gameData.UpdateItemAmount(mgrData.SuccessItemID, mgrData.amount);
                    //合成成功获得反馈ui
                    Panel_GetAwards.Instance.Show(mgrData.amount, curItem.database.icon, curItem.GetName());
                }

        }
        else
        {
            UnityEngine.Debug.Log("調和失敗!");
            // A failed attempt consumes the same ingredients as a success.
            gameData.UpdateItemAmount(mgrData.ItemID1, -mgrData.ItemCount1);
            gameData.UpdateItemAmount(mgrData.ItemId2, -mgrData.ItemCount2);
            if (mgrData.ItemId3 != 0)
            {
                gameData.UpdateItemAmount(mgrData.ItemId3, -mgrData.ItemCount3);
            }
            Panel_GetAwards.Instance.ShowUITipsPanel(Localization.Get("k900092"));


        }
        sideList[0].RefreshData();
        sideList[1].RefreshData();
        sideList[2].RefreshData();

        // The button rule follows the recipe's ingredient count: three slots when ItemId3 is set,
        // otherwise two.
        if(mgrData.ItemId3 != 0 )
        {
            if (sideList[0].isFull && sideList[1].isFull && sideList[2].isFull)
            {
                composeBtn.isEnabled = true;
            }
            else
            {
                composeBtn.isEnabled = false;
            }
        }
        else
        {
            if (sideList[0].isFull && sideList[1].isFull)
            {
                composeBtn.isEnabled = true;
            }
            else
            {
                composeBtn.isEnabled = false;
            }
        }


        composeItem.RefreshData();

        // The tips overlay is shown before saving and hidden only by this success callback, so a
        // failed save leaves it visible.
        Action onSaveToServerSuccess =  () => {
            GameUIControl.Instance.ShowTips(false, string.Empty);

        };
        GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
        DataManager.I.TrySaveGameData(onSaveToServerSuccess);
    }

    #endregion
    void ClickClose(GameObject go)
    {
        // In backpack mode, closing deletes the whole panel and reopens the backpack if
        // Itemcombool was set, clearing the flag. Otherwise it only hides this sub-view inside
        // UISuperEvolution.
        if (Panel_Backpack.OpenBPrec)
        {
            UISingleton<Panel_Money>.Instance.Show(false, 0);
            GameUIControl.Instance.DeletePanel(GameUIType.Panel_SuperEvolution);
            GameUIControl.Instance.AllowControl();
            if (Panel_Backpack.Itemcombool)
            {
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_Backpack, null);
                UISingleton<Panel_Money>.Instance.Show(true, 0);
                Panel_Backpack.Itemcombool = false;
            }
        }
        else
        {
            UISingleton<UISuperEvolution>.Instance.ShowUISECompose(false);
        }
    }
    public void SetData(int itemID)
    {
        if (Panel_Backpack.OpenBPrec)
        {
            #region 新的调和数据逻辑格式
            composeItem.SetData(itemID);
            // The third slot is hidden first and shown again only for three-ingredient recipes, so
            // a slot left over from an earlier recipe does not stay visible.
            sideList[2].gameObject.SetActive(false);
            mgrData = MonoSingleton<ItemCompositionDataMgr>.Instance.GetInData(itemID);

            sideList[0].SetData(mgrData.ItemID1, mgrData.ItemCount1);
            sideList[1].SetData(mgrData.ItemId2, mgrData.ItemCount2);

            if (mgrData.ItemId3 != 0)
            {
                sideList[2].gameObject.SetActive(true);
                sideList[2].SetData(mgrData.ItemId3, mgrData.ItemCount3);

                if (sideList[0].isFull && sideList[1].isFull && sideList[2].isFull)
                {
                    composeBtn.isEnabled = true;
                }
                else
                {
                    composeBtn.isEnabled = false;
                }
            }
            else
            {
                if (sideList[0].isFull && sideList[1].isFull)
                {
                    composeBtn.isEnabled = true;
                }
                else
                {
                    composeBtn.isEnabled = false;
                }
            }
            //调和概率
            //lb
            transform.Find("lb").GetComponent<UILabel>().text = string.Format(Localization.Get("k6165")+"%", mgrData.Successrate * 100);
            //lb2
            transform.Find("lb2").GetComponent<UILabel>().text = string.Format(Localization.Get("k900091")+"%", mgrData.addedProbability * 100);
            SideOBJ.Reposition();
            curItem = MonoSingleton<ItemMgr>.Instance.GetItem(itemID);
            SetCurItemName(curItem.GetName());
            SetMainItem1();
            // Calling ClickMainSprite with null resets the view to the ingredient grid with an
            // empty description.
            ClickMainSprite(null);
            #endregion
        }
        else
        {
            composeItem.SetData(itemID);
            sec = MonoSingleton<SuperEvolutionDataManager>.Instance.GetComposeData(itemID);
            sideList[0].SetData(sec.cpItemID1, sec.cpItemNeed1);
            sideList[1].SetData(sec.cpItemID2, sec.cpItemNeed2);
            sideList[2].SetData(sec.cpItemID3, sec.cpItemNeed3);
            if (sideList[0].isFull && sideList[1].isFull && sideList[2].isFull)
            {
                composeBtn.isEnabled = true;
            }
            else
            {
                composeBtn.isEnabled = false;
            }
            SideOBJ.Reposition();
            //lb
            transform.Find("lb").gameObject.SetActive(false);
            //lb2
            transform.Find("lb2").gameObject.SetActive(false);
            curItem = MonoSingleton<ItemMgr>.Instance.GetItem(itemID);
            SetCurItemName(curItem.GetName());
            SetMainItem1();
            ClickMainSprite(null);
        }
    }
    void SetMainItem1()
    {
        mainSprite1.spriteName = curItem.database.icon;
        UIEventListener.Get(mainSprite1.gameObject).onClick = ClickMainSprite;
        SetMainItem2(false);
    }

    void ClickMainSprite(GameObject go)
    {      
        mainItem2.gameObject.SetActive(false);
        SideOBJ.gameObject.SetActive(true);

        basicItemContet.text = string.Empty;


        SetCurItemName(curItem.GetName());
    }

    /// <summary>
    /// Showing the detail view hides the ingredient grid. Hiding it leaves the grid as it is, and
    /// ClickMainSprite brings the grid back.
    /// </summary>
    public void SetMainItem2(bool isShow, string iconName = "" ,string itemDesc = "")
    {
        mainItem2.gameObject.SetActive(isShow);
        if (isShow)
        {
            mainItem2.transform.Find("Item").GetComponent<UISprite>().spriteName = iconName;
            basicItemContet.text = itemDesc;
            SideOBJ.gameObject.SetActive(false); 
        }
    }

    public void SetCurItemName(string strName)
    {
        curItemName.text = strName;
    }
}

/*
 * Shows a list of reward exchanges paid for with item 3101, and marks which ones the player can
 * afford. Show and Show2 each take an exchange list from a different manager and add one row
 * prefab per entry to the table. They store each row, lay out the table, then call
 * ChangeShowAmount, which reads the held amount and recolors every stored row. Close clears the
 * static Instance, hides the money panel and deletes this panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class Panel_ST_Exchange : MonoBehaviour
{
    [SerializeField]
    public GameObject root;

    /// <summary>
    /// ST剩余数量
    /// </summary>
    [SerializeField]
    UILabel lab_Amount;

    /// <summary>
    /// item预制件
    /// </summary>
    [SerializeField]
    GameObject prefabs;

    /// <summary>
    /// 返回按钮
    /// </summary>
    [SerializeField]
    GameObject btn_Return;

    /// <summary>
    /// UITble
    /// </summary>
    [SerializeField]
    UITable table;
    /// <summary>
    /// ST数量ID
    /// </summary>
    public const int ST_Item = 3101;

    /// <summary>
    /// Every row made by Show or Show2 is added here, so ChangeShowAmount can recolor them all when
    /// the held amount changes.
    /// </summary>
    private List<ST_Exchange_Element> list_Exchange = new List<ST_Exchange_Element>();

    public static Panel_ST_Exchange Instance { get; private set; }

    void Awake()
    {
        // Other code reaches the open panel through Instance, and Close sets it back to null.
        Instance = this;

        UIEventListener.Get(btn_Return).onClick = (go) => { Close(); };
    }

    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {

        List<ST_Exchange> list = MonoSingleton<ST_ExchangeManager>.Instance.GetExchangeList();

        //设置剩余数量
        lab_Amount.text = "[b]" + DataManager.I.currData.GetItemAmount(ST_Item);

        //插入子项
        for (int i = 0; i < list.Count; i++)
        {
            // Each row is parented under the table's object, so table.Reposition will lay it out
            // with the others.
            var st = NGUITools.AddChild(table.gameObject, prefabs).GetComponent<ST_Exchange_Element>();

            //设置奖励图片
            st.SetTexture(MonoSingleton<MissionManager>.Instance.GetAward(list[i].exchangeId).icon);

            list_Exchange.Add(st);

            //设置兑换信息
            st.SetInfomation(list[i].exchangeId, list[i].getAmount, list[i].amount);

        }
        //Table重排序
        table.Reposition();

        // This runs after the rows exist so each one gets its affordability color; it also
        // rewrites the amount label.
        ChangeShowAmount();
    }

    //錦标赛数值
    public void Show2()
    {

        List<Exchangedata> list = MonoSingleton<ExchangeFightDataMgr>.Instance.GetExchangeList();
        for (int i = 0; i < list.Count; i++)
        {
            ST_Exchange_Element st = NGUITools.AddChild(table.gameObject, prefabs).GetComponent<ST_Exchange_Element>();
            //设置剩余数量
            lab_Amount.text = "[b]" + DataManager.I.currData.GetItemAmount(ST_Item);
            //设置奖励图片
            st.SetTexture(MonoSingleton<MissionManager>.Instance.GetAward(list[i].exchangeItemId).icon);

            list_Exchange.Add(st);
            // The reward item id, the amount received and the cost are passed in the same argument
            // order that Show uses.
            st.SetInfomation(list[i].exchangeItemId, list[i].exchangeItemNum, list[i].NeedItemNum);

        }
        //Table重排序
        table.Reposition();

        ChangeShowAmount();
    }


    /// <summary>
    /// 更改显示数量
    /// </summary>
    public void ChangeShowAmount()
    {
        int total = DataManager.I.currData.GetItemAmount(ST_Item);

        lab_Amount.text = "[b]" + total;

        for (int i = 0, length = list_Exchange.Count; i < length; i++)
        {
            // A row is marked unaffordable only when its cost is strictly greater than the amount
            // held. With 5 held, a cost of 8 calls SetColor(false) and a cost of 5 calls
            // SetColor(true).
            if (list_Exchange[i].NeedAmount > total)
            {
                list_Exchange[i].SetColor(false);
            } else
            {
                list_Exchange[i].SetColor(true);
            }
        }
    }

    //关闭Panel
    void Close()
    {
        Instance = null;
        // The money panel is hidden before this panel's object is deleted.
        UISingleton<Panel_Money>.Instance.Show(false);
        GameUIControl.Instance.DeletePanel(gameObject);
    }

    void OnDestroy()
    {
        System.GC.Collect();
    }
}

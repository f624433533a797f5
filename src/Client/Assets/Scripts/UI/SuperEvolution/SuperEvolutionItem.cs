/*
 * List entry pairing a creature with its super evolution row. SetData stores both and greys the
 * item icon when the item is not owned. Clicking the entry updates the evolve button and info in
 * UISuperEvolution, and clicking the item opens the compose window for that item.
 */
using DG.Tweening;
using UnityEngine;

public class SuperEvolutionItem : MonoBehaviour
{
    [SerializeField]
    private UISprite pmIcon;
    [SerializeField]
    private UISprite itemIcon;

    [SerializeField]
    private UILabel testLabel;

    [SerializeField]
    private GameObject item;
    private PokemonData pd;
    private SuperEvolution se;

    void Start()
    {
        UIEventListener.Get(this.gameObject).onClick = ClickSelf;
        UIEventListener.Get(item.gameObject).onClick = ClickItem;
    }

    void ClickItem(GameObject go)
    {
        UISingleton<UISuperEvolution>.Instance.ShowUISECompose(true);
        UISingleton<UISECompose>.Instance.SetData(se.evoItemID);
    }

    /// <summary>
    /// Does nothing until SetData has supplied a row.
    /// </summary>
    void ClickSelf(GameObject go)
    {
        if (se == null)
        {
            return;
        }
        bool canEvo = JudgeCanEvo(se, pd);
        UISingleton<UISuperEvolution>.Instance.SetEvoBtn(canEvo, pd, se.pmAfterID, se);
        UISingleton<UISuperEvolution>.Instance.RefreshEvoPMInfo(se.pmOrginID ,se.pmAfterID);
    }

    /// <summary>
    /// Evolvable only when the item is owned, its amount reaches itemNum and the feed level is at
    /// max. For example, itemNum 2 with 1 owned gives false. The static overload below runs the
    /// same check with its parameters swapped.
    /// </summary>
    public bool JudgeCanEvo(SuperEvolution se1,PokemonData pd1)
    {
        bool canEvo = true;
        bool hasItem = DataManager.I.currData.HasItem(se1.evoItemID);
        bool isFull = DataManager.I.currData.GetItemAmount(se1.evoItemID,false) >= se1.itemNum;
        if (!hasItem || !isFull)
        {
            canEvo = false;
        }
        if (!pd1.IsMaxFeedLevel())
        {
            canEvo = false;
        }
        return canEvo;
    }

    public static bool JudgeCanEvo(PokemonData pd1, SuperEvolution se1)
    {
        bool canEvo = true;
        bool hasItem = DataManager.I.currData.HasItem(se1.evoItemID);
        bool isFull = DataManager.I.currData.GetItemAmount(se1.evoItemID, false) >= se1.itemNum;
        if (!hasItem || !isFull)
        {
            canEvo = false;
        }
        if (!pd1.IsMaxFeedLevel())
        {
            canEvo = false;
        }
        return canEvo;
    }

    public void SetData(string pmIconStr , string itemIconStr , PokemonData _pd , SuperEvolution _se)
    {
        pmIcon.spriteName = pmIconStr;
        itemIcon.spriteName = itemIconStr;
        pd = _pd;
        se = _se;
        // Full colour when the item is owned, otherwise a uniform grey tint; the amount is not
        // considered here.
        if (DataManager.I.currData.HasItem(_se.evoItemID))
        {
            itemIcon.color = new Color(1f, 1f, 1f);
        }
        else
        {
            itemIcon.color = new Color(0.654902f, 0.654902f, 0.654902f);
        }

    }
}

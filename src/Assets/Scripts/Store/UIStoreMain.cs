using System;

// The Pokemon storage panel (pnl_store): picking a stored Pokemon opens the party list to swap it in.
public class UIStoreMain : UISingleton<UIStoreMain>
{
    /// <summary>The stored Pokemon picked for a swap.</summary>
    public static PokemonData selected;

    Action returnCB;

    public void SetReturnBtnCallBack(Action cb)
    {
        returnCB = cb;
    }

    public void ClickBtnPkmInStore(int index)
    {
        selected = DataManager.I.currData.store[index];
        GetComponent<UIStoreSelectPkmInBag>().OpenAndUpdatePanel();
    }

    public void ClickBtnBackInStore()
    {
        if (returnCB != null)
        {
            returnCB();
        }
        GameUIControl.Instance.DeletePanel(gameObject);
    }
}

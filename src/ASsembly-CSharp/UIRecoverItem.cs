using UnityEngine;

// A row of Panel_Recover: a healing item's icon, amount, name and description, with its use button.
public class UIRecoverItem : MonoBehaviour
{
    public GameObject accept;
    public UILabel num;
    public UILabel recovername;
    public UILabel recoverdescript;
    public UITexture icon;

    public void UpdatePanel(int itemId)
    {
        Item item = ItemMgr.Instance.GetItem(itemId);
        if (item == null)
        {
            return;
        }
        icon.mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get(item.database.icon, Panel_Recover.ItemIconGroup);
    }

    public void Release()
    {
        icon.mainTexture = null;
    }
}

/*
 * One item slot in the heal or capture list: Show fills icon, name and amount from an ItemData and
 * marks the slot in use; Hide clears the mark and hides the slot.
 */
using UnityEngine;

/// <summary> 回复/捕获列表中的一个道具 </summary>
public class FightItemNode : MonoBehaviour
{
    public UITexture itemIcon;
    public UILabel itemName;
    public UILabel itemAmount;

    public bool bUse { get; private set; }

    public void Show(Texture tex, ItemData data)
    {
        bUse = true;
        gameObject.SetActive(true);
        itemIcon.mainTexture = tex;
        itemName.text = data.Get().GetName();
        itemAmount.text = data.amount.ToString();
    }

    public void Hide()
    {
        bUse = false;
        gameObject.SetActive(false);
    }
}

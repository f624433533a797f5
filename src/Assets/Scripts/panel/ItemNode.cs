/*
 * An item slot with an icon and a count label. bUsing records whether Show or Hide was called
 * last.
 */
using UnityEngine;

public class ItemNode : MonoBehaviour
{
    public UISprite itemIcon;
    public UILabel number;
    [HideInInspector]
    public ItemData data;

    public bool bUsing { get; private set; }

    private void OnDestroy()
    {
        itemIcon = null;
        number = null;
        data = null;
    }

    public void Hide()
    {
        bUsing = false;
        itemIcon.spriteName = string.Empty;
        number.gameObject.SetActive(false);
    }

    public void Show(string tex, int num)
    {
        // A count of -1, or the backpack flag OpenBPrec, hides the label; the text is still set
        // underneath.
        if (num == -1 || Panel_Backpack.OpenBPrec)
            number.gameObject.SetActive(false);
        else
            number.gameObject.SetActive(true);
        bUsing = true;
        itemIcon.spriteName = tex;
        number.text = num.ToString();
    }
}

/*
 * A single creature icon slot with three states: a known sprite, an unknown placeholder, or
 * hidden. Each call sets both children and the node itself, so only one state shows.
 */
using UnityEngine;

public class HBMsgNode : MonoBehaviour
{
    public UISprite iconBG;
    public UISprite elvesIcon;
    public GameObject unkIcon;

    public void Show(string tex, bool have)
    {
        elvesIcon.spriteName = tex;
        elvesIcon.gameObject.SetActive(true);
        unkIcon.SetActive(false);
        Color color = elvesIcon.color;
        // Owned entries keep the full red channel and unowned ones get zero red, which tints the
        // sprite instead of hiding it.
        color.r = have ? 1 : 0;
        elvesIcon.color = color;
        gameObject.SetActive(true);
    }

    public void ShowUnknownIcon()
    {
        elvesIcon.gameObject.SetActive(false);
        unkIcon.SetActive(true);
        gameObject.SetActive(true);
    }

    public void HideIcon()
    {
        elvesIcon.gameObject.SetActive(false);
        unkIcon.SetActive(false);
        gameObject.SetActive(false);
    }
}

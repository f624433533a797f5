/*
 * A handbook entry that shows either a creature's sprite and name, tinted by ownership, or an
 * unknown placeholder. Unlike HBMsgNode, it never toggles its own GameObject.
 */
using UnityEngine;

public class HandbookNode : MonoBehaviour
{
    public UISprite elvesIcon;
    public UILabel elvesName;
    public GameObject unkIcon;

    public void ShowElvesIcon(string tex, string name, bool have)
    {
        unkIcon.SetActive(false);
        elvesIcon.spriteName = tex;
        elvesName.text = name;
        elvesIcon.gameObject.SetActive(true);
        Color color = elvesIcon.color;
        color.r = have ? 1 : 0;
        elvesIcon.color = color;
    }

    public void ShowUnknownIcon()
    {
        elvesIcon.gameObject.SetActive(false);
        unkIcon.SetActive(true);
    }

    public void HideAll()
    {
        elvesIcon.gameObject.SetActive(false);
        unkIcon.SetActive(false);
    }
}

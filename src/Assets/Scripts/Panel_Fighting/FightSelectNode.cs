/*
 * A top-level battle menu button: Use shows it at full alpha, while Nonuse dims it to half and
 * hides its selection background.
 */
using UnityEngine;

/// <summary> 一级菜单按钮 (捕获/精灵/攻击/回复/逃跑) </summary>
public class FightSelectNode : MonoBehaviour
{
    public UIWidget widget;
    public GameObject selectBG;

    public bool bUse { get; private set; }

    public void Use()
    {
        bUse = true;
        widget.alpha = 1f;
    }

    public void Nonuse()
    {
        bUse = false;
        widget.alpha = 0.5f;
        ShowSelectBG(false);
    }

    public void ShowSelectBG(bool show)
    {
        selectBG.SetActive(show);
    }
}

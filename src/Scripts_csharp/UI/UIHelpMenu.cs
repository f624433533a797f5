/*
 * Shows help pages one at a time, each a localized texture chosen by a list of buttons. The
 * selected button gets sprite btn_a_1 and the previous one reverts to btn_a_2. Every load uses one
 * texture group, which Release unloads when the panel is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏帮助界面
/// </summary>
public class UIHelpMenu : UISingleton<UIHelpMenu>
{
    const int GroupId = 1966;

    [SerializeField]
    UITexture texImage;
    [SerializeField]
    GameObject btnBack;
    [SerializeField]
    List<GameObject> btns;

    /// <summary>
    /// Index into btns; Awake shows page 0 before any click.
    /// </summary>
    int selected = 0;

    public void UpdatePanel()
    {
        btns[selected].GetComponent<UISprite>().spriteName = "btn_a_1";

        string lan = Localization.Get("My_LAN");
        // The page index fills {0} and the My_LAN text is appended, so with selected 2 the path is
        // help2 followed by that text.
        string path = "help{0}" + lan;
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(string.Format(path, selected),
                                              GroupId,
                                              (Texture tex) =>
        {
            texImage.mainTexture = tex;
        });
    }

    void ClickBtn(GameObject go)
    {
        btns[selected].GetComponent<UISprite>().spriteName = "btn_a_2";
        // Only buttons from btns carry this listener, so IndexOf finds the clicked one.
        selected = btns.IndexOf(go);
        UpdatePanel();
    }

    void ClickBtnBack(GameObject go)
    {
        if (UISingleton<Panel_Money>.Instance != null)
        {
            // Hides the money panel before deleting this one; OnDestroy then resets its height.
            UISingleton<Panel_Money>.Instance.Show(false, 0f);
        }
        GameUIControl.Instance.DeletePanel(gameObject);
    }

    private void Release()
    {
        texImage.mainTexture = null;
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(GroupId);
        }
    }

    private void Awake()
    {
        for (int i = 0, count = btns.Count; i < count; i++)
        {
            UIEventListener.Get(btns[i]).onClick = ClickBtn;
        }

        UIEventListener.Get(btnBack).onClick = ClickBtnBack;

        UpdatePanel();
    }

    private void OnDestroy()
    {
        Release();
        if (UISingleton<Panel_Money>.Instance != null)
        {
            UISingleton<Panel_Money>.Instance.ResetLocalheight();
        }
    }
}

/*
 * Panel with a language-specific picture and a button that fast-travels the player to a fixed
 * point. Awake wires the button and starts loading the picture. After the travel finishes, a
 * callback gives control back to the player and deletes the panel.
 */
using UnityEngine;

public class Panel_ToChallenge : MonoBehaviour
{
    const int GroupId = 1967;
    //UI
    public GameObject btnGoto;

    // Components
    [SerializeField]
    private UITexture texImage;

    void Awake()
    {
        UIEventListener.Get(btnGoto).onClick = HandleBtnGoto;
        UpdatePanel();
    }

    /// <summary>
    /// 更新Panel
    /// </summary>
    void UpdatePanel()
    {
        var str = Localization.Get("My_LAN");
        // The texture name is "gtc2" followed by the localized "My_LAN" text, so each language
        // loads its own image.
        string filename = "gtc2" + str;

        Debug.Log($"filename={filename}");

        //加載圖片
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(filename, GroupId, (tex) =>
        {
            texImage.mainTexture = tex;
        });
    }

    /// <summary>
    /// 点击游戏界面事件
    /// </summary>
    void HandleBtnGoto(GameObject go)
    {
        FastTravelPoint ft = new FastTravelPoint();
        ft.mapArea = MapAreaType.TM_Fire;
        ft.gameArea = GameAreaType.FI_T1;
        ft.roleDir = RoleDir.down;
        ft.x = 135;
        ft.y = 56;
        // The panel is hidden before travel starts. It is deleted only in the travel callback,
        // which also restores player control.
        gameObject.SetActive(false);
        MapManager.Instance.FastTravel(ft, () =>
        {
            GameUIControl.Instance.AllowControl();
            GameUIControl.Instance.DeletePanel(gameObject);
        });
    }
}

/*
 * Start builds the layer buttons once, from the save loaded at that moment, and wires each click.
 * The panel deletes itself when back is pressed or a layer is entered. OnDestroy clears the
 * singleton reference.
 */
using UnityEngine;

// The time-space tower's menu (pnl_timespace, TimeSpaceMgr.OpenUIMenu): one button a layer up to the highest reached
// (tsLayerData.maxLayer); a click enters that layer (TimeSpaceMgr.EnterLayer), back closes and gives the control back.
public class UITimeSpace : UISingleton<UITimeSpace>
{
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private GameObject layerPrefab;
    [SerializeField]
    private GameObject btnBack;

    void Awake()
    {
        UIEventListener.Get(btnBack).onClick = go =>
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
            GameUIControl.Instance.DeletePanel(gameObject);
            GameUIControl.Instance.AllowControl();
        };
    }

    void Start()
    {
        TSLayerData data = DataManager.I.currData.tsLayerData;
        // The top layer is clamped to 1..TimeSpaceMgr.MaxLayer and is 1 when there is no tower
        // data, so a maxLayer of 0 still gives one button.
        int max = data != null ? Mathf.Clamp(data.maxLayer, 1, TimeSpaceMgr.MaxLayer) : 1;
        for (int layer = 1; layer <= max; layer++)
        {
            GameObject btn = NGUITools.AddChild(grid.gameObject, layerPrefab);
            btn.name = layer.ToString();
            btn.GetComponentInChildren<UILabel>().text = layer.ToString();
            // This copy is made per iteration, so each lambda keeps its own layer. A lambda using
            // layer directly would see the value after the loop ends.
            int l = layer;
            UIEventListener.Get(btn).onClick = go =>
            {
                ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
                // If EnterLayer refuses, the panel stays open.
                if (TimeSpaceMgr.Instance.EnterLayer(l))
                {
                    GameUIControl.Instance.DeletePanel(gameObject);
                }
            };
        }
        grid.Reposition();
    }

    void OnDestroy()
    {
        _instance = null;
    }
}

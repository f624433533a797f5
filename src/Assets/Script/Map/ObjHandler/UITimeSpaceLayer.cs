// The time-space tower's layer counter (pnl_timespace_layer).
public class UITimeSpaceLayer : UISingleton<UITimeSpaceLayer>
{
    [UnityEngine.SerializeField] UILabel labLayer;

    /// <summary>
    /// The number is shown as given, with no range check.
    /// </summary>
    public void UpdatePanel(int layer)
    {
        labLayer.text = layer.ToString();
    }

    public void SetActive(bool bShow)
    {
        // This switches root, which comes from UISingleton, not this component's GameObject.
        root.SetActive(bShow);
    }
}

using UnityEngine;

// The quick-travel button on the world map: a place name; a click asks Panel_Map to travel there.
public class QuickEnterSiteItem : MonoBehaviour
{
    [SerializeField] UILabel labName;

    string siteName;
    int index;

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick = go => Panel_Map.Instance.ClickQuickEnterBtn(siteName, index);
    }

    public void SetUI(string name, int index)
    {
        siteName = name;
        this.index = index;
        labName.text = name;
    }
}

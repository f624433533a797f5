using UnityEngine;

// A room found on the LAN: icon, title, full mark; a click joins it.
public class UISearchNode : MonoBehaviour
{
    [SerializeField] UITexture icon;
    [SerializeField] UILabel labTitle;
    [SerializeField] GameObject fullMark;

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick = go => UISingleton<UILanSystem>.Instance.TryToJoinRoom(this);
    }

    public void UpdatePanel(Texture icon, string title, bool full)
    {
        this.icon.mainTexture = icon;
        labTitle.text = title;
        fullMark.SetActive(full);
    }
}

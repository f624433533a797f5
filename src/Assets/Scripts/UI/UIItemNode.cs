using UnityEngine;

// An item row in the LAN heal list: icon, name, amount, description; a click uses it.
public class UIItemNode : MonoBehaviour
{
    [SerializeField] UITexture icon;
    [SerializeField] UILabel labName;
    [SerializeField] UILabel labAmount;
    [SerializeField] UILabel labDesc;

    public int id { get; private set; }

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick = go => UISingleton<UILanSystem>.Instance.UseItem(this);
    }

    public void UpdatePanel(int id, Texture icon, string name, int amount, string desc)
    {
        this.id = id;
        this.icon.mainTexture = icon;
        labName.text = name;
        labAmount.text = amount.ToString();
        labDesc.text = desc;
    }
}

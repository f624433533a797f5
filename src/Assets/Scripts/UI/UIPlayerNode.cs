using UnityEngine;

// A player row in the LAN room: icon, nick, Pokemon count, ready mark; look at the bag, send a gift.
public class UIPlayerNode : MonoBehaviour
{
    [SerializeField] UITexture icon;
    [SerializeField] UILabel labNick;
    [SerializeField] UILabel labPkmNum;
    [SerializeField] GameObject readyMark;
    [SerializeField] GameObject btnLookUp;
    [SerializeField] GameObject btnGift;

    public NetworkPlayer id { get; private set; }

    void Awake()
    {
        UIEventListener.Get(btnLookUp).onClick = go => UISingleton<UILanSystem>.Instance.LookUpPlayer(this);
        UIEventListener.Get(btnGift).onClick = go => UISingleton<UILanSystem>.Instance.OpenSendGiftPanel(this);
    }

    public void UpdatePanel(NetworkPlayer id, Texture icon, string nick, int pkmNum, bool ready)
    {
        this.id = id;
        this.icon.mainTexture = icon;
        labNick.text = nick;
        labPkmNum.text = pkmNum.ToString();
        readyMark.SetActive(ready);
    }
}

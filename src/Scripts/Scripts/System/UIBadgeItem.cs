using UnityEngine;

// A badge cell of Panel_PersonalInformation: picture, caption, greyed while not earned.
public class UIBadgeItem : MonoBehaviour
{
    public UITexture texIcon;

    public UILabel labName;

    public void SetBadge(string icon, string label, bool lit, int textureGroup)
    {
        labName.text = label;
        texIcon.color = lit ? Color.white : Color.black;
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(icon, textureGroup, (Texture tex) =>
        {
            texIcon.mainTexture = tex;
        });
    }
}

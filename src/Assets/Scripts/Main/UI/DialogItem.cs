using System;
using UnityEngine;

// One line of a dialog: who says it (name and portrait, on the left or the right) and what.
[Serializable]
public class DialogItem
{
    public bool left;
    public string nameKey;
    public string image;
    public string contentKey;

    public Texture GetImage(int texGroup)
    {
        return string.IsNullOrEmpty(image) ? null : ResourceMgr<Texture, TextureMgr>.Instance.Get2(image, texGroup);
    }

    public string GetNameWithColon()
    {
        return Localization.Get(nameKey) + ":";
    }

    public string GetContent()
    {
        return Localization.Get(contentKey);
    }
}

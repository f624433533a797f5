using System;
using System.Collections.Generic;

// A dialog: the lines said in turn.
[Serializable]
public class DialogDataInDB
{
    public int hashId;
    public List<DialogItem> items = new List<DialogItem>();

    public DialogItem GetDialogItem(int index)
    {
        return index < items.Count ? items[index] : null;
    }

    public bool IsLastDialogItem(int index)
    {
        return index >= items.Count - 1;
    }

    // The speakers' portraits, to load before the dialog shows.
    public List<string> GetImageAssetNames()
    {
        List<string> names = new List<string>();
        for (int i = 0; i < items.Count; i++)
        {
            if (!string.IsNullOrEmpty(items[i].image) && !names.Contains(items[i].image))
            {
                names.Add(items[i].image);
            }
        }
        return names;
    }
}

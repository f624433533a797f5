/*
 * Holds the dialog list as an asset that Instance loads from Resources at "DialogMgr" the first
 * time it is read.
 */
using System.Collections.Generic;
using UnityEngine;

// The dialog table.
public class DialogMgr : ScriptableObject
{
    [SerializeField]
    private List<DialogDataInDB> database = new List<DialogDataInDB>();

    private static DialogMgr _instance;

    public static DialogMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<DialogMgr>("DialogMgr");
            }
            return _instance;
        }
    }

    /// <summary>
    /// A linear search that returns the first entry with that hashId, or null; an entry that
    /// repeats an earlier id is never returned.
    /// </summary>
    public DialogDataInDB GetDialogDataInDB(int hashId)
    {
        for (int i = 0; i < database.Count; i++)
        {
            if (database[i].hashId == hashId)
            {
                return database[i];
            }
        }
        return null;
    }
}

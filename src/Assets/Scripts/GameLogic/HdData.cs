using System;

// An id and a value: (mission, dialog) or (item, amount).
[Serializable]
public class HdData
{
    public int hdID;
    public int hdDat;
}

using System;
using System.Collections.Generic;

// NPCCData extras: dialogs (hdDat) that replace the default once a mission (hdID) is awarded, and gifts (item hdID, amount hdDat).
[Serializable]
public class NPCExtendData
{
    public List<HdData> _afterTaskDats = new List<HdData>();
    public List<HdData> _presenteds = new List<HdData>();
}

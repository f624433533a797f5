using System.Collections.Generic;
using UnityEngine;

// The activity gift table (an asset wired into ativeMgrdata).
public class ativeMgr : ScriptableObject
{
    public List<ativeIndata> datas = new List<ativeIndata>();

    public List<ativeIndata> GetData()
    {
        return datas;
    }
}

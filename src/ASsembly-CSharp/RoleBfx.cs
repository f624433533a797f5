using System;
using UnityEngine;

// Effects around the hero for the stat-boost items in force (RankTypeCount).
public class RoleBfx : MonoBehaviour
{
    public void RoleFX(RankTypeCount type)
    {
        throw new NotImplementedException();
    }

    public void endFbx()
    {
        throw new NotImplementedException();
    }
}

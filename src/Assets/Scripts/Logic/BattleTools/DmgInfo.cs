/*
 * Records one damage amount together with every damage type tagged on it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DmgInfo
{
    public int dmgAmount;
    public List<DmgType> dmgTypes = new List<DmgType>();
}

using System.Collections.Generic;
using UnityEngine;

// Effects around the hero for the stat-boost items in force (RankTypeCount).
public class RoleBfx : MonoBehaviour
{
    /// <summary>The effect of each boost, by RankTypeCount value.</summary>
    public List<GameObject> fxPres = new List<GameObject>();

    readonly Dictionary<RankTypeCount, GameObject> shown = new Dictionary<RankTypeCount, GameObject>();

    public void RoleFX(RankTypeCount type)
    {
        GameObject fx;
        if (shown.TryGetValue(type, out fx) && fx != null)
        {
            return;
        }
        fx = Instantiate(fxPres[(int)type], PlayerControl.Instance.transform);
        fx.transform.localPosition = Vector3.zero;
        shown[type] = fx;
    }

    /// <summary>After a battle: the boosts whose battles are used up end, with their effects.</summary>
    public void endFbx()
    {
        GameData data = DataManager.I.currData;
        if (data.atkItemCount <= 0)
        {
            End(ref data.Yatk);
        }
        if (data.defItemCount <= 0)
        {
            End(ref data.Ydef);
        }
        if (data.expCount <= -1)
        {
            End(ref data.Yexp);
        }
    }

    void End(ref RankTypeCount type)
    {
        GameObject fx;
        if (shown.TryGetValue(type, out fx))
        {
            if (fx != null)
            {
                Destroy(fx);
            }
            shown.Remove(type);
        }
        type = RankTypeCount.None;
    }
}

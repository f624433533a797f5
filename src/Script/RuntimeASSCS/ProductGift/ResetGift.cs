/*
 * Once per save, clears the stored gift timer start and click state, then sets GiftReset so later
 * scenes keep them.
 */
using UnityEngine;

public class ResetGift : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        if (!DataManager.I.currData.GiftReset)
        {
            DataManager.I.currData.CurrdataClick = string.Empty;
            DataManager.I.currData.CurrdataTime = string.Empty;
            DataManager.I.currData.GiftReset = true;
        }
	}
	
}

/*
 * Heal tutorial panel: ShowTip(n) shows the root and only the nth tip (1-based, so n = 0 hides
 * all), and OnDestroy clears the cached instance.
 */
using System.Collections.Generic;
using UnityEngine;

// The heal tutorial panel (pnl_AddHP_tutorial): shows tip n.
public class UIAddHPTutorial : UISingleton<UIAddHPTutorial>
{
    [SerializeField]
    private List<GameObject> tips = new List<GameObject>();

    public void ShowTip(int n)
    {
        root.SetActive(true);
        for (int i = 0; i < tips.Count; i++)
        {
            tips[i].SetActive(i == n - 1);
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }
}

using UnityEngine;

// Shows what the player gets (Panel_GetAwards rows) and short tips, on the award panel loaded with the Play scene.
public class GetAwardsManager : MonoSingleton<GetAwardsManager>
{
    public Panel_GetAwards pg;

    /// <summary>Prefab of the check-point effect put on the map at a gym puzzle.</summary>
    public GameObject CheckPoint;

    void Awake()
    {
        // made while the Loading scene builds the Play scene's panels: it outlives that scene, as the panel does
        DontDestroyOnLoad(gameObject);
    }

    public void SetAwardsItem(int count, string icon, string name, int hashId = 0)
    {
        pg.Show(count, icon, name, null);
    }

    public void SetMallTips(string text)
    {
        pg.ShowUITipsPanel(text);
    }
}

/*
 * Sets itself as the shared instance on Start, and hides its object at once when the TM_Fire area
 * is already passed.
 */
using UnityEngine;

public class StoneAnim : MonoBehaviour
{
    public static StoneAnim Instance
    {
        get;
        private set;
    }

    private void Start()
    {
        Instance = this;
        if (DataManager.I.currData.GetPassState(MapAreaType.TM_Fire))
            gameObject.SetActive(false);
    }

    public void CloseStone()
    {
        gameObject.SetActive(false);
    }
}

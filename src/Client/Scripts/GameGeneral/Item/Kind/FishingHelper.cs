/*
 * Get creates a new GameObject named FishingHelper on each call and returns the component added to
 * it.
 */
using UnityEngine;

public class FishingHelper : MonoBehaviour
{
    public static FishingHelper Get()
    {
        GameObject _go = new GameObject("FishingHelper");
        FishingHelper _fb = _go.AddComponent<FishingHelper>();
        return _fb;
    }
}

/*
 * Keeps a static reference to the live instance and clears it on destroy only while it still
 * points here; StopAll stops the coroutines on this component.
 */
using UnityEngine;

/// <summary> 战斗界面中自定义动作的运行者 </summary>
public class CustomMotion : MonoBehaviour
{
    public static CustomMotion Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void StopAll()
    {
        StopAllCoroutines();
    }
}

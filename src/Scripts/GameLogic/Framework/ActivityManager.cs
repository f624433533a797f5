using UnityEngine;

// Manager of the activities, made by InstanceHolder at start. No code reads it yet.
public class ActivityManager : MonoBehaviour
{
    public bool inited { get; private set; }

    public void Init()
    {
        inited = true;
    }
}

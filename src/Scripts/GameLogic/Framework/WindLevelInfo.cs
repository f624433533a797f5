using UnityEngine;

// Manager of the wind city levels, made by InstanceHolder at start. No code reads it yet.
public class WindLevelInfo : MonoBehaviour
{
    public bool inited { get; private set; }

    public void Init()
    {
        inited = true;
    }
}

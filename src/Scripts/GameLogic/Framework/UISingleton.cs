using UnityEngine;

// Singleton base of the NGUI panels: the panel loaded in the scene (null when none is), whose root child is shown/hidden.
public class UISingleton<T> : MonoBehaviour where T : UISingleton<T>
{
    public static T _instance;

    public GameObject root;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Object.FindObjectOfType<T>();
            }
            return _instance;
        }
    }
}

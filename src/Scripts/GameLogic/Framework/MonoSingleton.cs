using UnityEngine;

// Singleton base of the game's managers: the instance in the scene, or a new object carrying it when none is there.
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Object.FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}

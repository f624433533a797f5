/*
 * Holds key strings for the session in one component that is created lazily on its own GameObject.
 * The login handler fills encrypt_key and encrypt_value, while init derives device_key from the
 * device's unique identifier.
 */
using UnityEngine;

public class GlobeKEY : MonoBehaviour
{
    private static GlobeKEY instance;

    private GlobeKEY(){
        //不做任何操作。
    }
    public string encrypt_key { get; set; }
    public string encrypt_value { get; set; }
    public string device_key { get; private set; }
    
    /// <summary>
    /// The first access creates a GameObject named "GlobeKEY" with this component. Every later
    /// access returns that same component.
    /// </summary>
    public static GlobeKEY GetInstance{
        get{
            if(instance==null){
                var go = new GameObject();
                go.name = "GlobeKEY";
                instance = go.AddComponent<GlobeKEY>();
            }
            return instance;
        }
    }

    public void init()
    {
        string macAddr = string.Empty;
        // device_key holds the MD5Hash.Get result of the identifier, not the raw identifier.
        macAddr = MD5Hash.Get(SystemInfo.deviceUniqueIdentifier);
        device_key = macAddr;
    }
    
    // Start is called before the first frame update
    private void Start()
    {
        
    }
    
}

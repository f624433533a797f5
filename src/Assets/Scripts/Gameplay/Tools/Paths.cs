/*
 * Base folders with a trailing slash, so a file name can be appended directly: persistent data for
 * saves, streaming assets for loading.
 */
using UnityEngine;

public class Paths
{
    public static string savePath
    {
        get
        {
            return Application.persistentDataPath + "/";
        }
    }    
    public static string loadPath
    {
        get
        {
            return Application.streamingAssetsPath + "/";
        }
    }
}

/*
 * Serializable layer progress. IsCleaned reports true only when lockState equals 1.
 */
using System;

[Serializable]
public class TSLayerData
{
    public int inLayer;
    public int maxLayer;
    public int reviveTimes;
    public int lockState;

    public bool IsCleaned()
    {
        return lockState == 1;
    }
}

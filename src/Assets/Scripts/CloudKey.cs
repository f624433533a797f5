/*
 * Serializable holder for one string, deviceID, which starts as an empty string rather than null.
 */
using UnityEngine;
using System;

[Serializable]
public class CloudKey
{
    public string deviceID = string.Empty;
    public CloudKey()
    {

    }
}
